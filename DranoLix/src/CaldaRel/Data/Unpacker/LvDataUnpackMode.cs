namespace CaldaRel.Data.Unpacker
{
  /// <summary>
  /// 沒有相關模式
  /// 讀取寫入DM_LORBEFEN_DB時使用的模式
  /// 未讀取寫入DM_LORBEFEN_DB時使用的模式
  /// </summary>
  public enum LvDataUnpackMode
  {
    None = 0,
    /// <summary>
    /// Implicit values follow None, so WithDmIcmDB is 1 and WithoutDmIcmDB is 2; inserting
    /// a member shifts both.
    /// </summary>
    WithDmIcmDB,
    WithoutDmIcmDB
  }
}
