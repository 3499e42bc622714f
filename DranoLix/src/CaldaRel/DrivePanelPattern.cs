/*
 * Six pattern letters valued 0 to 5 by position, so D is 2.
 */
namespace CaldaRel
{
  public enum DrivePanelPattern
  {
    A,
    B,
    D,
    H,
    I,
    Z
  }
}
