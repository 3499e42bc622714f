namespace CaldaRel
{
  /// <summary>
  /// None is zero, so a default DtcType field means no DTC.
  /// </summary>
  public enum DtcType
  {
    //無dtc
    None,
    //當下發現的dtc
    Current,
    //等待判定
    Pending,
    //歷史發現的dtc
    History
  }
}
