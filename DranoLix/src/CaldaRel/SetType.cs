/*
 * Two setting kinds: SetHardWare is 0 and default, LinkHardWare is 1.
 */
namespace CaldaRel
{
  public enum SetType
  {
    SetHardWare,
    //沒指明連線或改機
    LinkHardWare
  }
}
