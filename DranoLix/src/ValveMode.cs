public enum ValveMode
{
  /// <summary>
  /// The values match raw mode bytes from 0x00 to 0x05; NONE_MODE is the default.
  /// </summary>
  NONE_MODE = 0x00,
  OFF_MODE = 0x01,
  ON_MODE = 0x02,
  AUTO1_MODE = 0x03,
  AUTO2_MODE = 0x04,
  AUTO3_MODE = 0x05,

  /// <summary>
  /// Valve test actions follow the modes; the other names are the app's names for the modes above.
  /// </summary>
  IcmCmdTestValveOpen2InSec = 0x06,
  IcmCmdTestValveClose8InSec = 0x07,
  IcmCmdTestValveInitOpen2Sec = 0x08,
  IcmCmdTestValveInitClose8Sec = 0x09,
  IcmCmdTestValveCalDegree = 0x0A,
  NA = NONE_MODE, DeActuator = NONE_MODE, InvalidMode = NONE_MODE,
  Mod1 = AUTO1_MODE, DemoMode1 = AUTO1_MODE, EcoMode = AUTO1_MODE,
  Mod2 = AUTO2_MODE, DemoMode2 = AUTO2_MODE, SportMode = AUTO2_MODE,
  Mod3 = AUTO3_MODE, DemoMode3 = AUTO3_MODE
}
