/*
 * Ten send modes valued 0 to 9 in order; IDLE is the default.
 */
namespace CaldaRel
{
  public enum SendMode
  {
    IDLE, SYN_MOD0, SYN_MOD1, SYN_MOD2, MultBlock, SingleBlock, WakeUp, Setting, Stop, PacketData
  }
}
