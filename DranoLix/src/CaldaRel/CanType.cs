namespace CaldaRel
{
  /// <summary>
  /// 使 Exclusive 方法 標籤
  /// Exclusive 方法為由 Break-Out-Box(BOB)extend成Diagnosis Kit(DK)才使用
  /// </summary>
  public enum CanType
  {
    /// <summary>
    /// NoSubId is zero and is the default.
    /// </summary>
    NoSubId,
    SubId
  }
}
