/*
 * Two PID groups: HWSetting is 0 and default, Diagnostic is 1.
 */
namespace CaldaRel
{
  public enum PidGroup
  {
    HWSetting,
    Diagnostic
  }
}
