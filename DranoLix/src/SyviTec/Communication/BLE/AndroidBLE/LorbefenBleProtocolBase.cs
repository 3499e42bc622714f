/*
 * Provides the common ground for the protocol classes. It expands 4-hex-digit codes into full
 * UUIDs for a service and its write and read characteristics, and keeps the last value written and
 * read. It also gives the default exchange of one blocking send-and-read. The BLE peripheral is
 * static, so all protocol instances share the one passed to the most recent constructor, and each
 * subclass sets the peripheral's mode before writing.
 */
using System;

using Android.Bluetooth;

using Java.Util;


using Object = Java.Lang.Object;
using Exception = System.Exception;
using SyviTec.Communication.BLE;
using System.Text.RegularExpressions;
using System.Runtime.CompilerServices;

namespace SyviTec.Communication.BLE.AndroidBLE
{
    /// <summary>
    /// 自定義iCM通訊的抽象父類別
    /// </summary>
    public abstract class LorbefenBleProtocolBase
    {
        /// <summary>
        /// Static and overwritten by every constructor, so creating any protocol redirects all
        /// existing instances to that peripheral.
        /// </summary>
        protected static BLEWrapper BLEPeripheral = null;
        protected String mServiceUuid4Code;
        protected String mWriteUuid4Code;
        protected String mReadUuid4Code;

        /// <summary>
        /// XXXX is replaced by a 4-digit code: fa01 yields a UUID starting 6274fa01- with the rest
        /// unchanged.
        /// </summary>
        protected static readonly string LORBEFEN_UUID_BASE_STR = "6274XXXX-506f-7765-7265-64627949434d";

        /// <summary>
        /// Built on first access by the matching UUID property and cached from then on.
        /// </summary>
        protected UUID _ServiceUuid;
        protected UUID _WriteUuid;
        protected UUID _ReadUuid;
        /// <summary>
        /// 通訊寫入指令
        /// </summary>
        private Byte[] writeVal;

        /// <summary>
        /// 通訊讀取指令
        /// </summary>
        private Byte[] readVal;

        /// <summary>
        /// 通訊寫入指令
        /// </summary>
        public Byte[] WriteValue
        {
            get { return writeVal; }
            set { writeVal = value; }
        }

        /// <summary>
        /// 通訊讀取指令
        /// </summary>
        public Byte[] ReadValue
        {
            // Synchronized accessors lock the instance. That is the same lock as InitReadValue and
            // the lock(this) blocks in the subclasses.
            [MethodImpl(MethodImplOptions.Synchronized)]
            get
            {
                return readVal;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                readVal = value;
            }
        }

        // Write Length
        public int WriteLength = -1;
        // Read Length
        public int ReadLength = -1;

        #region Private Variables
        private static Regex regex = null;
        /// <summary>
        /// Accepts one or more groups of four hex digits, in either case; f800 passes, f80 fails.
        /// </summary>
        private static readonly string regPattern = @"^([0-9a-fA-F]{4})+$";

        #endregion

        public LorbefenBleProtocolBase(BLEWrapper Peripheral, String ServiceUuid4Code, String WriteUuid4Code, String ReadUuid4Code)
        {
            // A null peripheral throws before the shared field is touched.
            if (Peripheral == null) throw new Exception("NULL BLEWrapper Instance");

            BLEPeripheral = Peripheral;

            // The regex is built on the first construction and reused by later ones.
            if (regex == null) regex = new Regex(regPattern, RegexOptions.IgnoreCase);

            if (!regex.IsMatch(ServiceUuid4Code)) throw new Exception("Error ServiceUuid4Code !");
            if (!regex.IsMatch(WriteUuid4Code)) throw new Exception("Error WriteUuid4Code !");
            if (!regex.IsMatch(ReadUuid4Code)) throw new Exception("Error ReadUuid4Code !");

            mServiceUuid4Code = ServiceUuid4Code;
            mWriteUuid4Code = WriteUuid4Code;
            mReadUuid4Code = ReadUuid4Code;
        }

        /// <summary>
        /// Service UUID
        /// </summary>
        public UUID ServiceUuid
        {
            get
            {
                // Null only when no code was stored; otherwise the UUID is built once and cached.
                if (mServiceUuid4Code == null) return null;
                if (_ServiceUuid == null)
                {
                    _ServiceUuid = UUID.FromString(LORBEFEN_UUID_BASE_STR.Replace("XXXX", mServiceUuid4Code));
                }
                return _ServiceUuid;
            }
        }

        /// <summary>
        /// Write UUID
        /// </summary>
        public UUID WriteUuid
        {
            get
            {
                if (mWriteUuid4Code == null) return null;
                if (_WriteUuid == null)
                {
                    _WriteUuid = UUID.FromString(LORBEFEN_UUID_BASE_STR.Replace("XXXX", mWriteUuid4Code));
                }
                return _WriteUuid;
            }
        }

        /// <summary>
        /// Read UUID
        /// </summary>
        public UUID ReadUuid
        {
            get
            {
                if (mReadUuid4Code == null) return null;
                if (_ReadUuid == null)
                {
                    _ReadUuid = UUID.FromString(LORBEFEN_UUID_BASE_STR.Replace("XXXX", mReadUuid4Code));
                }
                return _ReadUuid;
            }
        }

        /// <summary>
        /// 初始化寫入指令
        /// </summary>
        public virtual void InitWriteValue()
        {
            WriteValue = null;
        }

        /// <summary>
        /// 初始化讀取指令
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public virtual void InitReadValue()
        {
            ReadValue = null;
        }

        /// <summary>
        /// Default exchange: it sets command mode, sends the command and blocks on the reply. It
        /// returns 1 for any non-empty reply and -1 otherwise.
        /// </summary>
        public virtual int WriteValueProcess(Byte[] cmd)
        {
            if (BLEPeripheral == null) return -1;

            WriteValue = cmd.Clone() as byte[];
            BLEPeripheral.Setting(ProtocolType.COMMAND);
            ReadValue = BLEPeripheral.SendAndReadDataAsync(cmd).Result;
            if ( ReadValue == null || ReadValue.Length == 0 ) return -1; 

            return 1;
        }

        /// <summary>
        /// Default notification handler: keeps a copy of the value only when it comes from the read
        /// characteristic.
        /// </summary>
        public virtual void ReadValueProcess(BluetoothGattCharacteristic characteristic)
        {
            if (characteristic == null) return;

            if (!characteristic.Uuid.Equals(ReadUuid)) { return; }

            ReadValue = characteristic.GetValue()?.Clone() as byte[];
        }
    }
}
