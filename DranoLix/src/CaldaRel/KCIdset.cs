/*
 * Wraps either a KwpId or a CanId. Each constructor of KCIdset and IdSet stores the id it is given
 * and sets the other to null, so a reader can tell which kind it holds by the non-null field.
 */
using System.Runtime.InteropServices;

namespace CaldaRel
{
    /// <summary>
    /// Explicit layout puts the two references at offsets 0 and 8, so they sit side by side rather
    /// than overlapping.
    /// </summary>
    [StructLayout(LayoutKind.Explicit)]
    public struct KCIdset
    {
        [FieldOffset(0)]
        public readonly KwpId KwpId;

        [FieldOffset(8)]
        public readonly CanId CanId;

        public KCIdset(KwpId kwpId)
        {
            this.CanId = null;
            this.KwpId = kwpId;
        }

        public KCIdset(CanId canId)
        {
            this.KwpId = null;
            this.CanId = canId;
        }
    }

    public class IdSet
    {
        /// <summary>
        /// KWP_ID
        /// </summary>
        public readonly KwpId kwpId;
        /// <summary>
        /// CAN_ID
        /// </summary>
        public readonly CanId canId;

        public IdSet(KwpId kwpId)
        {
            this.kwpId = kwpId;
            this.canId = null;
        }

        public IdSet(CanId canId)
        {
            this.canId = canId;
            this.kwpId = null;
        }

    }

    public class KwpId
    {
        public byte ecuId;

        public byte sid;

        public KwpId(byte ecuId, byte sid)
        {

            this.ecuId = ecuId;
            this.sid = sid;
        }
    }
}
