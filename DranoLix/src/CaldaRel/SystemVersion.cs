/*
 * Four version levels; WithoutFunction is 0 and so the default value.
 */
using CaldaRel;

namespace CaldaRel
{
  public enum SystemVersion
  {
    WithoutFunction,
    TS,
    TC,
    TP
  }
}
