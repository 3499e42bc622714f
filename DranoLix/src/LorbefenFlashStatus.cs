/// <summary>
/// 燒錄韌體的狀態
/// </summary>
public enum IcmFlashStatus
{
  /// <summary>
  /// Minus one marks a status not yet known, which keeps it apart from NoFlashPermission at zero.
  /// </summary>
  None = -1,
  /// <summary>
  /// 沒有燒錄權限
  /// </summary>
  NoFlashPermission = 0,
  /// <summary>
  /// 不須燒錄
  /// </summary>
  NoUpdate = 1,
  /// <summary>
  /// 退回服務站燒錄
  /// </summary>
  BackToServiceStation = 2,
  /// <summary>
  /// 驗證檔
  /// </summary>
  OnlyControlFile = 3,
  /// <summary>
  /// 軟體檔
  /// </summary>
  OnlyReleaseFile = 4,
  /// <summary>
  /// 驗證檔、軟體檔
  /// </summary>
  BothControlAndReleaseFile = 5,
  /// <summary>
  /// 暫時或特殊燒錄的檔案
  /// </summary>
  TempOrSpecialFile = 6,
  /// <summary>
  /// 未明確定義是否有燒錄權限
  /// </summary>
  PermissionNotSpecify = 7,
  /// <summary>
  /// 不支援燒錄
  /// </summary>
  NotSupport = 8
}
