namespace CaldaRel
{
  /// <summary>
  /// Setting is zero and is the default mode.
  /// </summary>
  public enum PcMode
  {
    //設定ECU
    Setting,
    //讀取ECU
    Reading
  }
}
