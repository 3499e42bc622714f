/*
 * Four CAN baud choices, valued 0 to 3 in declared order.
 */
using System;

namespace CaldaRel
{
  [Flags]
  public enum BaudCan
  {
    _500K,
    _250K,
    _125K,
    _100K
  }
}
