using System;

namespace CaldaRel.Data
{
    /// <summary>
    /// DtcCmdInfo
    /// </summary>
    public class DtcCmdInfo : ICloneable
    {
        /// <summary>
        /// DtcCmd
        /// </summary>
        public uint DtcCmd;
        /// <summary>
        /// ECU ID
        /// </summary>
        public uint EcuID;
        /// <summary>
        /// DTC Cmd Name
        /// </summary>
        public string DtcCmdName = "";

        private DtcDecodeType mDtcDecodeType = DtcDecodeType.None;
        /// <summary>
        /// 1_byte DTC's decode type mark by bitwise operation.
        /// |six byte status mask|dk first order byte|aa first order byte|1 byte unpack per bytes| (by DtcDecodeType)
        /// </summary>
        public DtcType DtcType;
        /// <summary>
        /// Get DTC_Unpack_Per_Bytes
        /// </summary>
        public int UnpackPerBytes 
        { 
            get
            {
                // The low nibble of the raw byte: for a raw value of 0x23, two bytes are unpacked
                // per code.
                return ((DtcDecodeTypeRawValue) & 0x0F);
            }
        }

        /// <summary>
        /// Get DTC_Decode_Type
        /// </summary>
        public DtcDecodeType DtcDecodeType
        {
            get
            {
                // The high nibble becomes the decode type: for 0x23 that is type 2. Casting an int
                // to an enum never throws, so an undefined value passes through unchanged and the
                // None fallback is never reached.
                int type = (byte)((DtcDecodeTypeRawValue) >> 4);

                try
                {
                    mDtcDecodeType = (DtcDecodeType)type;
                }
                catch (Exception)
                {
                    mDtcDecodeType = DtcDecodeType.None;
                }

                return mDtcDecodeType;
            }
        }

        /// <summary>
        /// 1_byte packet decode type
        /// |dk first order byte|aa first order byte|unpack per bytes|
        /// </summary>
        public int DtcDecodeTypeRawValue;

        /// <summary>
        /// Clone
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            // Shallow copy; every field here is a value type or a string, so the copy is
            // independent.
            return MemberwiseClone();
        }

        /// <summary>
        /// Clear
        /// </summary>
        public void Clear()
        {
            DtcCmd = 0;
            EcuID = 0;
            DtcCmdName = "";
            DtcType = DtcType.None;
            mDtcDecodeType = DtcDecodeType.None;
            DtcDecodeTypeRawValue = 0;
        }
    }
}
