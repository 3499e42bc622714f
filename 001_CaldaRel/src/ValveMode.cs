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
  AUTO3_MODE = 0x05
}
