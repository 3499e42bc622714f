/*
 * Fourteen language names valued 0 to 13, each at the same position as its AppLanguage code.
 */
namespace CaldaRel
{
  public enum Language
  {
    English,
    Chinese_Traditional,
    Japanese,
    German,
    French,
    Portuguese,
    Danish,
    Italian,
    Spanish,
    Turkish,
    Northern_Sami,
    Chinese_Simplified,
    Vietnamese,
    Russia
  }
}
