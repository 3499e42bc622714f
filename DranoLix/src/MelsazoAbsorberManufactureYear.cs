/// <summary>
/// 開發避震器: ECU出廠年份
/// </summary>
public enum MelsazoAbsorberManufactureYear
{
  /// <summary>
  /// 2014年含之前出廠的ECU
  /// </summary>
  Before2014 = 0,
  /// <summary>
  /// 2015年後的出廠的ECU
  /// </summary>
  After2015 = 1,
}
