namespace CaldaRel
{
  /// <summary>
  /// The steps are listed in the order they run, from GetVin to Program.
  /// </summary>
  public enum ProgramStep
  {
    //取得Vin請求
    GetVin,
    //發送系統File請求
    LoadSystemFile,
    //接受到位址的systemhead
    SystemHead,
    //發送Program請求
    Program
  }
}
