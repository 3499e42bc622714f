/*
 * Two header widths: _11bit is 0 and default, _29bit is 1.
 */
namespace CaldaRel
{
  public enum Head
  {
    //需要唯獨標示位置的headType
    _11bit,
    _29bit
  }
}
