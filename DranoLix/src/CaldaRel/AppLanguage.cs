/*
 * Fourteen language codes, valued 0 to 13 in declared order.
 */
namespace CaldaRel
{
  public enum AppLanguage
  {
    EN,
    CH,
    JP,
    DE,
    FR,
    PT,
    DK,
    IT,
    ES,
    TR,
    SE,
    CN,
    VN,
    RU
  }
}
