/*
 * Absorber mode, position and support enums. None marks an unset value, yet an unset support field
 * defaults to NotSupported, which is 0.
 */
namespace CommonLib.CaldaRel.Data
{
  public enum AbsorberMode
  {
    None = 0,
    Comfortable = 1,
    Normal = 2,
    Sport = 3,
  }

  public enum AbsorberPosition
  {
    None = 0,
    Front = 1,
    Rear = 2,
  }

  public enum AbsorberSupportedStatus
  {
    None = -1, // 無值、尚未設定
    NotSupported = 0,
    Supported = 1,
  }
}
