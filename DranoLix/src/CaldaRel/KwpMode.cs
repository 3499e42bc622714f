/*
 * Protocols are numbered from 1, so a default KwpMode value of 0 matches no member.
 */
namespace CaldaRel
{
  //------------------------------------------------
  // 對應【LorbefenSpec.xlsx】中的【連線協定】
  //------------------------------------------------
  public enum KwpMode
  {
    Iso9141_2 = 1,
    Kwp2000 = 2,
    Mobd = 3,
    ToyotaIs9141 = 4,
    YAMAHA = 5,
    H_99 = 6,
  }
}
