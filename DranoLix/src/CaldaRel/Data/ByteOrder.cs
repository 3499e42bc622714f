/*
 * LITTLE_EBDIAN is 0 and so the default; BIG_ENDIAN is 1.
 */
using CaldaRel;

namespace CaldaRel.Data
{
  public enum ByteOrder
  {
    LITTLE_EBDIAN = 0,
    BIG_ENDIAN = 1
  }
}
