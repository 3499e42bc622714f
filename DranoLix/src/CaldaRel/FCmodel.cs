using System;

namespace CaldaRel
{
  /// <summary>
  /// C6010A is zero and FC_OFF is 2, so these work as plain values; treating them as bit flags
  /// would read C6010A as always set.
  /// </summary>
  [Flags]
  public enum FCmodel
  {
    //指撥  Byte9 Bit5
    C6010A = 0x0,
    //自動  Byte9 Bit1
    C60104 = 0x1,
    //其他
    FC_OFF = 0x2,
  }
}
