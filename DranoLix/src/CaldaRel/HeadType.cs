using System;

namespace CaldaRel
{
  /// <summary>
  /// Implicit values 0 to 3 are ordinals, not single bits, so combining them with OR does not give
  /// separate flags.
  /// </summary>
  [Flags]
  public enum HeadType
  {
    //中文簡體
    _80,
    //中文繁體
    _8X,
    //日文
    _CX,
    //無頭
    NoHead
  }
}
