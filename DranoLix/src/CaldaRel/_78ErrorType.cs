namespace CaldaRel
{
  /// <summary>
  /// 0x78的錯誤代碼
  /// Timer:金鈴
  /// Counter:台鈴
  /// </summary>
  public enum _78ErrorType
  {
    /// <summary>
    /// 以時間去判斷是否送山葉code、Timer
    /// </summary>
    ByTimer = 1,
    /// <summary>
    /// 以計數器次數判斷是否送山葉code、Counter
    /// </summary>
    ByCounter = 2,
  }
}
