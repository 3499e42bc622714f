/*
 * Generic holder pairing a key of type K with a slice of a byte array.
 */
using System;

namespace CaldaRel
{
  public struct Session<K>
  {
    public K key;

    //數量可能有所不同
    public ArraySegment<byte> data;
  }
}
