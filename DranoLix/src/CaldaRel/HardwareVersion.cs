namespace CaldaRel
{
  /// <summary>
  /// Numbered to line up with the first entries of SW_name by name. SW_name also has flash-program
  /// entries, so the numbers of the two enums differ after pq_PELVETRO.
  /// </summary>
  public enum HardwareVersion
  {
    pq_MOTOR = 0,
    pq_PELVETRO = 1,
    pq_YAMAHA = 2,
    NACS_TGB = 3,
    NACS_PELVETRO = 4,
    MAGUS_PELVETRO = 5,
    NACS_DINLI = 6,
    NACS_MOTOR = 7,
    pq_SYMXPRO = 8
  }
}
