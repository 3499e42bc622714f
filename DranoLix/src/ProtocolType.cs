//Protocol協議類型:
public enum ProtocolType
{
  /// <summary>
  /// Implicit ordinals from zero; inserting a member renumbers every later protocol.
  /// </summary>
  DATA_MONITOR_ITEM,
  DATA_MONITOR,
  INFO,
  SETTING,
  DTC,
  LOG,
  READ_WRITE_MEMORY,
  CUSTOM_AND_GESTURE,
  /// <summary>
  /// Test present
  /// </summary>
  TEST_PRESENT,

  COMMAND,
  /// <summary>
  /// 檢查J1979的7E0可以回傳通訊與否
  /// </summary>
  ECU_EXIST_CHECK,

  // J1939 Data Link
  DATA_LINK_J1939,

  // 山葉、川崎auto類別的通訊協定
  LORBEFEN_NOTIFICATION
}
