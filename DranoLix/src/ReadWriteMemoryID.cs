/// <summary>
/// Memory item IDs in three ranges: valve auto modes 1 to 9, absorber settings 100 to 111, and the
/// remaining items 200 to 205. Each valve mode takes three consecutive IDs, so the RPM ID of mode n
/// is 3n-2, and mode 2 gives 4. Absorber IDs come in blocks of four per mode, starting at 100, 104
/// and 108, in the order front extend, front compress, rear extend, rear compress.
/// </summary>
public enum ReadWriteMemoryID
{
  //一般車系
  //RPM=14-bits-LSB=30-31bit
  //TPS=8-bits-LSB=24-31bit
  //DelayTime=8-bits-LSB=24-31bit
  //1. 分開傳送數值
  //卓越,旅Man 125策,share170,Candy  51-129
  ValveAuto1Mode_RPM = 1,
  ValveAuto1Mode_TPS = 2,
  ValveAuto1Mode_DelayTime = 3,
  ValveAuto2Mode_RPM = 4,
  ValveAuto2Mode_TPS = 5,
  ValveAuto2Mode_DelayTime = 6,
  ValveAuto3Mode_RPM = 7,
  ValveAuto3Mode_TPS = 8,
  ValveAuto3Mode_DelayTime = 9,
  //重力Y&B, 三角窗
  SunModeBrightness = 200,
  NightModeBrightness = 201,
  ValveOpenCloseMode = 202,
  ODO_Memory = 203,
  Trip_Memory = 204,
  ClearFuel = 205,

  //開發避震器系列
  FrontAbsorber_ComfortableMode_Extend = 100,
  FrontAbsorber_ComfortableMode_Compress = 101,
  RearAbsorber_ComfortableMode_Extend = 102,
  RearAbsorber_ComfortableMode_Compress = 103,
  FrontAbsorber_NormalMode_Extend = 104,
  FrontAbsorber_NormalMode_Compress = 105,
  RearAbsorber_NormalMode_Extend = 106,
  RearAbsorber_NormalMode_Compress = 107,
  FrontAbsorber_SportMode_Extend = 108,
  FrontAbsorber_SportMode_Compress = 109,
  RearAbsorber_SportMode_Extend = 110,
  RearAbsorber_SportMode_Compress = 111
}
