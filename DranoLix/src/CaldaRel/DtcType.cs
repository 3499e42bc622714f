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
    //DTC頁面稱當下發現的dtc為MIL
    MIL = Current,
    //等待判定
    Pending,
    //歷史發現的dtc
    History
  }
}
