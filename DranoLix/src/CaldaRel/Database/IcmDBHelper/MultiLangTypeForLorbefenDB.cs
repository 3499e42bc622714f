/*
 * Multilingual database categories from None at 0 through VIN at 5.
 */
namespace CaldaRel.Database.IcmDBHelper
{
  public enum MultiLangTypeForIcmDB
  {
    None = 0,
    Lv,
    Dtc,
    Pattern,
    EcuInfo,
    // VIN的有被include進來
    VIN
  }
}
