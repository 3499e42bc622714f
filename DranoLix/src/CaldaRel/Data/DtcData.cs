using System;

namespace CaldaRel.Data
{
    /// <summary>
    /// DTCData
    /// </summary>
    public class DtcData : ICloneable
    {
        /// <summary>
        /// ECU ID
        /// </summary>
        public uint EcuId;
        /// <summary>
        /// DTC十六進位數值
        /// </summary>
        public int DtcHexNumber;
        /// <summary>
        /// DTC描述
        /// 依據多國語系ID從Lan Table取得所需語系。
        /// </summary>
        public string DtcName;
        /// <summary>
        /// DTC 代碼表碼 - 用於顯示
        /// </summary>
        public string DtcCodeForDisplay;
        /// <summary>
        /// 車型輪廓圖片名稱
        /// </summary>
        public string ImgName;
        /// <summary>
        /// 1_byte packet decode type
        /// |dk first order byte|aa first order byte|unpack per bytes|
        /// </summary>
        public uint DtcDecodeTypeRawValue;
        /// <summary>
        /// Get DTC_Unpack_Per_Bytes
        /// </summary>
        public uint UnpackPerBytes
        {
            get
            {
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
                // As in DtcCmdInfo, the high nibble of the one-byte value is the decode type. For
                // 0x12, the type is 1 and UnpackPerBytes is 2.
                int type = (byte)((DtcDecodeTypeRawValue) >> 4);

                try
                {
                    // Casting an int to an enum never throws, so the None fallback never runs.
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
        /// Clear
        /// </summary>
        public void Clear()
        {
            EcuId = 0;
            DtcHexNumber = 0;
            DtcName = "";
            DtcCodeForDisplay = "";
            ImgName = "";
            mDtcDecodeType = DtcDecodeType.None;
            DtcDecodeTypeRawValue = 0;
        }

        /// <summary>
        /// Clone
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            // Shallow copy; all fields are value types or strings.
            return MemberwiseClone();
        }

        private DtcDecodeType mDtcDecodeType = DtcDecodeType.None;
    }
}
