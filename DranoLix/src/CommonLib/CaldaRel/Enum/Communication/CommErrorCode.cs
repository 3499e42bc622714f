namespace CommonLib.CaldaRel.Enum.Communication
{
  /// <summary>
  /// 通訊溝通時的錯誤代碼
  /// </summary>
  public enum CommErrorCode
  {
    /// <summary>
    /// 送命令時發生什麼異常
    /// </summary>
    WriteCommandError = -100,
  }
}
