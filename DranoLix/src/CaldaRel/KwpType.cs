/*
 * Six header formats valued 0 to 5; J1979 is the default.
 */
namespace CaldaRel
{
  public enum KwpType
  {
    J1979,
    _8X,
    _80,
    NoHeader,
    _CX,
    Vovlo8X
  }
}
