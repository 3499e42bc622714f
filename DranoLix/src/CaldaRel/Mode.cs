/*
 * Each mode's value equals its hex suffix, for example m21 is 0x21 and m1C is 0x1C.
 */
namespace CaldaRel
{
  public enum Mode
  {
    m01 = 0x01,
    m21 = 0x21,
    mE1 = 0xE1,
    m22 = 0x22,
    m1C = 0x1C
  }
}
