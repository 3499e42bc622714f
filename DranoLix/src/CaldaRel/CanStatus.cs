/*
 * Three CAN line states: Normal 0, CAN_Hi 1, CAN_Lo 2.
 */
namespace CaldaRel
{
  public enum CanStatus
  {
    Normal,
    CAN_Hi,
    CAN_Lo
  }
}
