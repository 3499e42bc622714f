/*
 * Pairs a CanId with the bytes to send; SendData starts null by default.
 */
using CaldaRel;
using System;

namespace CaldaRel
{
  public struct CanIdSet
  {
    public CanId CanId;

    public Byte[] SendData;
  }

}
