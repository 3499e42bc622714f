/// <summary>
/// Data Monitor SN，開發避震器專用
/// </summary>
public enum LiveDataItemsSNForMelsaZo
{
  ExtendFrontValue = 1,
  CompressFrontValue = 2,
  ExtendRearValue = 3,
  CompressRearValue = 4,
  SettingMode = 5,

  /// <summary>
  /// Support entries 6 to 9 follow value entries 1 to 4 in the same order, offset by five.
  /// </summary>
  ExtendFrontSupport = 6,
  CompressFrontSupport = 7,
  ExtendRearSupport = 8,
  CompressRearSupport = 9,
}
