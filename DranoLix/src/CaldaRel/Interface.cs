/*
 * Nine interface kinds; Unknown is 0 and therefore the default value.
 */
namespace CaldaRel
{
  public enum Interface
  {
    Unknown,
    WIN_STAR,
    MAGUS,
    WIN_STAR_PLUS,
    pq_HW,
    EDR,
    NACS,
    OBDTrace,
    V_Dialogue
  }
}
