/*
 * Four communication results; NoSystem is 0, so it is the default value.
 */
namespace CaldaRel
{
  public enum CommStatus
  {
    NoSystem,
    SysOk,
    DtcError,
    SysOkwDtc
  }
}
