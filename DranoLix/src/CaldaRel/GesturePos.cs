/*
 * Gesture side: NONE is 0 and default, LEFT 1, RIGHT 2.
 */
namespace CaldaRel
{
  public enum GesturePos
  {
    NONE,
    LEFT,
    RIGHT
  }
}
