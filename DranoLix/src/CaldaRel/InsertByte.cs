/*
 * _0x00 is 0 and _0xFF is 1; neither holds its byte value.
 */
namespace CaldaRel
{
  public enum InsertByte
  {
    _0x00,
    _0xFF
  }
}
