/*
 * Holds one vehicle entry for a motor ECU: identity strings, image names and an optional 16-bit
 * command value that CmdByteValue turns into a three-byte send command starting with 0xF0. The
 * command bytes live in one reused array, sendCmd, which CmdByteValue fills and returns as is, and
 * ClearSendCmd resets to F0 00 00. Clear sets strings to "" while Dispose sets them to null, and
 * both drop the command value.
 */
using System;

namespace CaldaRel.Data
{
    /// <summary>
    /// MotorVinData
    /// </summary>
    public class MotorVinData : ICloneable, IDisposable
    {
        /// <summary>
        /// ECU ID for bit decoding each ECU's OCSOEP
        /// </summary>
        public uint EcuID;

        /// <summary>
        /// Module Code
        /// </summary>
        public string ModuleCode;

        /// <summary>
        /// Vehicle Brand
        /// </summary>
        public string Brand;


        /// <summary>
        /// Vehicle Name
        /// </summary>
        public string VehicleName;


        /// <summary>
        /// 車型序號,唯一
        /// </summary>
        public string VehicleID;


        /// <summary>
        /// 多語系達表ID
        /// </summary>
        public string MultipleLangID;

        /// <summary>
        /// 車型圖檔名稱，預設與VehicleID相同
        /// </summary>
        public string ImgName;


        /// <summary>
        /// 外掛圖檔的絕地路徑
        /// </summary>
        public string ExternalImgAbsolutePath;


        /// <summary>
        /// Null means no command is set, and CmdByteValue then returns null instead of bytes.
        /// </summary>
        protected UInt16? mCmdHexValue;
        /// <summary>
        /// Reused on each CmdByteValue read; callers get this array itself, not a copy.
        /// </summary>
        protected byte[] sendCmd = new byte[] { 0xF0, 0x00, 0x00 };


        /// <summary>
        /// 傳送指令(F0XXXX)
        /// </summary>
        public byte[] CmdByteValue
        {
            get
            {
                if (!mCmdHexValue.HasValue)
                    return null;

                byte[] cmd = null;
                if (mCmdHexValue != null)
                {
                    //combine to send cmd string
                    sendCmd[0] = 0xF0;
                    // High byte, then low byte, of the value: 0x1234 gives F0 12 34.
                    sendCmd[1] = (byte)(mCmdHexValue.Value >> 8);
                    sendCmd[2] = (byte)(mCmdHexValue.Value);
                    cmd = sendCmd;
                }
                else
                {
                    ClearSendCmd();
                    cmd = sendCmd;
                }
                return cmd;
            }
        }

        /// <summary>
        /// 傳送指令(F0XXXX)
        /// </summary>
        public UInt16? CmdHexValue
        {
            get
            {
                return mCmdHexValue;
            }
            set
            {
                mCmdHexValue = value;
            }
        }


        /// <summary>
        /// ClearSendCmd
        /// </summary>
        protected void ClearSendCmd()
        {
            // Makes a new buffer if the protected field was set to null or to an array of another
            // length; otherwise overwrites in place, so arrays handed out earlier also read F0 00
            // 00.
            if (this.sendCmd == null || this.sendCmd.Length != 3)
            {
                sendCmd = new byte[] { 0xF0, 0x00, 0x00 };
            }
            else
            {
                sendCmd[0] = 0xF0;
                sendCmd[1] = 0x00;
                sendCmd[2] = 0x00;
            }
        }

        /// <summary>
        /// Clear
        /// </summary>
        public void Clear()
        {
            EcuID = 0;
            ModuleCode = "";
            Brand = "";
            VehicleName = "";
            VehicleID = "";
            MultipleLangID = "";
            ImgName = "";
            ExternalImgAbsolutePath = "";
            // After Clear, CmdByteValue returns null until CmdHexValue is set again.
            mCmdHexValue = null;
            ClearSendCmd();
        }

        /// <summary>
        /// Clone
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            // The clone gets the same sendCmd reference, so the clone and its source fill one
            // shared array when CmdByteValue is read.
            return MemberwiseClone();
        }

        /// <summary>
        /// Dispose
        /// </summary>
        public void Dispose()
        {
            EcuID = 0;
            // Unlike Clear, strings become null here, not empty.
            ModuleCode = null;
            Brand = null;
            VehicleName = null;
            VehicleID = null;
            MultipleLangID = null;
            ImgName = null;
            ExternalImgAbsolutePath = null;
            mCmdHexValue = null;
            ClearSendCmd();
        }
    }
}
