/*
 * Twenty-eight software names valued 0 to 27 by position. Conversions to or from HardwareVersion
 * must go by name, because pq_YAMAHA is 3 here but 2 there.
 */
namespace CaldaRel
{
  public enum SW_name
  {
    pq_MOTOR,
    pq_PELVETRO,
    pq_PELVETRO_Flash_Program,
    pq_YAMAHA,
    NACS_TGB,
    NACS_TGB_Flash_Program,
    NACS_PELVETRO,
    NACS_PELVETRO_Flash_Program,
    MAGUS_PELVETRO,
    MAGUS_PELVETRO_Flash_Program,
    NACS_DINLI,
    NACS_DINLI_Flash_Program,
    NACS_MOTOR,
    M3_DTC_Specially,
    pq_SYMXPRO,
    pq_SYMXPRO_Flash_Program,
    NACS_MOTORBIKE,
    pq_PELVETRO_E5A,
    OT_MOTOR,
    OT_MOTOR_Reader,
    OT_DINLI,
    OT_ELDENIA,
    NACS_ELDENIA,
    NACS_TGB_EPS_Reflash,
    pq_PGO,
    NACS_TGB_Flash_Single,
    IDT,
    NACS_TVS
  }

}
