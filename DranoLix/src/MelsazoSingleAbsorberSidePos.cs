/// <summary>
/// 描述是讀前開發減震器或後開發減震器: 當室上車身穩定系統、只有單前避震/單後避震時使用
/// </summary>
public enum MelsazoSingleAbsorberSidePos
{
  /// <summary>
  /// 前避震
  /// </summary>
  FrontSide = 0,

  /// <summary>
  /// 後避震
  /// </summary>
  RearSide = 1,
}
