/*
 * Drives one Bluetooth LE peripheral through the legacy Android scan and GATT client APIs. A scan
 * stores every advertiser by address and picks as target the device whose name contains the bound
 * name. Connect opens a GATT link, and after a two-second pause the connection callback starts
 * service discovery, which also caches the standard device-information characteristics. Callers
 * then pick a protocol with Setting, which selects a service with its write and notify
 * characteristics and enables notifications once per connection. The request methods write a
 * command and, under BLE_OP_LOCKER, poll the reply buffer that OnCharacteristicChanged fills for
 * that protocol type. Binder-thread callbacks and blocking callers share flags and buffers such as
 * mCurrentCmd, isWriteOk and IsDescriptorWriteOk, while the synchronized API methods at the end
 * build commands in shared static VdiCommand arrays and mostly require a successful
 * InitCommunication first.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Bluetooth;
using Android.Bluetooth.LE;
using Android.Content;
using Android.OS;
using Android.Util;
using Android.Widget;
using CommonLib.CaldaRel.Data;
using CaldaRel.Data;
using CaldaRel.Data.Unpacker;
using CaldaRel.Database.IcmDBHelper;
using Java.Text;
using Java.Util;
using BleTimestampLogRecord = CommonLib.CaldaRel.Log.BleTimestampLogRecord;
using IcmUuid = SyviTec.Communication.BLE.AndroidBLE.LorbefenUuid;
using IcmNotificationProtocol = SyviTec.Communication.BLE.AndroidBLE.LorbefenNotificationProtocol;
using Environment = System.Environment;
#pragma warning disable CS0612

namespace SyviTec.Communication.BLE.AndroidBLE
{
    /// <summary>
    /// Bluetooth LE wrapper for android.
    /// </summary>
    public class BLEWrapper : BluetoothGattCallback, BluetoothAdapter.ILeScanCallback
    {
        #region Static
        /// <summary>
        /// Counts the lines SaveLog has buffered since the last flush. It is static, so all
        /// instances share one count, and SetLogCount can preset it to force or delay the next
        /// flush.
        /// </summary>
        protected static long logCount = 0L;
        /// <summary>
        /// SaveLog does nothing at all unless this flag is true.
        /// </summary>
        protected static readonly bool DEBUG = true;
        /// <summary>
        /// Number of buffered lines after which the next SaveLog call flushes the shared builder to
        /// a file instead of appending its own line.
        /// </summary>
        protected static readonly int DEBUG_COUNT = 1000;
        public static readonly string CLASS_NAME = "BLEWrapper";
        /// <summary>
        /// Guards the shared log builder in SaveLog and the device dictionary in OnLeScan. Because
        /// it is static, the lock is shared by every instance.
        /// </summary>
        protected static readonly object LOCKER = new object();
        protected static readonly Handler handler = new Handler();
        /// <summary>
        /// Started when a scan begins, reset and restarted on every advertisement, and stopped by
        /// StopScanning, so while scanning it measures the time since the last advertisement.
        /// </summary>
        protected static readonly System.Diagnostics.Stopwatch scanTimer = new System.Diagnostics.Stopwatch();
        /// <summary>
        /// Request code passed with the system enable-Bluetooth intent, so the parent activity can
        /// recognise that result in its activity-result handling.
        /// </summary>
        protected static readonly int ENABLE_BT_REQUEST_ID = 1;
        /// <summary>
        /// Static, so the activity of the most recently constructed wrapper is used by every
        /// instance for UI-thread posts, system services, ConnectGatt and toasts.
        /// </summary>
        protected static Activity mParent = null;
        /// <summary>
        /// Optional text view bound through BindInfoTextView that shows connection progress, the
        /// service listing and info replies. Every write to it is posted to the UI thread, and it
        /// is shared by all instances.
        /// </summary>
        protected static TextView tv = null;
        /// <summary>
        /// Measures the gap in live-data traffic. ReadDataAwait starts it when a live-data reply is
        /// returned, OnCharacteristicChanged restarts or stops it, and DmMonitorFunction compares
        /// it with the configured timeout.
        /// </summary>
        protected static System.Diagnostics.Stopwatch dmMonitorStopwatch = new System.Diagnostics.Stopwatch();
        /// <summary>
        /// Milliseconds Connect() sleeps between stopping the scan and calling ConnectGatt.
        /// </summary>
        protected static int START_GATT_DELAY = 500;
        /// <summary>
        /// Shared log buffer that SaveLog appends to and WriteLog(StringBuilder) writes out. Access
        /// it only while holding LOCKER.
        /// </summary>
        protected static StringBuilder sb = new StringBuilder();
        #endregion Static

        /// <summary>
        /// Set only by the test constructor. DmMonitorFunction reads the keys timeOut, notifyFalse,
        /// notifyTrue and writeData from it, and it stops polling once this is null.
        /// </summary>
        protected Dictionary<string, int> bleSettingValue;

        /// <summary>
        /// Obtained lazily from the Bluetooth system service. IsConnected, ConnectionState and
        /// GetConnectionState report a disconnected or unknown state while it is null.
        /// </summary>
        protected BluetoothManager mBluetoothManager;
        /// <summary>
        /// Re-read from the manager by Init, InitAsync, CheckBleHardwareAvailable and the enable,
        /// disable and query methods. Scanning and address lookup are skipped while it is null.
        /// </summary>
        protected BluetoothAdapter mBluetoothAdapter;
        protected BluetoothLeScanner mBluetoothLeScanner;
        /// <summary>
        /// The target device. OnLeScan sets it on a name match, Connect(device) and Connect(string)
        /// set it directly, and Init, a new scan and Disconnect clear it. GetPeripheralAwait polls
        /// it to detect that the device was found.
        /// </summary>
        protected BluetoothDevice mBluetoothDevice;
        /// <summary>
        /// The open GATT client through which every read, write and descriptor call goes.
        /// Disconnect nulls it, and the disconnect callback nulls it when it is the gatt being
        /// closed.
        /// </summary>
        protected BluetoothGatt mBluetoothGatt;
        /// <summary>
        /// Service chosen by the last InitSendAndReadData call. It is cleared at the start of each
        /// call, and the UUID and string overloads of SetNotifyCh look characteristics up only
        /// inside it.
        /// </summary>
        protected BluetoothGattService mBluetoothSelectedService;
        /// <summary>
        /// Copy of the gatt's services taken by GetSupportedServices after discovery.
        /// InitSendAndReadData and the custom-service lookups search this list, not the gatt.
        /// </summary>
        protected List<BluetoothGattService> mBluetoothGattServices;
        /// <summary>
        /// Set by Setting. InitRawValue, SendAndReadData and ReadDataAwait branch on it to decide
        /// which reply buffer to clear and which to poll.
        /// </summary>
        protected ProtocolType mProtocolType;

        /// <summary>
        /// Application context of the parent activity. ShowConnectionStateToast returns early
        /// without it, and the toast is created with it.
        /// </summary>
        protected Context mContext;
        /// <summary>
        /// Handler bound to the main looper of the application context.
        /// </summary>
        protected Handler mHandler;

        /// <summary>
        /// Backing field for mConnectionErrorCounter. Go through the property so that reads and
        /// writes use its synchronized accessors.
        /// </summary>
        protected int _mConnectionErrorCounter = 0;
        /// <summary>
        /// Number of consecutive bad connection-state callbacks. OnConnectionStateChange increments
        /// it, and resets it to zero on a good callback or when it reaches ErrorConnectionMaxTimes.
        /// </summary>
        protected int mConnectionErrorCounter
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            get
            {
                return _mConnectionErrorCounter;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                _mConnectionErrorCounter = value;
            }
        }
        /// <summary>
        /// True only between a successful service discovery and the next disconnect callback.
        /// IsConnected and Disconnect both depend on it, and Disconnect itself does not clear it.
        /// </summary>
        protected bool mConnected;

        protected string mDeviceName;
        protected string mDeviceAddress;
        protected string mDeviceRSSI;
        protected string devicesInfo = "";
        /// <summary>
        /// Every advertiser seen, keyed by address, and kept until Init or InitAsync clears it;
        /// starting a new scan does not. Connect(string) accepts only addresses stored here.
        /// </summary>
        protected Dictionary<string, BluetoothDevice> mBluetoothDevices = new Dictionary<string, BluetoothDevice>();
        /// <summary>
        /// Writes timestamped progress records for scan, connect, discovery and disconnect steps.
        /// OnServicesDiscovered also reads its StartDiscoverServiceTicks and
        /// StopDiscoverServiceTicks to size the write timeout.
        /// </summary>
        private BleTimestampLogRecord timestampRecord = new BleTimestampLogRecord();
        #region Unpacker
        /// <summary>
        /// Live-data decoder. Setting and SendLvData create one with a null argument when none is
        /// bound, and notifications feed it id blocks, values, gesture position and presence state.
        /// </summary>
        protected BleVdiDataUnpacker lvUnpacker;
        /// <summary>
        /// DTC decoder. Multi-byte DTC blocks are collected only while it is bound, and it receives
        /// all of them at once when the last block arrives.
        /// </summary>
        protected IDataUnpacker dtcUnpakcer;
        /// <summary>
        /// Receives the write acknowledgement flag and the IPE-type values decoded from RW memory
        /// replies. Nothing is delivered while it is null.
        /// </summary>
        protected IPEReadWriteMemoryValue ipeReadWriteMemoryValue;

        /// <summary>
        /// Receives the device name after discovery and the strings read from the
        /// device-information characteristics. It is cleared on every disconnect.
        /// </summary>
        protected BleDeviceInfo bleDeviceInfo;
        #endregion

        #region BLEConnectedAction
        /// <summary>
        /// Delegate function.
        /// </summary>
        public delegate void CustomFunc();
        /// <summary>
        /// BLE Connected Action
        /// </summary>
        public CustomFunc BLEConnectedAction;
        /// <summary>
        /// BLE Disconnected Action
        /// </summary>
        public CustomFunc BLEDisconnectedAction;
        /// <summary>
        /// BLE Discovered Service Action
        /// </summary>
        public CustomFunc BLEDiscoveredServiceAction;

        /// <summary>
        /// Delegate function.
        /// </summary>
        /// <param name="deviceName">Bluetooth Device Name</param>
        /// <param name="macAddress">Bluetooth Device MAC Address</param>
        /// <param name="rssi">Bluetooth Device RSSI Value</param>
        public delegate void DiscoveredDeviceCustomFunc(string deviceName, string macAddress, int rssi);
        /// <summary>
        /// BLE Discovered Device Action
        /// </summary>
        public DiscoveredDeviceCustomFunc BLEDiscoveredDeviceAction;
        /// <summary>
        /// BLE Scan Failed Action
        /// </summary>
        public CustomFunc BLEScanFailedAction;
        /// <summary>
        /// BLE Get Log Raw Value Action
        /// </summary>
        public delegate void GetLogRawValueFunc(int CurrentBlockIndex, int AllLogBlocks, byte[] CurrentReadLogRawValue, byte[] TotalLogRawValues, bool IsLogOperationOk);

        /// <summary>
        /// BLE Get Log Raw Value Action
        /// </summary>
        public GetLogRawValueFunc BLEGetLogRawValueAction;

        /// <summary>
        /// BLE Get Lv Data Action
        /// </summary>
        public delegate void GetLvDataFunc(ConcurrentDictionary<int, float> values);

        /// <summary>
        /// BLE Get Lv Data Action
        /// </summary>
        public GetLvDataFunc GetLvDataAction;

        /// <summary>
        /// BLE Connect Over Time Action
        /// </summary>
        public CustomFunc BLEConnectOverTime;

        /// <summary>
        /// BLE Error Connection Max Times
        /// </summary>
        protected readonly int ErrorConnectionMaxTimes = 3;

        /// <summary>
        /// BLE Check Ecu Exist Status
        /// </summary>
        public delegate void EcuExistCheckFunc(bool IsEcuExist);

        /// <summary>
        /// BLE Check Ecu Exist Status
        /// </summary>
        public EcuExistCheckFunc BLECheckEcuExistStatus;

        /// <summary>
        /// BLE Connection State Change
        /// </summary>
        public delegate void ConnectionStateChangeFunc(BluetoothGatt gatt, GattStatus status, ProfileState newState);

        /// <summary>
        /// BLE Connection State Change
        /// </summary>
        public ConnectionStateChangeFunc BLEConnectionStateChangeAction;
        #endregion BLEConnectedAction

        /// <summary>
        /// Reports the notification protocol's IsCompleted flag, or false while InitProtocol has
        /// not created the protocol yet.
        /// </summary>
        public bool IsIcmNotificationRecvCompleted
        {
            get
            {
                if (IcmNotificationProtocol == null)
                {
                    return false;
                }
                return IcmNotificationProtocol.IsCompleted;
            }
        }

        /// <summary>
        /// Same null guard as above, exposing the notification protocol's IsCatchHeader flag.
        /// </summary>
        public bool IsIcmNotificationRecvCatchHeader
        {
            get
            {
                if (IcmNotificationProtocol == null)
                {
                    return false;
                }
                return IcmNotificationProtocol.IsCatchHeader;
            }
        }

        /// <summary>
        /// The bytes the notification protocol has collected so far, or null while the protocol
        /// object does not exist.
        /// </summary>
        public byte[] IcmNotificationRecvRawBytesValues
        {
            get
            {
                if(IcmNotificationProtocol==null)
                {
                    return null;
                }
                return IcmNotificationProtocol.TotalRecvRawBytes;
            }
        }

        /// <summary>
        /// True once the data-link protocol reports its read as completed. False while the protocol
        /// object is null.
        /// </summary>
        public bool IsRemoteDiagnosticReadCompleted
        {
            get
            {
                return DataLinkProtocol!=null && DataLinkProtocol.IsReadCompleted;
            }
        }

        /// <summary>
        /// All bytes the data-link protocol has received, or null when it has not been created.
        /// </summary>
        public byte[] RemoteDiagnosticRecvValues
        {
            get
            {
                if (DataLinkProtocol != null)
                {
                    return DataLinkProtocol.AllRecvDataBytes;
                }
                return null;
            }
        }

        #region Handle Device Info
        /// <summary>
        /// Protocol helpers created by InitProtocol. Each one is created only while it is still
        /// null, so an instance assigned before the constructor's call is kept. Setting,
        /// InitRawValue and OnCharacteristicChanged use them directly.
        /// </summary>
        public CommandProtocol CommandProtocol;
        public DataLinkProtocol DataLinkProtocol;
        public IcmNotificationProtocol IcmNotificationProtocol;

        /// <summary>
        /// Device-information characteristics that GetSupportedServices finds by 16-bit assigned
        /// number. The Read* methods issue reads on them, and OnCharacteristicRead stores the
        /// replies.
        /// </summary>
        protected BluetoothGattCharacteristic FirmwareRevisionCh = null;
        protected BluetoothGattCharacteristic SoftwareRevisionCh = null;
        protected BluetoothGattCharacteristic SerialNumberCh = null;
        protected BluetoothGattCharacteristic HardwareRevisionCh = null;
        protected BluetoothGattCharacteristic ManufacturerCh = null;

        /// <summary>
        /// Text decoded as UTF-8 from those reads and cleared on disconnect. FirmwareRevisionStr
        /// also decides how multi-byte RW memory replies are decoded.
        /// </summary>
        protected string FirmwareRevisionStr;
        protected string SoftwareRevisionStr;
        protected string SerialNumberStr;
        protected string HardwareRevisionStr;
        protected string ManufacturerStr;
        /// <summary>
        /// Absorber setting objects bound by BindAbsorberSettings. SetRWMemoryValueForMelsazo
        /// writes compress and extend values into them, and it does nothing unless all six are set.
        /// </summary>
        protected CommonLib.CaldaRel.Data.AbsorberSetting mFrontAbsorberComfortableSetting = null;
        protected CommonLib.CaldaRel.Data.AbsorberSetting mFrontAbsorberNormalSetting = null;
        protected CommonLib.CaldaRel.Data.AbsorberSetting mFrontAbsorberSportSetting = null;
        protected CommonLib.CaldaRel.Data.AbsorberSetting mRearAbsorberComfortableSetting = null;
        protected CommonLib.CaldaRel.Data.AbsorberSetting mRearAbsorberNormalSetting = null;
        protected CommonLib.CaldaRel.Data.AbsorberSetting mRearAbsorberSportSetting = null;

        /// <summary>
        /// Forgets everything learned about the device-information service, so the next connection
        /// finds and reads it again. Resetting the firmware number and major version also switches
        /// live-data decoding back to Unpack until the firmware is read again.
        /// </summary>
        protected void InitGattDeviceInfoServiceCharacteristics()
        {
            FirmwareRevisionCh = null;
            SoftwareRevisionCh = null;
            SerialNumberCh = null;
            HardwareRevisionCh = null;
            ManufacturerCh = null;

            FirmwareRevisionStr = null;
            SoftwareRevisionStr = null;
            SerialNumberStr = null;
            HardwareRevisionStr = null;
            ManufacturerStr = null;

            firmwareRevisionNum = -1;
            firmwareMajorVersion = '0';

            if (bleDeviceInfo != null)
            {
                bleDeviceInfo.Clear();
            }
        }

        /// <summary>
        /// Bits outside that 16-bit field are ignored, so two UUIDs that differ only elsewhere give
        /// the same number. Callers compare the result with assigned numbers such as 0x2A25 to
        /// 0x2A29.
        /// </summary>
        protected int GetBleUuidAssignNumber(UUID uuid)
        {
            // Extracts the 16-bit assigned number from a base-UUID form. For example,
            // 00002a26-0000-1000-8000-00805f9b34fb gives 0x2A26.
            return (int)((uuid.MostSignificantBits & 0x0000FFFF00000000L) >> 32);
        }

        /// <summary>
        /// Queues an asynchronous read whose value arrives later in OnCharacteristicRead. It does
        /// nothing until discovery has found the characteristic, or while no gatt is open.
        /// </summary>
        public void ReadSerialNumber()
        {
            if (SerialNumberCh == null || mBluetoothGatt == null)
            {
                return;
            }
            mBluetoothGatt.ReadCharacteristic(SerialNumberCh);
        }

        /// <summary>
        /// Same pattern for the firmware revision. Its reply also sets FirmwareRevisionNum and
        /// FirmwareMajorVersion, which choose the live-data and memory decoders.
        /// </summary>
        public void ReadFirmwareRevision()
        {
            if (FirmwareRevisionCh == null || mBluetoothGatt == null)
            {
                return;
            }
            mBluetoothGatt.ReadCharacteristic(FirmwareRevisionCh);
        }

        /// <summary>
        /// Same pattern for the software revision. Its reply may carry a database revision after a
        /// comma.
        /// </summary>
        public void ReadSoftwareRevision()
        {
            if (SoftwareRevisionCh == null || mBluetoothGatt == null)
            {
                return;
            }
            mBluetoothGatt.ReadCharacteristic(SoftwareRevisionCh);
        }

        /// <summary>
        /// Same pattern for the hardware revision characteristic.
        /// </summary>
        public void ReadHardwareRevision()
        {
            if (HardwareRevisionCh == null || mBluetoothGatt == null)
            {
                return;
            }
            mBluetoothGatt.ReadCharacteristic(HardwareRevisionCh);
        }

        /// <summary>
        /// Same pattern for the manufacturer name characteristic.
        /// </summary>
        public void ReadManufacturer()
        {
            if (ManufacturerCh == null || mBluetoothGatt == null)
            {
                return;
            }
            mBluetoothGatt.ReadCharacteristic(ManufacturerCh);
        }
        #endregion Handle Device Info

        #region BindData
        /// <summary>
        /// Stores the view in the static field, so every wrapper instance writes to it.
        /// </summary>
        public void BindInfoTextView(TextView tvInfo)
        {
            tv = tvInfo;
        }

        /// <summary>
        /// A bound unpacker replaces any default one. SendLvData loads the id list into it only
        /// while its IsInit is false.
        /// </summary>
        public void BindLVUnpacker(BleVdiDataUnpacker unpacker)
        {
            lvUnpacker = unpacker;
        }

        /// <summary>
        /// Only the most recently bound decoder receives DTC blocks.
        /// </summary>
        public void BindDtcUnpacker(IDataUnpacker unpacker)
        {
            dtcUnpakcer = unpacker;
        }

        /// <summary>
        /// The bound object is updated in place by RW memory replies.
        /// </summary>
        public void BindIPEReadWriteMemoryValue(IPEReadWriteMemoryValue value)
        {
            ipeReadWriteMemoryValue = value;
        }

        /// <summary>
        /// The bound object is filled in place by discovery and device-information reads, and
        /// cleared on disconnect.
        /// </summary>
        public void BindBleDeviceInfo(BleDeviceInfo value)
        {
            bleDeviceInfo = value;
        }

        /// <summary>
        /// All six objects must be non-null for MelsaZo-type memory replies to be applied. They are
        /// updated in place, so the caller sees the new values in its own references.
        /// </summary>
        public void BindAbsorberSettings(CommonLib.CaldaRel.Data.AbsorberSetting FrontAbsorberComfortableSetting, CommonLib.CaldaRel.Data.AbsorberSetting FrontAbsorberNormalSetting, CommonLib.CaldaRel.Data.AbsorberSetting FrontAbsorberSportSetting, CommonLib.CaldaRel.Data.AbsorberSetting RearAbsorberComfortableSetting, CommonLib.CaldaRel.Data.AbsorberSetting RearAbsorberNormalSetting, CommonLib.CaldaRel.Data.AbsorberSetting RearAbsorberSportSetting)
        {
            mFrontAbsorberComfortableSetting = FrontAbsorberComfortableSetting;
            mFrontAbsorberNormalSetting = FrontAbsorberNormalSetting;
            mFrontAbsorberSportSetting = FrontAbsorberSportSetting;
            mRearAbsorberComfortableSetting = RearAbsorberComfortableSetting;
            mRearAbsorberNormalSetting = RearAbsorberNormalSetting;
            mRearAbsorberSportSetting = RearAbsorberSportSetting;
        }
        #endregion

        #region Scan
        /// <summary>
        /// Set when a scan is started through the adapter and cleared by StopScanning. Both scan
        /// starters return early while it is true, and Connect() stops a running scan first.
        /// </summary>
        public bool IsScanning;

        protected LeScanCallback mDeviceFoundCallback;
        #endregion BLE Scan

        #region Connection
        /// <summary>
        /// Static connection watchdog shared by all instances. The Connect overloads create it
        /// lazily, and its Elapsed handler nulls it.
        /// </summary>
        private static System.Timers.Timer connectTimer;
        #endregion Connetion

        #region Notify

        /// <summary>
        /// Client characteristic configuration values, a two-byte little-endian field: 0x0001
        /// enables notifications, 0x0002 enables indications, and 0x0000 turns both off.
        /// </summary>
        protected readonly byte[] notifyEnableVal = new byte[] { 0x01, 0x00 };
        protected readonly byte[] notifyDisableVal = new byte[] { 0x00, 0x00 };
        protected readonly byte[] indicateEnableVal = new byte[] { 0x02, 0x00 };
        protected readonly byte[] indicateDisableVal = new byte[] { 0x00, 0x00 };

        /// <summary>
        /// Keeps ShowEnableBTDialog from launching the system request more than once per instance.
        /// </summary>
        protected bool IsAlreadyShowEnableBTDialog = false;

        #endregion Notify

        #region SendAndReadData
        /// <summary>
        /// Reply buffers filled by OnCharacteristicChanged and cleared to null by InitRawValue.
        /// Null means no reply yet, which is what the polling loops wait on. mReadRawValue holds
        /// the latest notification from any characteristic.
        /// </summary>
        protected byte[] mReadRawValue = null;
        protected byte[] mReadSettingRawValue = null;
        protected byte[] mReadLvIdRawValue = null;
        protected byte[] mReadLvDataRawValue = null;
        protected byte[] mReadInfoValue = null;
        protected byte[] mReadLogValue = null;
        protected byte[] mReadRWMemoryValue = null;
        protected byte[] mReadDTCValue = null;
        protected byte[] mReadGestureValue = null;
        /// <summary>
        /// Presence flag taken from the high nibble of an ECU-check notification or a gesture read.
        /// </summary>
        protected bool mReadHardWareValue = false;
        /// <summary>
        /// Block counts announced by the device for DTC and log transfers. OnCharacteristicChanged
        /// compares them with the requested block to recognise the last block.
        /// </summary>
        protected int mDTCBlocks = 0;
        protected int mLogBlocks = 0;
        protected int mLvIdCount = 0;
        /// <summary>
        /// Null until a reply arrives on the setting characteristic, then whether that reply's
        /// first byte was 0x01.
        /// </summary>
        protected bool? mSettingResult = null;

        /// <summary>
        /// Last gesture position decoded from the custom-read, ECU-check or gesture-read value. It
        /// is also copied into the live-data unpacker.
        /// </summary>
        protected CaldaRel.GesturePos mGesturePos = CaldaRel.GesturePos.NONE;

        /// <summary>
        /// Results of read/write memory replies. The one-byte acknowledgement sets mRWMemoryIsOK,
        /// value replies set mRWMemoryResultValue, and InitRWMemoryValue resets all three.
        /// </summary>
        protected bool mRWMemoryIsOK = false;
        protected float mRWMemoryResultValue = 0f;
        protected ConcurrentDictionary<int, float> mRWMemoryResultValues = new ConcurrentDictionary<int, float>();
        /// <summary>
        /// Log blocks collected in arrival order; LogRawValues joins them. A new transfer's header
        /// clears them when block 0 or below was requested.
        /// </summary>
        protected List<byte[]> storedLogValues = new List<byte[]>();
        protected bool isLogOperationOk = false;

        /// <summary>
        /// Held by OnCharacteristicChanged while it updates the buffers, and by the polling loops
        /// only while they test them, so a poll never sees a buffer halfway through an update.
        /// </summary>
        protected readonly object BLE_OP_LOCKER = new object();
        /// <summary>
        /// Serialises the handling of read callbacks in OnCharacteristicRead.
        /// </summary>
        protected readonly object BLE_READ_CH_LOCKER = new object();

        /// <summary>
        /// Used only for the timing line that OnCharacteristicChanged logs.
        /// </summary>
        protected readonly SimpleDateFormat dateFormat = new SimpleDateFormat("yyyy-MM-dd HH:mm:ss.SSS");
        #endregion

        #region Service indicate Variables

        /// <summary>
        /// True while a discovery started by StartServicesDiscovery is pending. It stops a second
        /// DiscoverServices call until OnServicesDiscovered clears it.
        /// </summary>
        private bool IsDiscoverService = false;

        #endregion Service indicate Variables

        #region Send And Receive Modules

        /// <summary>
        /// Characteristic that every write path sends to. InitSendAndReadData or
        /// WriteTestPresentCharacteristic chooses it, and the byte-array WriteData overloads and
        /// SendAndReadData return early while it is null.
        /// </summary>
        protected BluetoothGattCharacteristic writeCh = null;

        /// <summary>
        /// Characteristic whose notifications or indications SetNotifyCh and SetIndicateCh switch.
        /// The SetNotifyCh overloads with a characteristic or UUID replace it first.
        /// </summary>
        protected BluetoothGattCharacteristic notifyCh = null;

        /// <summary>
        /// Becomes true when an InitSendAndReadData call finishes enabling notifications. The
        /// string-UUID WriteData overloads initialise only while it is false.
        /// </summary>
        protected bool isSendAndReadDataInit = false;

        protected bool readOk = false;
        /// <summary>
        /// Custom service, looked up once in the service list and then reused by the gesture read
        /// and the test-present write.
        /// </summary>
        protected BluetoothGattService customService = null;

        protected BluetoothGattCharacteristic readGestureCh = null;

        protected BluetoothGattCharacteristic writeTestPresentCh = null;

        /// <summary>
        /// Payload that WriteTestPresentCharacteristic sends.
        /// </summary>
        protected byte[] CustomTestPresentCmd = new byte[] { 0x01 };

        /// <summary>
        /// The last command written. OnCharacteristicChanged clones it at the start of each
        /// notification, so each branch can pair the reply with the request that caused it.
        /// </summary>
        protected byte[] mCurrentCmd;

        /// <summary>
        /// Set by a successful InitCommunication and cleared by the disconnect callback.
        /// EraseMemory, the memory reads and writes, and GetLvItemIds refuse to run while it is
        /// false.
        /// </summary>
        protected bool initCommunicationOk;
        #endregion Send And Receive Modules

        #region Set Notification Only Once

        /// <summary>
        /// Maps notify-characteristic UUID strings to whether notifications were already enabled on
        /// this connection. InitNotificationEnabledList seeds it, and the disconnect callback
        /// resets every value to false.
        /// </summary>
        protected ConcurrentDictionary<string, bool> notificationEnabledList = new ConcurrentDictionary<string, bool>();

        /// <summary>
        /// The string overload leaves the init flag unchanged when a characteristic is missing. On
        /// success it always enables notifications without waiting for the descriptor write.
        /// </summary>
        protected bool InitSendAndReadData(string serviceUUID, string writeChUUID, string notifyChUUID)
        {
            // Cleared first, so a failed lookup leaves no service from an earlier call selected.
            mBluetoothSelectedService = null;
            // Calling Equals on a null UUID string throws here instead of returning false.
            if (serviceUUID.Equals("") || writeChUUID.Equals("") || notifyChUUID.Equals("") || mBluetoothGatt == null || mBluetoothGattServices == null)
            {
                isSendAndReadDataInit = false;
                return false;
            }
            // Services are matched by their UUID's string form, so the argument must use the same
            // lowercase, hyphenated text that UUID.ToString produces.
            foreach (var service in mBluetoothGattServices)
            {
                if (service.Uuid.ToString().Equals(serviceUUID))
                {
                    mBluetoothSelectedService = service;
                    break;
                }
            }
            if (mBluetoothSelectedService == null)
            {
                isSendAndReadDataInit = false;
                return false;
            }
            // UUID.FromString throws on malformed text. GetCharacteristic returns null when the
            // service has no such characteristic.
            writeCh = mBluetoothSelectedService.GetCharacteristic(UUID.FromString(writeChUUID));
            notifyCh = mBluetoothSelectedService.GetCharacteristic(UUID.FromString(notifyChUUID));
            if (writeCh == null || notifyCh == null)
            {
                return false;
            }
            // Writes on this characteristic go out without a response from the peripheral.
            writeCh.WriteType = GattWriteType.NoResponse;
            SetNotifyCh(true);
            isSendAndReadDataInit = true;
            return true;
        }

        /// <summary>
        /// Creates each of the three protocol helpers only once. It runs from both constructors
        /// through InitNotificationEnabledList, so the helpers exist before any notification or
        /// Setting call reaches them.
        /// </summary>
        protected void InitProtocol()
        {
            if (CommandProtocol == null)
            {
                CommandProtocol = new CommandProtocol(this, "f800", "f801", "f802");
            }
            if (DataLinkProtocol == null)
            {
                DataLinkProtocol = new DataLinkProtocol(this, "fa00", "fa01", "fa02");
            }
            if(IcmNotificationProtocol==null)
            {
                IcmNotificationProtocol = new IcmNotificationProtocol(this, "fb00", "fb01", "fb02");
            }
        }

        /// <summary>
        /// TryAdd leaves existing entries unchanged, so calling this again does not reset flags.
        /// ResetNotificationEnabledList does that.
        /// </summary>
        public void InitNotificationEnabledList()
        {
            // Runs first because the keys below include the read UUIDs of the protocol helpers.
            InitProtocol();
            notificationEnabledList.TryAdd(IcmUuid.DM_ITEM_MULTIPLE_BLOCK_RECV.ToString(), false);
            notificationEnabledList.TryAdd(IcmUuid.DM_RECV_UUID.ToString(), false);
            notificationEnabledList.TryAdd(IcmUuid.DTC_MULTIPLE_BLOCK_RECV_UUID.ToString(), false);
            notificationEnabledList.TryAdd(IcmUuid.INFO_RECV_UUID.ToString(), false);
            notificationEnabledList.TryAdd(IcmUuid.LOG_MULTIPLE_BLOCK_RECV_UUID.ToString(), false);
            notificationEnabledList.TryAdd(IcmUuid.RW_RECV_UUID.ToString(), false);
            notificationEnabledList.TryAdd(IcmUuid.SETTING_RECV_UUID.ToString(), false);
            notificationEnabledList.TryAdd(CommandProtocol.ReadUuid.ToString(), false);
            notificationEnabledList.TryAdd(IcmUuid.ECU_EXIST_CHECK_READ_UUID.ToString(), false);
            notificationEnabledList.TryAdd(DataLinkProtocol.ReadUuid.ToString(), false);
            notificationEnabledList.TryAdd(IcmNotificationProtocol.ReadUuid.ToString(), false);
        }

        /// <summary>
        /// Keeps every key and sets each value to false. After a reconnect, the next
        /// InitSendAndReadData for a listed UUID therefore writes the descriptor again.
        /// </summary>
        protected void ResetNotificationEnabledList()
        {
            foreach (string item in notificationEnabledList.Keys)
            {
                notificationEnabledList[item] = false;
            }
        }

        /// <summary>
        /// A null write UUID is allowed for read-only services, and the previous writeCh is then
        /// kept; a null notify UUID, for a write-only service, selects only the write
        /// characteristic. Notifications are enabled only once per connection for UUIDs listed in
        /// notificationEnabledList. UUIDs not in the list are never enabled by this overload.
        /// </summary>
        protected bool InitSendAndReadData(UUID serviceUUID, UUID writeChUUID, UUID notifyChUUID)
        {
            // Cleared so that a failed lookup leaves nothing selected.
            mBluetoothSelectedService = null;
            IsDescriptorWriteOk = false;
            // Needs a service UUID, at least one of the two characteristic UUIDs, an open gatt and
            // a discovered service list.
            if (serviceUUID == null || (writeChUUID == null && notifyChUUID == null) || mBluetoothGatt == null || mBluetoothGattServices == null)
            {
                isSendAndReadDataInit = false;
                return false;
            }
            foreach (var service in mBluetoothGattServices)
            {
                // Matched with UUID.Equals, so the comparison does not depend on how the UUID was
                // written as text.
                if (service.Uuid.Equals(serviceUUID))
                {
                    mBluetoothSelectedService = service;
                    break;
                }
            }
            if (mBluetoothSelectedService == null)
            {
                isSendAndReadDataInit = false;
                return false;
            }
            if (writeChUUID != null)
            {
                writeCh = mBluetoothSelectedService.GetCharacteristic(writeChUUID);
            }
            if (notifyChUUID == null)
            {
                return writeCh != null;
            }
            // notifyCh is replaced even when the lookup fails, so a failed call leaves it null and
            // later SetNotifyCh(bool) calls return false.
            notifyCh = mBluetoothSelectedService.GetCharacteristic(notifyChUUID);
            if (notifyCh == null)
            {
                return false;
            }
            // Switched to write without response even when writeCh is one kept from an earlier
            // call because no write UUID was given.
            if (writeCh != null)
            {
                writeCh.WriteType = GattWriteType.NoResponse;
            }
            string notifyKey = notifyChUUID.ToString();
            if (!notificationEnabledList.ContainsKey(notifyKey))
            {
                return true;
            }
            // Already enabled on this connection, so the descriptor write is skipped.
            // isSendAndReadDataInit is left as it was.
            if (notificationEnabledList[notifyKey])
            {
                return true;
            }
            // The boolean returned by the descriptor write is not checked. Only the
            // OnDescriptorWrite callback ends the wait below. For example, with the 300 ms
            // default, a callback that never arrives makes this call return false after about 300
            // ms.
            SetNotifyCh(true);
            // Blocks, polling every 1 ms, until OnDescriptorWrite sets the flag or
            // DescriptorWriteTimeoutMilliSec passes. IsDescriptorWriteOk is cleared at entry, so
            // an acknowledgement from an earlier write does not count.
            long descriptorWriteStartTime = Environment.TickCount;
            while (!IsDescriptorWriteOk)
            {
                if (Environment.TickCount - descriptorWriteStartTime > DescriptorWriteTimeoutMilliSec)
                {
                    return false;
                }
                Thread.Sleep(1);
            }
            // Marking the UUID as enabled makes later Setting calls for the same protocol return
            // without another descriptor write until the next disconnect.
            if (notificationEnabledList.ContainsKey(notifyKey))
            {
                notificationEnabledList[notifyKey] = true;
            }
            isSendAndReadDataInit = true;
            return true;
        }

        /// <summary>
        /// Runs on a Binder thread and only raises the flag that the polling loop in
        /// InitSendAndReadData waits for.
        /// </summary>
        public override void OnDescriptorWrite(BluetoothGatt gatt, BluetoothGattDescriptor descriptor, GattStatus status)
        {
            base.OnDescriptorWrite(gatt, descriptor, status);
            // Any descriptor write callback, whatever its status, marks the pending write as done.
            IsDescriptorWriteOk = true;
        }
        #endregion Set Notification Only Once

        #region Delay Time
        /// <summary>
        /// Milliseconds GetPeripheralAwait waits for a name match after starting a scan.
        /// </summary>
        protected long initTimeout = 200;

        /// <summary>
        /// Budget used by every blocking write loop, once for getting a write queued and once for
        /// its callback in WriteDataAwait. OnServicesDiscovered may raise it.
        /// </summary>
        protected long writeTimeoutMillisec = defaultTimeoutMillisec;
        /// <summary>
        /// Budget for the loops that poll for a reply after a write.
        /// </summary>
        protected long readTimeoutMillisec = defaultTimeoutMillisec;

        /// <summary>
        /// 300 ms default for writes, reads and descriptor writes. Instance fields copy it when the
        /// object is built.
        /// </summary>
        protected static readonly long defaultTimeoutMillisec = 300;

        protected long DescriptorWriteTimeoutMilliSec = defaultTimeoutMillisec;

        /// <summary>
        /// Budget for WriteDataByTestPresent to get its write queued.
        /// </summary>
        protected long writeTestPresentTimeout = 1000;
        /// <summary>
        /// How long BeginScanningForDevices lets a scan run before stopping it. SetScanTimeout
        /// changes it.
        /// </summary>
        protected int scanTimeoutInMillisec = 10000;

        #endregion

        #region Descriptor Write

        /// <summary>
        /// Set by OnDescriptorWrite and cleared at the start of the UUID overload of
        /// InitSendAndReadData.
        /// </summary>
        protected bool IsDescriptorWriteOk = false;

        #endregion

        #region FirmwareRevision variable

        /// <summary>
        /// -1 until the firmware string has been read and parsed on this connection. It is passed
        /// to the DTC unpacker with every completed DTC set.
        /// </summary>
        protected int firmwareRevisionNum = -1;
        /// <summary>
        /// '0' until a firmware string passes validation. OnCharacteristicChanged compares it with
        /// 'C' to choose the live-data decoder.
        /// </summary>
        protected char firmwareMajorVersion = '0';

        /// <summary>
        /// -1 before the firmware read, 0 for a string that fails validation, otherwise the number
        /// after the leading letter. OnCharacteristicRead parses again while this is 0 or below, so
        /// an invalid string is checked again on each read.
        /// </summary>
        public int FirmwareRevisionNum
        {
            get
            {
                return firmwareRevisionNum;
            }
        }

        /// <summary>
        /// The leading character of the last valid firmware string, or '0'.
        /// </summary>
        public char FirmwareMajorVersion
        {
            get
            {
                return firmwareMajorVersion;
            }
        }

        #endregion

        #region DTC Memory
        /// <summary>
        /// Length of the last reply seen by the synchronous paths, or -1 after a failed API
        /// request. Many methods share it, so it only reflects the most recent one.
        /// </summary>
        protected int recvLen;
        /// <summary>
        /// Set by OnCharacteristicWrite on success, and cleared by WriteDataAwait before each
        /// write.
        /// </summary>
        protected bool isWriteOk;
        /// <summary>
        /// Set by OnCharacteristicRead on success. ReadDataAwait clears it but never waits on it.
        /// </summary>
        protected bool isReadOk;
        /// <summary>
        /// Set when the last DTC block has been unpacked, and cleared when a count request starts a
        /// new transfer.
        /// </summary>
        protected bool isDtcOperationOk;

        /// <summary>
        /// DTC blocks in arrival order. DtcRawValues joins them.
        /// </summary>
        protected List<byte[]> dtcs = new List<byte[]>();

        #endregion

        #region Read Rssi
        /// <summary>
        /// Last RSSI from OnReadRemoteRssi, 0 until the first read completes.
        /// </summary>
        protected int _Rssi;
        /// <summary>
        /// Updated only asynchronously, by the read issued on connect or by ReadRssiValue.
        /// </summary>
        public int RSSI
        {
            get
            {

                return _Rssi;
            }
        }
        #endregion Read Rssi

        #region ConnectionStateToast
        /// <summary>
        /// Created once and then reused, so repeated state changes update one toast instead of
        /// stacking new ones.
        /// </summary>
        protected Toast ConnectionStateToast;
        #endregion ConnectionStateToast

        protected bool isCanConnect;
        public bool IsCanConnect
        {
            get
            {
                return isCanConnect;
            }
        }
        #region ReInit CheckRecvLen
        /// <summary>
        /// Command that DmMonitorFunction writes to probe the link when live data stops arriving.
        /// </summary>
        protected readonly byte[] testRpmCmd = new byte[] { 0x00, 0x02 };
        #endregion

        /// <summary>
        /// The activity goes into the static mParent, and its application context and main looper
        /// are taken from it. Init prepares the manager and adapter, and its result is ignored
        /// here, so a missing Bluetooth service only leaves those references null.
        /// InitNotificationEnabledList then creates the protocol helpers that later calls rely on.
        /// </summary>
        public BLEWrapper(Activity parent, string deviceName)
        {
            mParent = parent;
            mContext = mParent.ApplicationContext;
            mHandler = new Handler(mContext.MainLooper);
            mDeviceName = deviceName;
            Init();
            InitNotificationEnabledList();
        }

        /// <summary>
        /// Same setup as the other constructor, plus a monitor thread that runs DmMonitorFunction
        /// with the given settings.
        /// </summary>
        [Obsolete("This is a old function for test, Don't use it.")]
        #region Test
        public BLEWrapper(Activity parent, string deviceName, Dictionary<string, int> bleSettingValue)
        {
            mParent = parent;
            mContext = mParent.ApplicationContext;
            mHandler = new Handler(mContext.MainLooper);
            mDeviceName = deviceName;
            Init();
            InitNotificationEnabledList();
            this.bleSettingValue = bleSettingValue;
            // Started at once and kept in no field. It stops only when bleSettingValue becomes
            // null.
            new Thread(() =>
            {
                DmMonitorFunction();
            }).Start();
        }

        /// <summary>
        /// Polls every 1 ms for the lifetime of the process. It exits only when no settings
        /// dictionary was supplied. Once live data has gone quiet longer than "timeOut" ms, it runs
        /// the configured recovery steps and restarts the stopwatch.
        /// </summary>
        protected void DmMonitorFunction()
        {
            while (true)
            {
                if (bleSettingValue == null)
                {
                    break;
                }
                // The dictionary must contain timeOut, and once connected the three flag keys, or
                // its indexer throws. Until ReadDataAwait first starts the stopwatch its elapsed
                // time stays 0, so nothing fires. For example, with timeOut 3000, a 3001 ms gap
                // triggers the steps below.
                if (dmMonitorStopwatch.ElapsedMilliseconds > bleSettingValue["timeOut"])
                {
                    Log.Debug(CLASS_NAME, "############ DmMonitor Warning ! Dm Receive Timeout. {0}", dmMonitorStopwatch.ElapsedMilliseconds);
                    if (IsConnected)
                    {
                        Log.Debug(CLASS_NAME, "############ DmMonitor Warning ! Is Connected.");
                        // Each recovery step runs only when its flag value is exactly 1, in this
                        // order: turn notifications off, turn them on, then send the test write.
                        if (bleSettingValue["notifyFalse"] == 1)
                        {
                            bool SetNotifyChFalseOk = SetNotifyCh(false);
                            if (SetNotifyChFalseOk)
                            {
                                Log.Debug(CLASS_NAME, "############ DmMonitor Warning ! SetNotifyCh Close Ok.");
                            }
                            else
                            {
                                Log.Debug(CLASS_NAME, "############ DmMonitor Warning ! SetNotifyCh Close Failed.");
                            }
                        }
                        if (bleSettingValue["notifyTrue"] == 1)
                        {
                            bool SetNotifyChTrueOk = SetNotifyCh(true);
                            if (SetNotifyChTrueOk)
                            {
                                Log.Debug(CLASS_NAME, "############ DmMonitor Warning ! SetNotifyCh Open Ok.");
                            }
                            else
                            {
                                Log.Debug(CLASS_NAME, "############ DmMonitor Warning ! SetNotifyCh Open Failed.");
                            }
                        }
                        if (bleSettingValue["writeData"] == 1)
                        {
                            // Blocks this monitor thread on the asynchronous write. The result is
                            // 1 when the write is acknowledged, and -100 when it was not queued or
                            // not acknowledged in time.
                            int writeResult = WriteDataAsync(testRpmCmd).Result;
                            if (writeResult > 0)
                            {
                                Log.Debug(CLASS_NAME, "############ DmMonitor Warning ! Write Succeeded.");
                                if (mParent != null)
                                {
                                    mParent.RunOnUiThread(() =>
                                    {
                                        Toast.MakeText(mParent.ApplicationContext, "BLE - Write Succeeded.  time : " + dmMonitorStopwatch.ElapsedMilliseconds + " ms", ToastLength.Short).Show();
                                    });
                                }
                            }
                            else
                            {
                                Log.Debug(CLASS_NAME, "############ DmMonitor Warning ! Write Failed.");
                                if (mParent != null)
                                {
                                    mParent.RunOnUiThread(() =>
                                    {
                                        Toast.MakeText(mParent.ApplicationContext, "BLE - Write Failed (signal weak) . time : " + dmMonitorStopwatch.ElapsedMilliseconds + " ms", ToastLength.Short).Show();
                                    });
                                }
                            }
                        }

                    }
                    else
                    {
                        Log.Debug(CLASS_NAME, "############ DmMonitor Warning ! Not Connected.");
                    }
                    // Restarted so that, while the gap lasts, the steps run at most once per
                    // timeout period.
                    dmMonitorStopwatch.Restart();
                }
                Thread.Sleep(1);
            }
        }
        #endregion


        #region BLE Methods
        /// <summary>
        /// Bind device name, you must call this method before call method 'GetPeripheralAwait'.
        /// </summary>
        /// <param name="deviceName">bluetooth device name</param>
        public void BindDeviceName(string deviceName)
        {
            // A null name is ignored and the previous one is kept.
            if (deviceName == null)
            {
                return;
            }
            mDeviceName = deviceName;
        }

        /// <summary>
        /// Activity parent must initiate at OnCreate state.<br />
        /// Initiates the bluetooth manager and the bluetooth adapter.
        /// </summary>
        public bool Init()
        {
            // Without a parent activity nothing is touched and false is returned.
            if (mParent == null)
            {
                return false;
            }
            // Forgets earlier scan results and drops the references to the current device and
            // gatt, so a fresh scan is needed before Connect().
            mBluetoothDevices.Clear();

            mBluetoothAdapter = null;
            mBluetoothDevice = null;
            mBluetoothGatt = null;

            // The manager is cached across calls. The adapter is always read again because it was
            // just set to null.
            if (mBluetoothManager == null)
            {
                mBluetoothManager = (BluetoothManager)mParent.GetSystemService(Context.BluetoothService);
                if (mBluetoothManager == null)
                {
                    return false;
                }
            }

            if (mBluetoothAdapter == null)
            {
                mBluetoothAdapter = mBluetoothManager.Adapter;
            }

            if (mBluetoothAdapter == null)
            {
                return false;
            }

            // This condition is always false after the return above, so the LE scanner is never
            // assigned.
            if (mBluetoothAdapter == null)
            {
                mBluetoothLeScanner = mBluetoothAdapter.BluetoothLeScanner;
            }
            return true;    // 初始化 BLE 介面所需硬體, 操作系統 API 都 OK
        }

        /// <summary>
        /// Activity parent must initiate at OnCreate state.<br />
        /// Initiates the bluetooth manager and the bluetooth adapter, then scans for the peripheral.
        /// </summary>
        public async Task<bool>  InitAsync()
        {
            // Same preparation as Init, then waits on a pool thread, for up to initTimeout, for
            // the scan to find the named device. It returns false without scanning when a step
            // fails.
            if (mParent == null)
            {
                return false;
            }
            mBluetoothDevices.Clear();

            mBluetoothAdapter = null;
            mBluetoothDevice = null;
            mBluetoothGatt = null;

            if (mBluetoothManager == null)
            {
                mBluetoothManager = (BluetoothManager)mParent.GetSystemService(Context.BluetoothService);
                if (mBluetoothManager == null)
                {
                    return false;
                }
            }

            if (mBluetoothAdapter == null)
            {
                mBluetoothAdapter = mBluetoothManager.Adapter;
            }

            if (mBluetoothAdapter == null)
            {
                return false;
            }

            if (mBluetoothAdapter == null)
            {
                mBluetoothLeScanner = mBluetoothAdapter.BluetoothLeScanner;
            }
            // GetPeripheralAwait blocks with Thread.Sleep, so it is moved off the caller's thread.
            return await Task.Run(() =>
            {
                return GetPeripheralAwait();
            });
        }

        /// <summary>
        /// Blocks, polling every 1 ms, for at most initTimeout (200 ms) for a device whose name
        /// matches.
        /// </summary>
        public bool GetPeripheralAwait()
        {
            // BeginScanningForDevices is async void and returns at its first await, so the scan
            // has been requested when polling starts, and its own timeout carries on
            // independently.
            BeginScanningForDevices();

            bool IsOk = false;
            long InitStartTime = Environment.TickCount;

            while (true)
            {
                // When this call started the scan, mBluetoothDevice was cleared first, so only a
                // match from OnLeScan during this scan ends the wait.
                if (mBluetoothDevice != null)
                {
                    IsOk = true;
                    break;
                }
                // With initTimeout at 200, a device seen after 150 ms returns true, and none by
                // 201 ms returns false while the scan keeps running.
                if (Environment.TickCount - InitStartTime > initTimeout)
                {
                    break;
                }
                Thread.Sleep(1);
            }
            return IsOk;
        }
        /// <summary>
        /// Call to start scanning.
        /// </summary>
        public async void BeginScanningForDevices()
        {
            // Only one scan runs at a time. A second call while scanning returns without starting
            // its own timeout.
            if (IsScanning)
            {
                return;
            }

            if (!IsScanning)
            {
                if (!IsScanning)
                {
                    // Clears the previous target, so an old device cannot satisfy
                    // GetPeripheralAwait or hold back the failure callback.
                    mBluetoothDevice = null;
                    devicesInfo = "";
                    scanTimer.Start();
                    if (mBluetoothAdapter != null)
                    {
                        timestampRecord.PrintDebugWithTimestamp(BleTimestampLogRecord.BleProcessLogStates.START_SCAN);
                        // IsScanning is set here, before the UI thread actually starts the scan,
                        // so a second call made in between already returns early.
                        IsScanning = true;
                        mParent.RunOnUiThread(() =>
                        {
                            // StartLeScan is posted to the UI thread with this object as the
                            // callback, so advertisements arrive in OnLeScan.
                            mBluetoothAdapter.StartLeScan(this);
                        });
                    }
                }
            }
            else
            {
                return;
            }
            // Waits the scan timeout without blocking. The rest of the method runs after the
            // delay.
            await Task.Delay(scanTimeoutInMillisec);
            // If a connect has already stopped the scan, nothing more happens. Otherwise the scan
            // is stopped and, when no named device was found, BLEScanFailedAction fires. With the
            // default of 10000 ms and no match, the failure action runs about 10.5 s after the
            // call, counting StopScanning's pause.
            if (IsScanning)
            {
                StopScanning();
                if (BLEScanFailedAction != null && mBluetoothDevice == null)
                {
                    BLEScanFailedAction();
                }
            }
        }

        /// <summary>
        /// Set scying timeout
        /// </summary>
        /// <param name="timeoutInMillisec">timeout in millisec</param>
        public void SetScanTimeout(int timeoutInMillisec)
        {
            // Takes effect on the next BeginScanningForDevices call, which reads the value when it
            // starts its delay.
            scanTimeoutInMillisec = timeoutInMillisec;
        }

        /// <summary>
        /// Call to start scanning. Note: This method won't cause automatic connection.
        /// </summary>
        public virtual void StartScanning()
        {
            // Same start-up as BeginScanningForDevices, but without a timeout or a failure
            // callback. The scan runs until StopScanning or Connect() stops it.
            if (!IsScanning)
            {
                if (!IsScanning)
                {
                    mBluetoothDevice = null;
                    devicesInfo = "";
                    scanTimer.Start();
                    if (mBluetoothAdapter != null)
                    {
                        timestampRecord.PrintDebugWithTimestamp(BleTimestampLogRecord.BleProcessLogStates.START_SCAN);
                        IsScanning = true;
                        mParent.RunOnUiThread(() =>
                        {
                            mBluetoothAdapter.StartLeScan(this);
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Only stores the callback. Both scan starters register this object itself with the
        /// adapter.
        /// </summary>
        public void SetLeScanCallback(LeScanCallback leScanCallback)
        {
            mDeviceFoundCallback = leScanCallback;
        }

        /// <summary>
        /// Call to stop scanning. Note: This method won't cause automatic connection.
        /// </summary>
        public virtual void StopScanning()
        {
            // Without an adapter only the timer is stopped, and IsScanning stays as it was.
            if (mBluetoothAdapter != null)
            {
                timestampRecord.PrintDebugWithTimestamp(BleTimestampLogRecord.BleProcessLogStates.STOP_SCAN_1);
                // Stopped with the same callback object the scan was started with, as the legacy
                // scan API requires.
                mBluetoothAdapter.StopLeScan(this);
                // Blocks the caller 500 ms before marking scanning as stopped.
                Thread.Sleep(500);
                IsScanning = false;
            }
            scanTimer.Stop();
            timestampRecord.PrintDebugWithTimestamp(BleTimestampLogRecord.BleProcessLogStates.STOP_SCAN_2);
        }

        /// <summary>
        /// Check if the current phone has bluetooth low energy.
        /// </summary>
        /// <returns>If the current phone has bluetooth low energy.</returns>
        public bool CheckBleHardwareAvailable()
        {
            // Always fetches the manager and adapter again, then asks the package manager for the
            // BLE system feature. A missing manager or adapter counts as no BLE.
            mBluetoothManager = (BluetoothManager)mParent.GetSystemService(Context.BluetoothService);
            if (mBluetoothManager == null)
            {
                return false;
            }
            mBluetoothAdapter = mBluetoothManager.Adapter;
            if (mBluetoothAdapter == null)
            {
                return false;
            }

            return mParent.PackageManager.HasSystemFeature(Android.Content.PM.PackageManager.FeatureBluetoothLe);
        }

        public void DisplayBtDisabled()
        {
            // Shows the message and finishes the parent activity, both on the UI thread.
            mParent.RunOnUiThread(() =>
            {
                Toast.MakeText(mParent, "Sorry, BT has to be turned ON for us to work!", ToastLength.Short).Show();
                mParent.Finish();
            });
        }

        /// <summary>
        /// Same as DisplayBtDisabled, with the missing-hardware message.
        /// </summary>
        public void DisplayBleMissing()
        {
            mParent.RunOnUiThread(() =>
            {
                Toast.MakeText(mParent, "BLE Hardware is required but not available!", ToastLength.Short).Show();
                mParent.Finish();
            });
        }

        /// <summary>
        /// Call to create a gatt connection to current selected device.
        /// Also, it will stop scanning automatically.
        /// </summary>
        /// <returns>If the bluetooth adapter and architecture is ok.</returns>
        public virtual bool Connect()
        {
            bool ret = false;
            // Needs a target device from a scan or from Connect(device).
            if (mBluetoothDevice == null)
            {
                return ret;
            }
            // Scanning is stopped first. StopScanning blocks for 500 ms, which comes on top of the
            // START_GATT_DELAY wait below.
            if (IsScanning)
            {
                StopScanning();
            }
            // One static timer is reused. Its Elapsed handler is attached only when the timer is
            // created, so it is never attached twice.
            if (connectTimer == null)
            {
                connectTimer = new System.Timers.Timer();
                connectTimer.Elapsed += ConnectTimer_Elapsed;
            }
            // The connection watchdog is 60 s. OnServicesDiscovered stops it, and if it elapses
            // BLEConnectOverTime is invoked.
            connectTimer.Interval = 60000;
            connectTimer.Start();
            // The GATT connection opens START_GATT_DELAY ms after scanning stops.
            Thread.Sleep(START_GATT_DELAY);
            timestampRecord.PrintDebugWithTimestamp(BleTimestampLogRecord.BleProcessLogStates.CONNECT_GATT);
            // autoConnect is false, so the system makes a direct connection attempt. The outcome
            // arrives later in OnConnectionStateChange.
            mBluetoothGatt = mBluetoothDevice.ConnectGatt(mParent, false, this);
            // refreshDeviceCache adds up to two 300 ms sleeps, so a Connect that had to stop a
            // scan blocks for about 500 + 500 + 600 = 1600 ms.
            refreshDeviceCache(mBluetoothGatt);
            // The result only says whether a gatt object was created, not whether the link is up.
            if (mBluetoothGatt != null)
            {
                ret = true;
            }
            else
            {
                ret = false;
            }
            return ret;
        }
        /// <summary>
        /// Call to create a gatt connection. Also, it will stop scanning automatically.
        /// </summary>
        /// <param name="device">bluetooth device.</param>
        /// <returns>If the bluetooth adapter and architecture is ok.</returns>
        public virtual bool Connect(BluetoothDevice device)
        {
            // Replaces the target before connecting. A null device makes Connect() return false.
            mBluetoothDevice = device;
            return Connect();
        }

        /// <summary>
        /// Call to create a gatt connection.
        /// </summary>
        /// <param name="deviceAddress">bluetooth device address.</param>
        /// <returns>If the bluetooth adapter and architecture is ok.</returns>
        public virtual bool Connect(string deviceAddress)
        {
            // The watchdog is armed before the adapter and address are checked.
            if (connectTimer == null)
            {
                connectTimer = new System.Timers.Timer();
                connectTimer.Elapsed += ConnectTimer_Elapsed;
            }
            connectTimer.Interval = 60000;
            connectTimer.Start();
            if (mBluetoothAdapter == null || deviceAddress == null)
            {
                return false;
            }
            mDeviceAddress = deviceAddress;
            // Only addresses seen during a scan are accepted.
            if (mBluetoothDevices.ContainsKey(deviceAddress))
            {
                mBluetoothDevice = mBluetoothDevices[deviceAddress];
            }
            else
            {
                return false;
            }
            // The stored name becomes the device's reported name, which later name-based logic and
            // DeviceName use.
            mDeviceName = mBluetoothDevice.Name;
            // An existing gatt for the same address is reconnected instead of opening a new one.
            if (mBluetoothGatt != null && mBluetoothGatt.Device.Address.Equals(deviceAddress))
            {
                timestampRecord.PrintDebugWithTimestamp(BleTimestampLogRecord.BleProcessLogStates.CONNECT_GATT);
                refreshDeviceCache(mBluetoothGatt);
                return mBluetoothGatt.Connect();
            }
            else
            {
                // The adapter is asked again for the device with the same address. The scanned
                // entry is not used from here on.
                mBluetoothDevice = mBluetoothAdapter.GetRemoteDevice(mDeviceAddress);
                if (mBluetoothDevice == null)
                {
                    return false;
                }
                timestampRecord.PrintDebugWithTimestamp(BleTimestampLogRecord.BleProcessLogStates.CONNECT_GATT);
                mBluetoothGatt = mBluetoothDevice.ConnectGatt(mParent, false, this);
                refreshDeviceCache(mBluetoothGatt);
                // Returns true once ConnectGatt has been called. Unlike Connect(), this path
                // neither stops a scan nor sleeps before connecting.
                return true;
            }
        }

        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread, so the handler below runs
        /// off the UI thread.
        /// </summary>
        protected void ConnectTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            connectTimer.Stop();
            // With the static field nulled, the next Connect call builds a new timer.
            connectTimer = null;
            // Throws if no BLEConnectOverTime handler is assigned.
            BLEConnectOverTime();
        }

        /// <summary>
        /// Disconnect from the gatt device.
        /// </summary>
        /// <returns>If the bluetooth adapter and architecture is ok.</returns>
        public virtual bool Disconnect()
        {
            // Does nothing unless services were discovered. A connection still in progress is not
            // torn down here.
            if (mConnected)
            {
                if (mBluetoothGatt != null)
                {
                    timestampRecord.PrintDebugWithTimestamp(BleTimestampLogRecord.BleProcessLogStates.DISCONNECT_GATT_1);
                    // mConnected stays true here. IsConnected still reads false afterwards because
                    // it also needs mBluetoothGatt and mBluetoothDevice.
                    mBluetoothGatt.Disconnect();
                    refreshDeviceCache(mBluetoothGatt);
                    mBluetoothGatt.Close();
                    mBluetoothGatt = null;
                    mBluetoothDevice = null;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Get all the found devices.
        /// </summary>
        /// <returns>all the found devices.</returns>
        public Dictionary<string, BluetoothDevice> GetDevices()
        {
            // Returns the live dictionary, which OnLeScan keeps changing while a scan runs.
            return mBluetoothDevices;
        }

        /// <summary>
        /// Get bluetooth gatt.
        /// </summary>
        /// <returns>bluetooth gatt.</returns>
        public BluetoothGatt GetBluetoothGatt()
        {
            return mBluetoothGatt;
        }
        #endregion

        #region BLE Parameters


        /// <summary>
        /// Check if any device is connected.
        /// </summary>
        /// <returns>A device is connected or not.</returns>
        public bool IsConnected
        {
            get
            {
                // All three references must be set and service discovery must have completed. It
                // does not ask the system for the current connection state.
                if (mBluetoothManager == null || mBluetoothGatt == null || mBluetoothDevice == null)
                {
                    return false;
                }
                return mConnected;
            }
        }
        #endregion

        /// <summary>
        /// Get connection state. You can get current state by calling this method.
        /// </summary>
        public int ConnectionState
        {
            get
            {
                if (mBluetoothManager == null || mBluetoothGatt == null || mBluetoothDevice == null)
                {
                    return -1;
                }
                // Maps the profile state to 0 (disconnected), 1 (connecting), 2 (connected) or 3
                // (disconnecting). -1 means there is no manager, gatt or device, or the state is
                // unknown.
                var connectState = mBluetoothManager.GetConnectionState(mBluetoothDevice, ProfileType.Gatt);
                switch (connectState)
                {
                    case ProfileState.Connected: return 2;
                    case ProfileState.Connecting: return 1;
                    case ProfileState.Disconnected: return 0;
                    case ProfileState.Disconnecting: return 3;
                };
                return -1;

            }
        }


        /// <summary>
        /// Show the dialog to enable Bluetooth by yourself.
        /// </summary>
        public void ShowEnableBTDialog()
        {
            // Launches the system enable request at most once per instance while Bluetooth is off.
            // The result returns to the parent activity under ENABLE_BT_REQUEST_ID.
            if (!IsBtEnabled())
            {
                if (!IsAlreadyShowEnableBTDialog)
                {
                    Intent enableIntent = new Intent(BluetoothAdapter.ActionRequestEnable);
                    mParent.StartActivityForResult(enableIntent, ENABLE_BT_REQUEST_ID);
                    IsAlreadyShowEnableBTDialog = true;
                }
            }
        }

        /// <summary>
        /// Enable bluetooth function by yourself. Don't show the dialog for requesting user to confirm.
        /// </summary>
        /// <returns></returns>
        public virtual bool EnableBT()
        {
            // Turns Bluetooth on without asking the user. The result only says whether the request
            // was accepted; the adapter may still be switching on.
            if (mBluetoothManager == null)
            {
                mBluetoothManager = (BluetoothManager)mParent.GetSystemService(Context.BluetoothService);
                if (mBluetoothManager == null)
                {
                    return false;
                }
            }
            mBluetoothAdapter = mBluetoothManager.Adapter;
            if (mBluetoothAdapter == null)
            {
                return false;
            }
            return mBluetoothAdapter.Enable();
        }
        /// <summary>
        /// Mirror of EnableBT that asks the adapter to turn Bluetooth off.
        /// </summary>
        public virtual bool DisableBT()
        {
            if (mBluetoothManager == null)
            {
                mBluetoothManager = (BluetoothManager)mParent.GetSystemService(Context.BluetoothService);
                if (mBluetoothManager == null)
                {
                    return false;
                }
            }
            mBluetoothAdapter = mBluetoothManager.Adapter;
            if (mBluetoothAdapter == null)
            {
                return false;
            }
            return mBluetoothAdapter.Disable();
        }
        /// <summary>
        /// Check if bluetooth is enabled or not.
        /// </summary>
        /// <returns>bluetooth is enabled or not</returns>
        public virtual bool IsBtEnabled()
        {
            // Also refreshes mBluetoothAdapter as a side effect of the check.
            if (mBluetoothManager == null)
            {
                mBluetoothManager = (BluetoothManager)mParent.GetSystemService(Context.BluetoothService);
                if (mBluetoothManager == null)
                {
                    return false;
                }
            }
            mBluetoothAdapter = mBluetoothManager.Adapter;
            if (mBluetoothAdapter == null)
            {
                return false;
            }
            return mBluetoothAdapter.IsEnabled;
        }

        #region Characteristic Properties
        /// <summary>
        /// Builds a " | "-separated list of property names from the low 8 bits and strips the
        /// trailing separator. For example, 0x12 gives "READ | NOTIFY".
        /// </summary>
        protected string ConvertProsToString(int props)
        {
            string result = "";
            int mask = 0;
            int leftFlag = 0;
            // Each of the low eight bits is tested alone, so leftFlag is a single power of two and
            // matches at most one case. Props 0 gives an empty string.
            for (int i = 0; i < 8; i++)
            {
                mask = 1 << i;
                leftFlag = props & mask;
                if (leftFlag > 0)
                {
                    switch (leftFlag)
                    {
                        case (int)GattProperty.Broadcast: result += "BROADCAST | "; break;
                        case (int)GattProperty.Read: result += "READ | "; break;
                        case (int)GattProperty.WriteNoResponse: result += "WRITE_NO_RESPONSE | "; break;
                        case (int)GattProperty.Write: result += "WRITE | "; break;
                        case (int)GattProperty.Notify: result += "NOTIFY | "; break;
                        case (int)GattProperty.Indicate: result += "INDICATE | "; break;
                        case (int)GattProperty.SignedWrite: result += "SIGNED_WRITE | "; break;
                        // EXTENDED_PROPS is the highest bit and is added without a separator, so
                        // when it is present the trailing-separator check below finds nothing to
                        // strip.
                        case (int)GattProperty.ExtendedProps: result += "EXTENDED_PROPS"; break;
                    }
                }
            }
            // Only the final separator is trimmed. LastIndexOf finds it because the string ends
            // with it.
            if (result.EndsWith("| "))
            {
                int len = result.LastIndexOf("| ");
                result = result.Substring(0, len);
            }
            return result;
        }
        #endregion

        #region Read Data
        #region Init
        /// <summary>
        /// Initiate read value.
        /// </summary>
        public void InitReadValue()
        {
            mReadRawValue = null;
        }

        /// <summary>
        /// Also resets the setting result to null, so a new reply is needed before GetSettingResult
        /// reports anything.
        /// </summary>
        public void InitSettingValue()
        {
            mReadSettingRawValue = null;
            InitSettingResult();
        }

        public void InitSettingResult()
        {
            mSettingResult = null;
        }

        public void InitLvIdValue()
        {
            mReadLvIdRawValue = null;
        }

        public void InitLvIdCount()
        {
            mLvIdCount = 0;
        }

        public void InitLvDataValue()
        {
            mReadLvDataRawValue = null;
        }

        /// <summary>
        /// Resets both the decoded position and the raw buffer shared with ECU-check replies.
        /// </summary>
        public void InitGestureValue()
        {
            mGesturePos = CaldaRel.GesturePos.NONE;
            mReadGestureValue = null;
        }

        public void InitInfoValue()
        {
            mReadInfoValue = null;
        }

        public void InitLogValue()
        {
            mReadLogValue = null;
        }

        public void InitLogBlocksCount()
        {
            mLogBlocks = 0;
        }

        /// <summary>
        /// Resets every memory result, including the multi-value dictionary, whose TryAdd would
        /// otherwise keep old values.
        /// </summary>
        public void InitRWMemoryValue()
        {
            mReadRWMemoryValue = null;
            mRWMemoryIsOK = false;
            mRWMemoryResultValue = 0f;
            mRWMemoryResultValues.Clear();
        }

        /// <summary>
        /// Reflects the last one-byte RW reply, false until one arrives.
        /// </summary>
        public bool IsReadWriteMemoryOK
        {
            get
            {
                return mRWMemoryIsOK;
            }
        }

        public float ReadWriteMemoryValue
        {
            get
            {
                return mRWMemoryResultValue;
            }
        }

        /// <summary>
        /// Live dictionary that SetRWMemoryValues adds to and InitRWMemoryValue clears.
        /// </summary>
        public ConcurrentDictionary<int, float> RWMemoryResultValues
        {
            get
            {
                return mRWMemoryResultValues;
            }
        }

        public void InitDTCValue()
        {
            mReadDTCValue = null;
        }

        public void InitDTCBlocksCount()
        {
            mDTCBlocks = 0;
        }
        #endregion Init

        #region Get Read Value
        /// <summary>
        /// Get the received value.
        /// </summary>
        /// <returns>received value.</returns>
        public byte[] GetReadValue()
        {
            // These getters return the buffers themselves, not copies. ReadDataAwait is the path
            // that hands out clones.
            return mReadRawValue;
        }

        public byte[] GetSettingValue()
        {
            return mReadSettingRawValue;
        }

        public bool? GetSettingResult()
        {
            return mSettingResult;
        }

        public byte[] GetLvIdValue()
        {
            return mReadLvIdRawValue;
        }

        public int GetLvIdCount()
        {
            return mLvIdCount;
        }

        public byte[] GetLvDataValue()
        {
            return mReadLvDataRawValue;
        }

        /// <summary>
        /// Returns the buffer written by custom-read notifications, ECU-check notifications and
        /// gesture reads, whichever came last.
        /// </summary>
        public byte[] GetGetsuteValue()
        {
            return mReadGestureValue;
        }

        /// <summary>
        /// Presence flag from the high nibble of the last ECU-check or gesture value.
        /// </summary>
        public bool GetHardwareValue()
        {
            return mReadHardWareValue;
        }

        public byte[] GetInfoValue()
        {
            return mReadInfoValue;
        }

        public byte[] GetLogValue()
        {
            return mReadLogValue;
        }

        public byte[] GetRWMemoryValue()
        {
            return mReadRWMemoryValue;
        }

        public byte[] GetDTCValue()
        {
            return mReadDTCValue;
        }

        public int GetDTCBlocksCount()
        {
            return mDTCBlocks;
        }

        public int GetLogBlocksCount()
        {
            return mLogBlocks;
        }
        #endregion Get Read Value

        #endregion

        #region Custom Functions
        /// <summary>
        /// Buffers lines in the shared static builder. On every DEBUG_COUNT-th call, the line
        /// passed in is not added; instead the buffer is flushed to a file on a background thread.
        /// </summary>
        protected void SaveLog(string resultStr)
        {
            if (DEBUG)
            {
                if (logCount >= DEBUG_COUNT)
                {
                    logCount = 0;
                    // The flush runs on a new thread but holds LOCKER, so appends made meanwhile
                    // wait for it and are neither lost nor written twice.
                    new Thread(() =>
                    {
                        lock (LOCKER)
                        {
                            WriteLog(sb);

                            sb.Length = 0;
                        }
                    }).Start();
                }
                else
                {
                    lock (LOCKER)
                    {
                        sb.Append(resultStr + "\r\n");
                    }
                    logCount++;
                }
            }
        }

        /// <summary>
        /// Start service discovery. Usually called after connecting a device.
        /// </summary>
        public void StartServicesDiscovery()
        {
            // Called from OnConnectionStateChange after the two-second pause. It needs an open
            // gatt.
            if (mBluetoothGatt != null)
            {
                if (!IsDiscoverService)
                {
                    timestampRecord.PrintDebugWithTimestamp(BleTimestampLogRecord.BleProcessLogStates.DISCOVER_SERVICE_START);
                    mParent.RunOnUiThread(() =>
                    {
                        if (tv != null)
                        {
                            tv.Text = "連線成功，開始探索服務 ... \r\n";
                        }
                    });
                    // IsDiscoverService is set only when the request was accepted, so a refused
                    // request can be tried again by the next call.
                    if (mBluetoothGatt.DiscoverServices())
                    {
                        IsDiscoverService = true;
                    }
                }
            }
        }

        /// <summary>
        /// Show services and characteristic and properties.
        /// </summary>
        public void GetSupportedServices()
        {
            // The old list is cleared and then replaced by a new copy of the gatt's services. With
            // no gatt the cleared list remains, so the listing comes out empty.
            if (mBluetoothGattServices != null && mBluetoothGattServices.Count > 0)
            {
                mBluetoothGattServices.Clear();
            }
            if (mBluetoothGatt != null)
            {
                mBluetoothGattServices = new List<BluetoothGattService>(mBluetoothGatt.Services);
            }
            if (mBluetoothGattServices == null)
            {
                return;
            }
            string serviceInfo = "";
            int count = mBluetoothGattServices.Count;
            BluetoothGattService gs = null;
            List<BluetoothGattCharacteristic> gcs;
            for (int i = 0; i < count; i++)
            {
                gs = mBluetoothGattServices[i];
                serviceInfo += "SERVICES " + (i + 1) + ": " + "\r\n";
                serviceInfo += "UUID : " + gs.Uuid; serviceInfo += "\r\n";
                gcs = new List<BluetoothGattCharacteristic>(gs.Characteristics);
                serviceInfo += "CHAR COUNTS : " + gcs.Count; serviceInfo += "\r\n";
                int nIndex = 0;
                foreach (var gc in gcs)
                {
                    // Each device-information characteristic is taken the first time its assigned
                    // number appears, across all services. Later matches are ignored until a
                    // disconnect resets the fields.
                    if (SerialNumberCh == null && GetBleUuidAssignNumber(gc.Uuid) == 0x2A25)
                    {
                        SerialNumberCh = gc;
                    }
                    if (FirmwareRevisionCh == null && GetBleUuidAssignNumber(gc.Uuid) == 0x2A26)
                    {
                        FirmwareRevisionCh = gc;
                    }
                    if (SoftwareRevisionCh == null && GetBleUuidAssignNumber(gc.Uuid) == 0x2A28)
                    {
                        SoftwareRevisionCh = gc;
                    }
                    if (HardwareRevisionCh == null && GetBleUuidAssignNumber(gc.Uuid) == 0x2A27)
                    {
                        HardwareRevisionCh = gc;
                    }
                    if (ManufacturerCh == null && GetBleUuidAssignNumber(gc.Uuid) == 0x2A29)
                    {
                        ManufacturerCh = gc;
                    }
                    serviceInfo += ("CHAR" + (nIndex + 1) + "\r\n" + "UUID : " + gc.Uuid); serviceInfo += "\r\n";
                    serviceInfo += "PERMISSION : " + gc.Permissions; serviceInfo += "\r\n";
                    serviceInfo += "PROPS : " + gc.Properties.ToString(); serviceInfo += "\r\n";
                    serviceInfo += "WRITE_TYPE : " + gc.WriteType; serviceInfo += "\r\n";
                    nIndex++;
                }
                serviceInfo += "\r\n";
            }
            Log.Debug(CLASS_NAME, serviceInfo);
            string result = serviceInfo;
            if (tv != null)
            {
                mParent.RunOnUiThread(() =>
                {
                    tv.Text = result;
                });
            }
            timestampRecord.PrintDebugWithTimestamp(BleTimestampLogRecord.BleProcessLogStates.DISCOVER_SUPPORTED_SERVICE_START_BROADCAST_SERVICES_DISCOVERED);
            timestampRecord.PrintDebugWithTimestamp(BleTimestampLogRecord.BleProcessLogStates.DISCOVER_SUPPORTED_SERVICE_ALREADY_BROADCAST_SERVICES_DISCOVERED);
        }

        public List<BluetoothGattService> GetServices()
        {
            return mBluetoothGattServices;
        }
        /// <summary>
        /// Write datas to storage.
        /// </summary>
        /// <param name="datas">datas to be written.</param>
        protected void WriteLog(string datas)
        {
            // Each call writes to a file under ICM_BLE_Log on external storage named after the
            // current second. The stream is opened in append mode, so two writes in the same
            // second go to one file.
            SimpleDateFormat dfDate = new SimpleDateFormat("yyyy-MM-dd HH-mm-ss");
            string path = Android.OS.Environment.ExternalStorageDirectory + Java.IO.File.Separator + "ICM_BLE_Log";
            Java.IO.File file = new Java.IO.File(path);
            if (!file.Exists())
            {
                file.Mkdirs();
            }
            string fileName = path + Java.IO.File.Separator + "IcmBle_" + dfDate.Format(new Java.Util.Date()) + ".xls";
            Java.IO.File file2 = new Java.IO.File(fileName);
            try
            {
                Java.IO.FileOutputStream o = new Java.IO.FileOutputStream(file2, true);
                o.Write(System.Text.Encoding.Default.GetBytes(datas));
                o.Flush();
                o.Close();
            }
            catch (Java.IO.FileNotFoundException e)
            {
                e.PrintStackTrace();
            }
            catch (Java.IO.IOException e)
            {
                e.PrintStackTrace();
            }
        }

        /// <summary>
        /// Same file layout as the string overload. A null builder writes nothing. SaveLog calls it
        /// while holding LOCKER.
        /// </summary>
        protected void WriteLog(StringBuilder sb)
        {
            if (sb == null)
            {
                return;
            }
            SimpleDateFormat dfDate = new SimpleDateFormat("yyyy-MM-dd HH-mm-ss");
            string path = Android.OS.Environment.ExternalStorageDirectory + Java.IO.File.Separator + "ICM_BLE_Log";
            Java.IO.File file = new Java.IO.File(path);
            if (!file.Exists())
            {
                file.Mkdirs();
            }
            Java.IO.File file2 = new Java.IO.File(path + Java.IO.File.Separator + "IcmBle_" + dfDate.Format(new Java.Util.Date()) + ".xls");
            try
            {
                Java.IO.FileOutputStream o = new Java.IO.FileOutputStream(file2, true);
                o.Write(System.Text.Encoding.Default.GetBytes(sb.ToString()));
                o.Flush();
                o.Close();
            }
            catch (Java.IO.FileNotFoundException e)
            {
                e.PrintStackTrace();
            }
            catch (Java.IO.IOException e)
            {
                e.PrintStackTrace();
            }
        }

        /// <summary>
        /// A value of DEBUG_COUNT or more makes the next SaveLog call flush instead of append.
        /// </summary>
        public void SetLogCount(int count)
        {
            logCount = count;
        }
        #endregion Custom Functions

        #region Nofity Method
        /// <summary>
        /// Like SetNotifyCh(bool) but writes the indication value. It returns true once the write
        /// is issued, whatever WriteDescriptor returned.
        /// </summary>
        protected bool SetIndicateCh(bool enableIndicate)
        {
            if (mBluetoothGatt == null || notifyCh == null)
            {
                return false;
            }
            mBluetoothGatt.SetCharacteristicNotification(notifyCh, enableIndicate);
            BluetoothGattDescriptor dsc = notifyCh.GetDescriptor(IcmUuid.CHARACTERISTIC_UPDATE_NOTIFICATION_DESCRIPTOR_UUID);
            dsc.SetValue(enableIndicate ? indicateEnableVal : indicateDisableVal);
            mBluetoothGatt.WriteDescriptor(dsc);
            return true;
        }
        #endregion Nofity Method

        #region Send And Receive Methods
        #region Set Notify
        /// <summary>
        /// Set Notify Characteristic
        /// </summary>
        /// <param name="customNotifyCh">notify characteristic</param>
        /// <param name="enableNotify">enable notify</param>
        /// <returns>if success, return true; otherwise return false</returns>
        public bool SetNotifyCh(BluetoothGattCharacteristic customNotifyCh, bool enableNotify)
        {
            // Replaces the shared notifyCh, which later SetNotifyCh(bool) calls, including the
            // monitor's recovery steps, then use.
            notifyCh = customNotifyCh;
            return SetNotifyCh(enableNotify);
        }

        /// <summary>
        /// Set Notify Characteristic
        /// </summary>
        /// <param name="uuid">notify characteristic uuid</param>
        /// <param name="enableNotify">enable notify</param>
        /// <returns>if success, return true; otherwise return false</returns>
        public bool SetNotifyCh(UUID uuid, bool enableNotify)
        {
            // Looks the UUID up only in the currently selected service. A UUID from another
            // service gives a null notifyCh and false.
            if (mBluetoothSelectedService == null)
            {
                return false;
            }
            notifyCh = mBluetoothSelectedService.GetCharacteristic(uuid);
            return SetNotifyCh(enableNotify);
        }

        /// <summary>
        /// Set Notify Characteristic
        /// </summary>
        /// <param name="uuidStr">notify characteristic uuid string</param>
        /// <param name="enableNotify">enable notify</param>
        /// <returns>if success, return true; otherwise return false</returns>
        public bool SetNotifyCh(string uuidStr, bool enableNotify)
        {
            // UUID.FromString throws on malformed text, before anything is changed.
            if (mBluetoothSelectedService == null)
            {
                return false;
            }
            notifyCh = mBluetoothSelectedService.GetCharacteristic(UUID.FromString(uuidStr));
            return SetNotifyCh(enableNotify);
        }

        /// <summary>
        /// Set Notify Characteristic
        /// </summary>
        /// <param name="enableNotify"></param>
        protected bool SetNotifyCh(bool enableNotify)
        {
            // Two steps are needed: SetCharacteristicNotification turns on local delivery to this
            // callback, and the descriptor write asks the peripheral to send. The result only says
            // whether the descriptor write was queued; OnDescriptorWrite reports its completion.
            if (mBluetoothGatt == null || notifyCh == null)
            {
                return false;
            }
            mBluetoothGatt.SetCharacteristicNotification(notifyCh, enableNotify);
            BluetoothGattDescriptor dsc = notifyCh.GetDescriptor(IcmUuid.CHARACTERISTIC_UPDATE_NOTIFICATION_DESCRIPTOR_UUID);
            dsc.SetValue(enableNotify ? notifyEnableVal : notifyDisableVal);
            return mBluetoothGatt.WriteDescriptor(dsc);
        }

        public bool ReadGestureCharacteristic()
        {
            // The custom service is looked up once and cached, and so is the read characteristic.
            if (customService == null)
            {
                if (mBluetoothGatt == null || mBluetoothGattServices == null)
                {
                    isSendAndReadDataInit = false;
                    return false;
                }
                foreach (var service in mBluetoothGattServices)
                {
                    if (service.Uuid.Equals(IcmUuid.CUSTOM_SERVICE_UUID))
                    {
                        customService = service;
                        break;
                    }
                }
            }
            if (customService == null)
            {
                return false;
            }
            if (readGestureCh == null)
            {
                readGestureCh = customService.GetCharacteristic(IcmUuid.CUSTOM_READ_UUID);
            }
            if (readGestureCh == null)
            {
                return false;
            }
            if (mBluetoothGatt == null)
            {
                return false;
            }
            // Queues a read whose value arrives in OnCharacteristicRead, where it is matched
            // against readGestureCh.
            return mBluetoothGatt.ReadCharacteristic(readGestureCh);
        }

        public int WriteTestPresentCharacteristic()
        {
            // -100 is the failure result, shared with WriteDataByTestPresent; 1 means the write
            // was queued.
            int result = -100;
            if (customService == null)
            {
                if (mBluetoothGatt == null || mBluetoothGattServices == null)
                {
                    isSendAndReadDataInit = false;
                    return result;
                }
                foreach (var service in mBluetoothGattServices)
                {
                    if (service.Uuid.Equals(IcmUuid.CUSTOM_SERVICE_UUID))
                    {
                        customService = service;
                        break;
                    }
                }
            }
            if (customService == null)
            {
                return result;
            }
            if (writeTestPresentCh == null)
            {
                writeTestPresentCh = customService.GetCharacteristic(IcmUuid.CUSTOM_WRITE_UUID);
            }
            if (writeTestPresentCh == null)
            {
                return result;
            }
            // Takes over the shared writeCh, so later SendAndReadData calls write to the
            // test-present characteristic until Setting selects another.
            writeCh = writeTestPresentCh;
            writeCh.WriteType = GattWriteType.NoResponse;
            return WriteDataByTestPresent(CustomTestPresentCmd);
        }
        #endregion

        #region Old Send And Read Data
        /// <summary>
        /// Write data to peripheral. At least once, and up to 'writeTimeoutMillisec' millisec.
        /// </summary>
        /// <param name="serviceUUID">service UUID</param>
        /// <param name="writeChUUID">write characteristic uuid string</param>
        /// <param name="notifyChUUID">notify characteristic uuid string</param>
        /// <param name="cmd">command to be written</param>
        public void WriteData(string serviceUUID, string writeChUUID, string notifyChUUID, byte[] cmd)
        {
            // Initialises only on the first call. Later calls reuse writeCh even when other UUIDs
            // are passed.
            if (!isSendAndReadDataInit)
            {
                if (!InitSendAndReadData(serviceUUID, writeChUUID, notifyChUUID))
                {
                    return;
                }
                readOk = true;
            }
            writeCh.SetValue(cmd);
            long InitStartTime = Environment.TickCount;
            // Runs once. The inner loop retries until the stack accepts the write or
            // writeTimeoutMillisec passes, sleeping 10 ms between tries.
            for (int i = 0; i < 1; i++)
            {
                while (!mBluetoothGatt.WriteCharacteristic(writeCh))
                {
                    try
                    {
                        Thread.Sleep(10);
                    }
                    catch (Java.Lang.InterruptedException e)
                    {
                        e.PrintStackTrace();
                    }
                    if (Environment.TickCount - InitStartTime > writeTimeoutMillisec)
                    {
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Write data to peripheral 'writeTimes' times without any response.
        /// </summary>
        /// <param name="serviceUUID">service UUID</param>
        /// <param name="writeChUUID">write characteristic uuid string</param>
        /// <param name="notifyChUUID">notify characteristic uuid string</param>
        /// <param name="cmd">command to be written</param>
        /// <param name="writeTimes">write times</param>
        public void WriteData(string serviceUUID, string writeChUUID, string notifyChUUID, byte[] cmd, int writeTimes)
        {
            // The timeout is measured once from the start, so all writeTimes writes share one
            // budget. With the 300 ms default and a busy stack, it returns after about 300 ms even
            // if fewer writes were sent.
            if (!isSendAndReadDataInit)
            {
                if (!InitSendAndReadData(serviceUUID, writeChUUID, notifyChUUID))
                {
                    return;
                }
                readOk = true;
            }
            writeCh.SetValue(cmd);
            long InitStartTime = Environment.TickCount;
            for (int i = 0; i < writeTimes; i++)
            {
                while (!mBluetoothGatt.WriteCharacteristic(writeCh))
                {
                    try
                    {
                        Thread.Sleep(1);
                    }
                    catch (Java.Lang.InterruptedException e)
                    {
                        e.PrintStackTrace();
                    }
                    if (Environment.TickCount - InitStartTime > writeTimeoutMillisec)
                    {
                        return;
                    }

                }
            }
        }

        /// <summary>
        /// Write data to peripheral. At least once, and up to 'writeTimeoutMillisec' millisec.
        /// </summary>
        /// <param name="cmd">command to be written</param>
        public void WriteData(byte[] cmd)
        {
            // Uses whatever writeCh was selected last, without selecting a service again.
            if (writeCh == null)
            {
                return;
            }
            writeCh.SetValue(cmd);
            long InitStartTime = Environment.TickCount;
            for (int i = 0; i < 1; i++)
            {
                while (!mBluetoothGatt.WriteCharacteristic(writeCh))
                {
                    try
                    {
                        Thread.Sleep(1);
                    }
                    catch (Java.Lang.InterruptedException e)
                    {
                        e.PrintStackTrace();
                    }
                    if (Environment.TickCount - InitStartTime > writeTimeoutMillisec)
                    {
                        return;
                    }

                }
            }
        }

        /// <summary>
        /// Write data to peripheral 'writeTimes' times without any response.
        /// </summary>
        /// <param name="cmd">command to be written</param>
        /// <param name="writeTimes">write times</param>
        public void WriteData(byte[] cmd, int writeTimes)
        {
            // Same shared-budget rule as the string overload with a write count.
            if (writeCh == null)
            {
                return;
            }
            writeCh.SetValue(cmd);
            long InitStartTime = Environment.TickCount;
            for (int i = 0; i < writeTimes; i++)
            {
                while (!mBluetoothGatt.WriteCharacteristic(writeCh))
                {
                    try
                    {
                        Thread.Sleep(1);
                    }
                    catch (Java.Lang.InterruptedException e)
                    {
                        e.PrintStackTrace();
                    }
                    if (Environment.TickCount - InitStartTime > writeTimeoutMillisec)
                    {
                        return;
                    }

                }
            }
        }
        #endregion

        #region New Send And Read Data
        public bool Setting(ProtocolType protocolType)
        {
            // mProtocolType is stored before the selection, so InitRawValue and the polling loops
            // follow the new type even when selection fails.
            mProtocolType = protocolType;
            switch (protocolType)
            {
                // Both live-data types make sure an unpacker exists, since their notifications are
                // fed to it.
                case ProtocolType.DATA_MONITOR_ITEM:
                    if (lvUnpacker == null)
                    {
                        lvUnpacker = new BleVdiDataUnpacker(null);
                    }
                    return SettingUuid(IcmUuid.DM_ITEM_SERVICE_UUID, IcmUuid.DM_ITEM_MULTIPLE_BLOCK_SEND, IcmUuid.DM_ITEM_MULTIPLE_BLOCK_RECV);
                case ProtocolType.DATA_MONITOR:
                    if (lvUnpacker == null)
                    {
                        lvUnpacker = new BleVdiDataUnpacker(null);
                    }
                    return SettingUuid(IcmUuid.DM_SERVICE_UUID, IcmUuid.DM_SEND_UUID, IcmUuid.DM_RECV_UUID);
                case ProtocolType.INFO:
                    return SettingUuid(IcmUuid.INFO_SERVICE_UUID, IcmUuid.INFO_SEND_UUID, IcmUuid.INFO_RECV_UUID);
                case ProtocolType.DTC:
                    return SettingUuid(IcmUuid.DTC_SERVICE_UUID, IcmUuid.DTC_MULTIPLE_BLOCK_SEND_UUID, IcmUuid.DTC_MULTIPLE_BLOCK_RECV_UUID);
                case ProtocolType.SETTING:
                    return SettingUuid(IcmUuid.SETTING_SERVICE_UUID, IcmUuid.SETTING_SEND_UUID, IcmUuid.SETTING_RECV_UUID);
                case ProtocolType.LOG:
                    return SettingUuid(IcmUuid.LOG_SERVICE_UUID, IcmUuid.LOG_MULTIPLE_BLOCK_SEND_UUID, IcmUuid.LOG_MULTIPLE_BLOCK_RECV_UUID);
                case ProtocolType.READ_WRITE_MEMORY:
                    return SettingUuid(IcmUuid.RW_SERVICE_UUID, IcmUuid.RW_SEND_UUID, IcmUuid.RW_RECV_UUID);
                // Passes null for the write side, so only the custom read characteristic becomes
                // notifyCh.
                case ProtocolType.CUSTOM_AND_GESTURE:
                    return SettingUuid(IcmUuid.CUSTOM_SERVICE_UUID, null, IcmUuid.CUSTOM_READ_UUID);
                // Write-only selection. The call returns as soon as the write characteristic is
                // found, and no notification is enabled.
                case ProtocolType.TEST_PRESENT:
                    return SettingUuid(IcmUuid.CUSTOM_SERVICE_UUID, IcmUuid.CUSTOM_WRITE_UUID, null);
                // These types take their UUIDs from the protocol helpers, which InitProtocol must
                // already have created.
                case ProtocolType.COMMAND:
                    return SettingUuid(CommandProtocol.ServiceUuid, CommandProtocol.WriteUuid, CommandProtocol.ReadUuid);
                case ProtocolType.ECU_EXIST_CHECK:
                    return SettingUuid(IcmUuid.ECU_EXIST_CHECK_SERVICE_UUID, null, IcmUuid.ECU_EXIST_CHECK_READ_UUID);
                case ProtocolType.DATA_LINK_J1939:
                    return SettingUuid(DataLinkProtocol.ServiceUuid,DataLinkProtocol.WriteUuid, DataLinkProtocol.ReadUuid);
                case ProtocolType.LORBEFEN_NOTIFICATION:
                    return SettingUuid(IcmNotificationProtocol.ServiceUuid, IcmNotificationProtocol.WriteUuid, IcmNotificationProtocol.ReadUuid);
                // An unknown type returns false, but mProtocolType has already changed.
                default:
                    return false;
            }
        }

        /// <summary>
        /// Thin wrappers that pass straight to the matching InitSendAndReadData overload.
        /// </summary>
        protected bool SettingUuid(string serviceUUID, string writeChUUID, string notifyChUUID)
        {
            return InitSendAndReadData(serviceUUID, writeChUUID, notifyChUUID);
        }

        protected bool SettingUuid(UUID serviceUUID, UUID writeChUUID, UUID notifyChUUID)
        {
            return InitSendAndReadData(serviceUUID, writeChUUID, notifyChUUID);
        }

        protected void InitRawValue()
        {
            // Clears only the buffer of the current protocol, so a reply already stored for
            // another protocol is kept. Types with no branch here, such as the custom and gesture
            // type, clear nothing, so a value stored earlier can satisfy their next poll at once.
            if (mProtocolType == ProtocolType.SETTING)
            {
                // The setting type clears both its own buffer and the shared raw buffer, because
                // SendAndReadData waits on mReadRawValue for this type.
                InitSettingValue();
                InitReadValue();
            }
            else if (mProtocolType == ProtocolType.DATA_MONITOR_ITEM)
            {
                InitLvIdValue();
                InitLvIdCount();
            }
            else if (mProtocolType == ProtocolType.DATA_MONITOR)
            {
                InitLvDataValue();
            }
            else if (mProtocolType == ProtocolType.INFO)
            {
                InitInfoValue();
            }
            else if (mProtocolType == ProtocolType.LOG)
            {
                InitLogValue();
            }
            else if (mProtocolType == ProtocolType.READ_WRITE_MEMORY)
            {
                InitRWMemoryValue();
            }
            else if (mProtocolType == ProtocolType.DTC)
            {
                InitDTCValue();
            }
            else if(mProtocolType==ProtocolType.COMMAND)
            {
                // The helpers keep their own reply buffers and clear them through InitReadValue.
                CommandProtocol.InitReadValue();
            }
            else if (mProtocolType == ProtocolType.DATA_LINK_J1939)
            {
                DataLinkProtocol.InitReadValue();
            }
            else if (mProtocolType == ProtocolType.LORBEFEN_NOTIFICATION)
            {
                IcmNotificationProtocol.InitReadValue();
            }
        }

        /// <summary>
        /// Write datas to peripheral and receive datas from peripheral.<br />
        /// This is synchronized method.
        /// </summary>
        /// <param name="cmd">command</param>
        /// <returns>receive data length, and -1 : fail to send.</returns>
        public int SendAndReadData(byte[] cmd)
        {
            // Synchronous request/response. Returns the reply length, 0 on timeout, or -1 when the
            // write could not be queued.
            if (writeCh == null || cmd == null)
            {
                return -1;
            }
            // Clears the reply buffer before writing, so only a notification that arrives after
            // this point can end the wait.
            InitRawValue();
            writeCh.SetValue(cmd);
            // Published before the write, so OnCharacteristicChanged can pair the reply with this
            // command.
            mCurrentCmd = cmd;
            long InitStartTime = Environment.TickCount;
            bool isWritten = false;
            // First phase: retry until the stack accepts the write, for up to
            // writeTimeoutMillisec. It does not wait for OnCharacteristicWrite.
            do
            {
                if (mBluetoothGatt.WriteCharacteristic(writeCh))
                {
                    isWritten = true;
                    break;
                }
                try
                {
                    Thread.Sleep(1);
                }
                catch (Java.Lang.InterruptedException e)
                {
                    e.PrintStackTrace();
                }
            } while (Environment.TickCount - InitStartTime <= writeTimeoutMillisec);
            if (!isWritten)
            {
                return -1;
            }
            // The second phase has its own readTimeoutMillisec budget.
            recvLen = 0;

            InitStartTime = Environment.TickCount;
            // LOG, READ_WRITE_MEMORY, TEST_PRESENT and ECU_EXIST_CHECK have no branch in this
            // loop, so for them it always runs until the read timeout.
            do
            {

                // The lock is held only for each check, so OnCharacteristicChanged can update
                // buffers between polls.
                lock (BLE_OP_LOCKER)
                {
                    if (mProtocolType == ProtocolType.SETTING)
                    {
                        if (GetReadValue() != null)
                        {
                            // For Setting, only a reply whose first byte is 0x01 ends the wait.
                            // Note that this checks mReadRawValue, the most recent notification on
                            // any characteristic since InitRawValue cleared it.
                            if (GetReadValue()[0] == 0x01)
                            {
                                recvLen = GetReadValue().Length;
                                return recvLen;
                            }
                        }
                    }
                    else if (mProtocolType == ProtocolType.DATA_MONITOR_ITEM)
                    {
                        // Here mLvIdCount takes the first byte of any id reply, while
                        // OnCharacteristicChanged sets it only for one-byte replies.
                        if (GetLvIdValue() != null && GetLvIdValue() != null)
                        {
                            mLvIdCount = GetLvIdValue()[0];
                            recvLen = GetLvIdValue().Length;
                            return recvLen;
                        }
                    }
                    else if (mProtocolType == ProtocolType.DATA_MONITOR)
                    {
                        // The unpacker is handed the command on every poll iteration until a reply
                        // arrives.
                        lvUnpacker?.Setting(cmd);

                        if (GetLvDataValue() != null)
                        {
                            recvLen = GetLvDataValue().Length;
                            return recvLen;
                        }
                    }
                    else if (mProtocolType == ProtocolType.INFO)
                    {
                        if (GetInfoValue() != null)
                        {
                            recvLen = GetInfoValue().Length;
                            return recvLen;
                        }
                    }
                    else if (mProtocolType == ProtocolType.DTC)
                    {
                        if (GetDTCValue() != null)
                        {
                            recvLen = GetDTCValue().Length;
                            return recvLen;
                        }
                    }
                    else if (mProtocolType == ProtocolType.CUSTOM_AND_GESTURE)
                    {
                        if (GetGetsuteValue() != null)
                        {
                            recvLen = GetGetsuteValue().Length;
                            return recvLen;
                        }
                    }
                    else if(mProtocolType==ProtocolType.COMMAND)
                    {
                        if(this.CommandProtocol.ReadValue!=null)
                        {
                            recvLen = this.CommandProtocol.ReadValue.Length;
                            return recvLen;
                        }
                    }
                    else if (mProtocolType == ProtocolType.DATA_LINK_J1939)
                    {
                        if(DataLinkProtocol.ReadValue!=null)
                        {
                            recvLen = this.DataLinkProtocol.ReadValue.Length;
                            return recvLen;
                        }
                    }
                    else if (mProtocolType == ProtocolType.LORBEFEN_NOTIFICATION)
                    {
                        if(IcmNotificationProtocol.ReadValue!=null)
                        {
                            recvLen = this.IcmNotificationProtocol.ReadValue.Length;
                            return recvLen;
                        }
                    }
                }
                try
                {
                    Thread.Sleep(1);
                }
                catch (Java.Lang.InterruptedException e)
                {
                    e.PrintStackTrace();
                }
            } while (Environment.TickCount - InitStartTime <= readTimeoutMillisec);
            try
            {
                Thread.Sleep(1);
            }
            catch (Java.Lang.InterruptedException e)
            {
                e.PrintStackTrace();
            }

            // A read timeout returns 0 rather than -1, so callers cannot tell it apart from an
            // empty reply.
            return recvLen;
        }

        /// <summary>
        /// Write datas to peripheral.<br />
        /// This is a asynchronized method.
        /// </summary>
        /// <param name="cmd">command</param>
        public async Task<int> SendDataAsync(byte[] cmd)
        {
            // Delegates to WriteDataAsync, which also clears the current protocol's reply buffer
            // and sets mCurrentCmd.
            int result = await WriteDataAsync(cmd);
            return result;
        }

        /// <summary>
        /// Receive datas from peripheral after writing.
        /// This is a asynchronized method.
        /// </summary>
        /// <param name="cmd">command. Pass this argument to make our code can count how much data you should receive.</param>
        public async Task<byte[]> RecvDataAsync(byte[] cmd)
        {
            // Only polls. Call it after SendDataAsync, so that the buffer was cleared before the
            // reply came.
            byte[] rawValue = await ReadDataAsync(cmd);
            return rawValue;
        }

        /// <summary>
        /// Write datas to peripheral and receive datas from peripheral.<br />
        /// This is a asynchronized method.
        /// </summary>
        /// <param name="cmd">command</param>
        public async Task<byte[]> SendAndReadDataAsync(byte[] cmd)
        {
            // Unlike SendAndReadData, this waits for a successful OnCharacteristicWrite before
            // polling, and it returns a copy of the reply or null.
            if (writeCh == null || cmd == null)
            {
                return null;
            }
            InitRawValue();
            mCurrentCmd = cmd;
            // WriteDataAwait returns -100 on failure and 1 once the write callback succeeds.
            // InitRawValue runs again inside it.
            recvLen = await WriteDataAsync(cmd);

            if (recvLen < 0)
            {
                return null;
            }
            recvLen = 0;
            try
            {
                Thread.Sleep(1);
            }
            catch (Java.Lang.InterruptedException e)
            {
                e.PrintStackTrace();
            }
            // A reply that arrived during the write phase is still in its buffer, because nothing
            // clears it between the two phases.
            byte[] rawValue = await ReadDataAsync(cmd);
            return rawValue;
        }

        protected async Task<int> WriteDataAsync(byte[] cmd)
        {
            // Runs the blocking write on the thread pool.
            return await Task.Run(() =>
            {
                return WriteDataAwait(cmd);
            });
        }

        protected int WriteDataByTestPresent(byte[] cmd)
        {
            // Only waits, for up to writeTestPresentTimeout (1000 ms), until the stack accepts the
            // write, and never for a callback.
            long HexFormStartTime = Environment.TickCount;
            writeCh.SetValue(cmd);
            do
            {
                if (mBluetoothGatt.WriteCharacteristic(writeCh))
                {
                    return 1;
                }
                try
                {
                    Thread.Sleep(1);
                }
                catch (Java.Lang.InterruptedException e)
                {
                    e.PrintStackTrace();
                }
            } while (Environment.TickCount - HexFormStartTime <= writeTestPresentTimeout);
            return -100;
        }

        /// <summary>
        /// Waits first for the stack to accept the write, then for OnCharacteristicWrite to
        /// succeed. Each phase has its own writeTimeoutMillisec budget.
        /// </summary>
        protected int WriteDataAwait(byte[] cmd)
        {
            long HexFormStartTime = Environment.TickCount;
            // Cleared before the write, so an acknowledgement of an earlier write does not count.
            isWriteOk = false;
            writeCh.SetValue(cmd);
            // InitRawValue runs here too, so every caller of WriteDataAsync gets a cleared buffer
            // for the current protocol.
            InitRawValue();
            mCurrentCmd = cmd;
            while (true)
            {
                if (mBluetoothGatt.WriteCharacteristic(writeCh))
                {
                    break;
                }
                else
                {
                    if (Environment.TickCount - HexFormStartTime > writeTimeoutMillisec)
                    {
                        return -100;
                    }
                    try
                    {
                        Thread.Sleep(1);
                    }
                    catch (Java.Lang.InterruptedException e)
                    {
                        e.PrintStackTrace();
                    }
                }
            }
            // With writeTimeoutMillisec at 300, the method can take up to about 600 ms before
            // giving up: 300 ms for queueing and 300 ms for the callback.
            HexFormStartTime = Environment.TickCount;
            do
            {
                if (isWriteOk)
                {
                    return 1;
                }
                try
                {
                    Thread.Sleep(1);
                }
                catch (Java.Lang.InterruptedException e)
                {
                    e.PrintStackTrace();
                }
            } while (Environment.TickCount - HexFormStartTime <= writeTimeoutMillisec);
            return -100;
        }

        public async Task<byte[]> ReadDataAsync(byte[] cmd)
        {
            // Runs the blocking poll on the thread pool. The task yields null after
            // readTimeoutMillisec without a reply.
            return await Task.Run(() =>
            {
                return ReadDataAwait(cmd);
            });
        }

        /// <summary>
        /// Polls every 1 ms for the buffer that matches the current protocol type and returns a
        /// copy, so later notifications cannot change what the caller received. Returns null on
        /// timeout.
        /// </summary>
        protected byte[] ReadDataAwait(byte[] cmd)
        {
            long HexFormStartTime = Environment.TickCount;
            // Cleared here but not checked by the loop. Replies are detected only through the
            // buffers.
            isReadOk = false;
            do
            {

                lock (BLE_OP_LOCKER)
                {
                    // For the setting type this returns any reply on the setting characteristic,
                    // whatever its first byte, unlike the synchronous SendAndReadData.
                    if (mProtocolType == ProtocolType.SETTING)
                    {
                        if (GetSettingValue() != null)
                        {
                            return GetSettingValue().Clone() as byte[];
                        }
                    }
                    else if (mProtocolType == ProtocolType.DATA_MONITOR_ITEM)
                    {
                        if (GetLvIdValue() != null && GetLvIdValue() != null)
                        {
                            mLvIdCount = GetLvIdValue()[0];
                            return GetLvIdValue().Clone() as byte[];
                        }
                    }
                    else if (mProtocolType == ProtocolType.DATA_MONITOR)
                    {
                        lvUnpacker?.Setting(cmd);

                        if (GetLvDataValue() != null)
                        {
                            // A live-data reply starts the monitor stopwatch.
                            dmMonitorStopwatch.Start();
                            Log.Debug(CLASS_NAME, "############ DmMonitorStopwatch Start");
                            return GetLvDataValue().Clone() as byte[];
                        }
                    }
                    else if (mProtocolType == ProtocolType.INFO)
                    {
                        if (GetInfoValue() != null)
                        {
                            return GetInfoValue().Clone() as byte[];
                        }
                    }
                    else if (mProtocolType == ProtocolType.DTC)
                    {
                        if (GetDTCValue() != null)
                        {
                            return GetDTCValue().Clone() as byte[];
                        }
                    }
                    else if (mProtocolType == ProtocolType.CUSTOM_AND_GESTURE)
                    {
                        if (GetGetsuteValue() != null)
                        {
                            return GetGetsuteValue().Clone() as byte[];
                        }
                    }
                    else if (mProtocolType == ProtocolType.READ_WRITE_MEMORY)
                    {
                        if (GetRWMemoryValue() != null)
                        {
                            return GetRWMemoryValue().Clone() as byte[];
                        }
                    }
                    else if (mProtocolType == ProtocolType.LOG)
                    {
                        if (GetLogValue() != null)
                        {
                            return GetLogValue().Clone() as byte[];
                        }
                    }
                    else if (mProtocolType == ProtocolType.COMMAND)
                    {
                        // The helper types keep their own reply buffers, which InitRawValue clears
                        // through their InitReadValue.
                        if(this.CommandProtocol.ReadValue!=null)
                        {
                            return this.CommandProtocol.ReadValue.Clone() as byte[];
                        }
                    }
                    else if (mProtocolType == ProtocolType.DATA_LINK_J1939)
                    {
                        if (this.DataLinkProtocol.ReadValue != null)
                        {
                            return this.DataLinkProtocol.ReadValue.Clone() as byte[];
                        }
                    }
                    else if (mProtocolType == ProtocolType.LORBEFEN_NOTIFICATION)
                    {
                        if(this.IcmNotificationProtocol.ReadValue!=null)
                        {
                            return this.IcmNotificationProtocol.ReadValue.Clone() as byte[];
                        }
                    }
                }
                try
                {
                    Thread.Sleep(1);
                }
                catch (Java.Lang.InterruptedException e)
                {
                    e.PrintStackTrace();
                }
            } while (Environment.TickCount - HexFormStartTime <= readTimeoutMillisec);
            return null;

        }
        #endregion

        #region Default Service
        /// <summary>
        /// Write datas to peripheral and receive datas from peripheral.<br />
        /// This is synchronized method.
        /// </summary>
        /// <param name="serviceUUID">service UUID</param>
        /// <param name="writeChUUID">write characteristic uuid string</param>
        /// <param name="notifyChUUID">notify characteristic uuid string</param>
        /// <param name="cmd">command</param>
        /// <returns>receive data length, and -1 : fail to send.</returns>
        protected int SendAndReadData(string serviceUUID, string writeChUUID, string notifyChUUID, byte[] cmd)
        {
            // The UUID strings are only checked for being empty. The service and characteristics
            // are not selected here, so writeCh must already be set.
            if (serviceUUID.Equals("") || writeChUUID.Equals("") || notifyChUUID.Equals("") || mBluetoothGatt == null || mBluetoothGattServices == null)
            {
                return -1;
            }
            // No InitRawValue runs here, so mReadRawValue may still hold an earlier notification,
            // and the byte check below decides whether it counts.
            writeCh.SetValue(cmd);
            mCurrentCmd = cmd;
            long InitStartTime = Environment.TickCount;
            bool isWritten = false;
            do
            {
                if (mBluetoothGatt.WriteCharacteristic(writeCh))
                {
                    isWritten = true;
                    break;
                }
                try
                {
                    Thread.Sleep(1);
                }
                catch (Java.Lang.InterruptedException e)
                {
                    e.PrintStackTrace();
                }
            } while (Environment.TickCount - InitStartTime <= writeTimeoutMillisec);
            if (!isWritten)
            {
                return -1;
            }
            recvLen = 0;
            InitStartTime = Environment.TickCount;
            do
            {
                lock (BLE_OP_LOCKER)
                {
                    if (mReadRawValue != null)
                    {
                        if (cmd != null)
                        {
                            if (mReadRawValue.Length > 3 && cmd.Length > 3)
                            {
                                // The response byte equals the request byte at index 2 plus 0x40.
                                // For example, request 0x22 expects 0x62.
                                if (mReadRawValue[2] == cmd[2] + 0x40)
                                {
                                    recvLen = mReadRawValue.Length;
                                    return recvLen;
                                }

                            }
                        }
                    }
                }
                try
                {
                    Thread.Sleep(1);
                }
                catch (Java.Lang.InterruptedException e)
                {
                    e.PrintStackTrace();
                }
            } while (Environment.TickCount - InitStartTime <= readTimeoutMillisec);
            try
            {
                Thread.Sleep(1);
            }
            catch (Java.Lang.InterruptedException e)
            {
                e.PrintStackTrace();
            }
            return recvLen;
        }
        #endregion Default Service
        #endregion Send And Receive Methods
        #region Private methods
        /// <summary>
        /// Runs on a Binder thread, not the UI thread. Everything happens under BLE_OP_LOCKER so
        /// the polling loops in SendAndReadData and ReadDataAwait never see a half-updated buffer.
        /// The command that was in flight is snapshotted first, so every branch can match this
        /// notification against the request that caused it.
        /// </summary>
        public override void OnCharacteristicChanged(BluetoothGatt gatt, BluetoothGattCharacteristic characteristic)
        {
            // The tick value is milliseconds since boot, so the formatted date shows elapsed time
            // from 1970 rather than wall-clock time.
            var ticks = SystemClock.ElapsedRealtime();
            Java.Util.Date date = new Java.Util.Date(ticks);
            Log.Debug(CLASS_NAME, "Notify Callback Time : " + dateFormat.Format(date) + " ,Timestamp:" + ticks);
            lock (BLE_OP_LOCKER)
            {
                byte[] readSaveCmd = null;
                if (mCurrentCmd != null)
                {
                    readSaveCmd = mCurrentCmd.Clone() as byte[];
                }
                // mReadRawValue is overwritten by every notification, whatever the characteristic.
                // The Default Service SendAndReadData overload polls this field.
                mReadRawValue = characteristic.GetValue().Clone() as byte[];
                #region Read All Characters
                // Dispatches on the characteristic UUID, and at most one branch runs. Unless a
                // branch returns early, the protocol helpers also see the notification at the end.
                if (characteristic.Uuid.Equals(IcmUuid.SETTING_RECV_UUID))
                {
                    mReadSettingRawValue = characteristic.GetValue().Clone() as byte[];
                    if (mReadSettingRawValue != null)
                    {
                        if (mReadSettingRawValue.Length >= 1)
                        {
                            // An empty reply leaves mSettingResult as it was.
                            mSettingResult = mReadSettingRawValue[0] == 0x01;
                        }
                        Log.Debug(CLASS_NAME, "SETTING RESULT : " + mSettingResult);
                    }
                }
                else if (characteristic.Uuid.Equals(IcmUuid.DM_ITEM_MULTIPLE_BLOCK_RECV))
                {
                    mReadLvIdRawValue = characteristic.GetValue().Clone() as byte[];
                    // Length 1 means the block-count reply. Longer payloads carry item-id data and
                    // go to the unpacker.
                    if (mReadLvIdRawValue.Length == 1)
                    {
                        mLvIdCount = mReadLvIdRawValue[0];
                    }
                    if (mReadLvIdRawValue != null)
                    {
                        if (mReadLvIdRawValue.Length > 1)
                        {
                            lvUnpacker?.Add(mReadLvIdRawValue);
                            Log.Debug(CLASS_NAME, "mReadLvIdRawValue = " + BitConverter.ToString(mReadLvIdRawValue));
                        }
                    }
                }

                else if (characteristic.Uuid.Equals(IcmUuid.DM_RECV_UUID))
                {
                    // A live-data notification that arrives with no command in flight is dropped
                    // before any buffer or stopwatch is touched.
                    if (readSaveCmd == null)
                    {
                        return;
                    }

                    // A two-byte 0xff 0xff command stops the receive-timeout stopwatch. Any other
                    // command restarts it, so DmMonitorFunction only fires after a gap in live
                    // data.
                    if (readSaveCmd != null && readSaveCmd.Length == 2 && readSaveCmd[0] == 0xff && readSaveCmd[1] == 0xff)
                    {
                        dmMonitorStopwatch.Stop();
                        Log.Debug(CLASS_NAME, "############ DmMonitorStopwatch Stop");
                    }
                    else
                    {
                        dmMonitorStopwatch.Restart();
                        Log.Debug(CLASS_NAME, "############ DmMonitorStopwatch Restart");
                    }
                    // Stored only for live data that comes while a command is in flight, and after
                    // the stopwatch has been updated.
                    mReadLvDataRawValue = characteristic.GetValue().Clone() as byte[];
                    if (mReadLvDataRawValue != null)
                    {
                        // Major versions 'C' and later are decoded with Unpack32, and earlier ones
                        // with Unpack. firmwareMajorVersion stays '0' until the firmware
                        // characteristic has been read, so until then the older Unpack path is
                        // used.
                        if (firmwareMajorVersion >= 'C')
                        {
                            lvUnpacker?.Unpack32(mReadLvDataRawValue);
                        }
                        else
                        {
                            lvUnpacker?.Unpack(mReadLvDataRawValue);
                        }
                        if (gatt != null)
                        {
                            // Used only to log the current profile state of the target.
                            var connectState = mBluetoothManager.GetConnectionState(mBluetoothDevice, ProfileType.Gatt);
                            string connectionStateStr = "";
                            switch (connectState)
                            {
                                case ProfileState.Connected: connectionStateStr = "ProfileState.Connected"; break;
                                case ProfileState.Connecting: connectionStateStr = "ProfileState.Connecting"; break;
                                case ProfileState.Disconnected: connectionStateStr = "ProfileState.Disconnected"; break;
                                case ProfileState.Disconnecting: connectionStateStr = "ProfileState.Disconnecting"; break;
                            };
                            Log.Debug(CLASS_NAME, "Gatt OnCharacteristicChanged State : " + connectionStateStr);
                        }
                        // lvUnpacker is dereferenced here without a null check, unlike the
                        // null-conditional calls just above.
                        string datas = lvUnpacker.ShowData();
                        if (GetLvDataAction != null)
                        {
                            // The handler gets a copy of the unpacker values, so it can keep them
                            // after later notifications change the originals.
                            GetLvDataAction(new ConcurrentDictionary<int, float>(lvUnpacker?.Values));
                        }
                        if (mReadLvDataRawValue != null)
                        {
                            Log.Debug(CLASS_NAME, "mReadLvDataRawValue = " + BitConverter.ToString(mReadLvDataRawValue));
                        }
                        Log.Debug(CLASS_NAME, "Output : " + datas);
                    }
                }
                else if (characteristic.Uuid.Equals(IcmUuid.CUSTOM_READ_UUID))
                {
                    mReadGestureValue = characteristic.GetValue().Clone() as byte[];
                    if (mReadGestureValue != null)
                    {
                        if (mReadGestureValue.Length == 1)
                        {
                            // A byte outside the known GesturePos values falls back to Init.
                            switch (mReadGestureValue[0])
                            {
                                case (int)CaldaRel.GesturePos.NONE: mGesturePos = CaldaRel.GesturePos.NONE; break;
                                case (int)CaldaRel.GesturePos.RIGHT: mGesturePos = CaldaRel.GesturePos.RIGHT; break;
                                case (int)CaldaRel.GesturePos.LEFT: mGesturePos = CaldaRel.GesturePos.LEFT; break;
                                default: mGesturePos = CaldaRel.GesturePos.NONE; break;
                            }
                            lvUnpacker?.GesturePosValue = mGesturePos;
                        }
                    }
                }
                else if (characteristic.Uuid.Equals(IcmUuid.INFO_RECV_UUID))
                {
                    // The info reply is logged as hex and as ASCII text, and shown in the bound
                    // text view.
                    mReadInfoValue = characteristic.GetValue().Clone() as byte[];

                    if (mReadInfoValue != null)
                    {
                        // ASCII decoding turns any byte above 0x7F into a question mark.
                        string hexStr = System.Text.Encoding.ASCII.GetString(mReadInfoValue);
                        Log.Debug(CLASS_NAME, "mReadInfoDataRawValue = " + BitConverter.ToString(mReadInfoValue));
                        Log.Debug(CLASS_NAME, "Output : " + hexStr);
                        if (mParent != null && tv != null)
                        {
                            mParent.RunOnUiThread(new Action(() =>
                            {
                                tv.Text = BitConverter.ToString(mReadInfoValue) + "\r\n" + hexStr;
                            }));
                        }

                    }
                }
                else if (characteristic.Uuid.Equals(IcmUuid.LOG_MULTIPLE_BLOCK_RECV_UUID))
                {
                    // The log buffer is stored before the command check, so ReadDataAwait sees it
                    // even when the rest of the branch is skipped. The RW and DTC branches below
                    // follow the same order.
                    mReadLogValue = characteristic.GetValue().Clone() as byte[];
                    if (readSaveCmd == null)
                    {
                        return;
                    }
                    if (mReadLogValue != null)
                    {
                        // This local recvLen hides the recvLen field, so the field is not changed
                        // by log traffic.
                        var recvLen = mReadLogValue.Length;
                        int orderBlock = 0;
                        // The requested block number is the sum of the two command bytes, not a
                        // 16-bit value. For example, command {0x01, 0x02} gives orderBlock 3.
                        if (readSaveCmd != null && readSaveCmd.Length == 2)
                        {
                            orderBlock = readSaveCmd[0] + readSaveCmd[1];
                        }
                        // A two-byte reply is the block-count header, and its total is also the
                        // sum of its two bytes. When block 0 or below was requested, it also
                        // starts a new transfer by clearing stored blocks.
                        if (recvLen == 2)
                        {
                            mLogBlocks = mReadLogValue[0] + mReadLogValue[1];
                            if (orderBlock <= 0)
                            {
                                storedLogValues.Clear();
                                isLogOperationOk = false;
                            }
                        }
                        else
                        {
                            storedLogValues.Add(mReadLogValue);
                            // The dongle numbers the blocks 1..mLogBlocks. For example, with 5
                            // blocks, requesting block 5 completes the log. The handler then receives
                            // the joined LogRawValues, and the block count is reset.
                            if (orderBlock >= mLogBlocks)
                            {
                                isLogOperationOk = true;
                                // Called directly, so a handler must be assigned before a log
                                // transfer starts. It receives the joined blocks as the total.
                                BLEGetLogRawValueAction(orderBlock, mLogBlocks, mReadLogValue, LogRawValues, isLogOperationOk);
                                // With mLogBlocks reset to 0, the call below reports 0 blocks for
                                // the final block. For example, with 5 blocks, the last block
                                // gives one call with (5, 5, total, true) and then one with (5, 0,
                                // null, true).
                                InitLogBlocksCount();
                            }
                        }
                        // The handler is also called for every notification, including the header
                        // and the final block, with null as the total.
                        BLEGetLogRawValueAction(orderBlock, mLogBlocks, mReadLogValue, null, isLogOperationOk);
                    }
                }
                else if (characteristic.Uuid.Equals(IcmUuid.RW_RECV_UUID))
                {
                    mReadRWMemoryValue = characteristic.GetValue().Clone() as byte[];
                    if (readSaveCmd == null)
                    {
                        return;
                    }
                    if (mReadRWMemoryValue != null)
                    {
                        if (mReadRWMemoryValue.Length == 1)
                        {
                            // A one-byte reply is a write acknowledgement. Only 0x7B counts as
                            // success.
                            if (mReadRWMemoryValue[0] == (byte)0x7B)
                            {
                                mRWMemoryIsOK = true;
                            }
                            else
                            {
                                mRWMemoryIsOK = false;
                            }
                            if (ipeReadWriteMemoryValue != null)
                            {
                                ipeReadWriteMemoryValue.IsReadWriteOK = mRWMemoryIsOK;
                            }
                        }
                        else
                        {
                            // Any reply longer than one byte is decoded according to the product
                            // type derived from the firmware string.
                            if (GetCurrentProductType(this.FirmwareRevisionStr) == ProjectType.IPE)
                            {
                                SetRWMemoryValue(ProjectType.IPE, readSaveCmd);
                            }
                            else
                            {
                                SetRWMemoryValue(ProjectType.MelsaZo, readSaveCmd);
                            }
                        }

                    }
                }
                else if (characteristic.Uuid.Equals(IcmUuid.DTC_MULTIPLE_BLOCK_RECV_UUID))
                {
                    mReadDTCValue = characteristic.GetValue().Clone() as byte[];
                    if (readSaveCmd == null)
                    {
                        return;
                    }
                    if (mReadDTCValue != null)
                    {
                        if (mReadDTCValue.Length == 1)
                        {
                            // A one-byte reply carries the block count. A count request (command
                            // {0x00}) clears earlier DTC blocks, except when the count is 0xff.
                            mDTCBlocks = mReadDTCValue[0];
                            if (readSaveCmd != null && readSaveCmd.Length == 1 && readSaveCmd[0] == 0x00 && mDTCBlocks != 0xff)
                            {
                                dtcs.Clear();
                                isDtcOperationOk = false;
                            }
                        }
                        else
                        {
                            if (dtcUnpakcer != null)
                            {
                                dtcs.Add(mReadDTCValue);
                                // Unpacking happens only when the command in flight asks for block
                                // number mDTCBlocks, which is the last one. Blocks are only
                                // collected while a DTC unpacker is bound.
                                if (mCurrentCmd != null && mCurrentCmd.Length == 1 && mCurrentCmd[0] == mDTCBlocks)
                                {
                                    InitDTCBlocksCount();
                                    // The DTC unpacker receives all stored blocks together with
                                    // firmwareRevisionNum.
                                    dtcUnpakcer.Unpack(dtcs, firmwareRevisionNum, "");
                                    isDtcOperationOk = true;
                                }
                            }

                        }
                        Log.Debug(CLASS_NAME, "mReadDTCValue = " + BitConverter.ToString(mReadDTCValue));
                    }
                }
                else if (characteristic.Uuid.Equals(IcmUuid.ECU_EXIST_CHECK_READ_UUID))
                {
                    // The ECU check shares the gesture buffer, so GetGetsuteValue returns
                    // whichever of the two arrived last.
                    mReadGestureValue = characteristic.GetValue().Clone() as byte[];
                    if (mReadGestureValue != null)
                    {
                        // The low nibble holds the gesture position, and any non-zero high nibble
                        // means the unit is present. For example, 0x21 gives gesture 1 and present
                        // = true.
                        mGesturePos = (CaldaRel.GesturePos)(mReadGestureValue[0] & 0x0f);
                        mReadHardWareValue = (mReadGestureValue[0] >> 4) > 0;
                        if (BLECheckEcuExistStatus != null)
                        {
                            BLECheckEcuExistStatus(mReadHardWareValue);
                        }
                        // lvUnpacker is null until live data is first set up.
                        lvUnpacker?.HardwareStatus = mReadHardWareValue;
                        lvUnpacker?.GesturePosValue = mGesturePos;
                        Log.Debug(CLASS_NAME, "mReadGestureValue : " + BitConverter.ToString(mReadGestureValue));
                        Log.Debug(CLASS_NAME, "mGesturePos : " + mGesturePos.ToString());
                    }
                }
                // Every notification is also offered to all three protocol objects, which filter
                // by their own characteristic. InitProtocol must have run, which the constructors
                // ensure.
                this.CommandProtocol.ReadValueProcess(characteristic);
                // The data-link and notification helpers also receive the command snapshot; the
                // command helper gets only the characteristic.
                this.DataLinkProtocol.ReadValueProcess(readSaveCmd, characteristic);
                this.IcmNotificationProtocol.ReadValueProcess(readSaveCmd, characteristic);
                #endregion Read All Characters
            }

        }

        /// <summary>
        /// Expects a three-character firmware string, a letter followed by two digits. Numbers
        /// below 20 select MelsaZo, and anything else, including an unparseable string, selects
        /// IPE. For example, "B15" gives MelsaZo and "C21" gives IPE.
        /// </summary>
        protected ProjectType GetCurrentProductType(string firmwareStr)
        {
            var defaultProjectType = ProjectType.IPE;
            if (firmwareStr == null || firmwareStr.Length != 3)
            {
                return defaultProjectType;
            }
            // Drops the leading letter and parses the remaining two characters.
            string actualFirmware = firmwareStr.Substring(1);
            int firmwareNumber = -1;
            // int.TryParse sets firmwareNumber to 0 when parsing fails, which is below 20. A
            // three-character string without digits after the letter therefore selects MelsaZo;
            // only null or a length other than three gives IPE.
            int.TryParse(actualFirmware, out firmwareNumber);
            if (firmwareNumber < 20)
            {
                defaultProjectType = ProjectType.MelsaZo;
            }
            return defaultProjectType;
        }

        protected void SetRWMemoryValue(ProjectType protocolType, byte[] currentCmd)
        {
            // Any other enum value leaves the reply unapplied.
            switch (protocolType)
            {
                case ProjectType.IPE:
                    SetRWMemoryValueForIPE(currentCmd);
                    break;
                case ProjectType.MelsaZo:
                    SetRWMemoryValueForMelsazo(currentCmd);
                    break;
            }
        }

        protected void SetRWMemoryValueForIPE(byte[] currentCmd)
        {
            // 0x62 marks a value reply: one marker byte followed by a big-endian float.
            if (mReadRWMemoryValue[0] == 0x62)
            {
                MemoryStream memoryStream = new MemoryStream(mReadRWMemoryValue);
                ByteBufferReader binaryReader = new ByteBufferReader(memoryStream, ByteOrder.BIG_ENDIAN);
                binaryReader.ReadByte();
                mRWMemoryResultValue = binaryReader.ReadSingle();
                float ret = mRWMemoryResultValue;
                if (ipeReadWriteMemoryValue != null)
                {
                    // The second command byte identifies which setting was read. It selects the
                    // field that receives the value, with integer fields truncated.
                    switch (currentCmd[1])
                    {
                        case 200:
                            ipeReadWriteMemoryValue.SunModeBrightnessValue = (int)ret;
                            break;
                        case 201:
                            ipeReadWriteMemoryValue.NightModeBrightnessValue = (int)ret;
                            break;
                        case 202:
                            ipeReadWriteMemoryValue.ValveNormalOpenCloseMode = (int)ret;
                            break;
                        case 1:
                            ipeReadWriteMemoryValue.AutoMode1RPM = (int)ret;
                            break;
                        case 2:
                            ipeReadWriteMemoryValue.AutoMode1TPS = ret;
                            break;
                        case 3:
                            ipeReadWriteMemoryValue.AutoMode1DelayTime = (int)ret;
                            break;
                        case 4:
                            ipeReadWriteMemoryValue.AutoMode2RPM = (int)ret;
                            break;
                        case 5:
                            ipeReadWriteMemoryValue.AutoMode2TPS = ret;
                            break;
                        case 6:
                            ipeReadWriteMemoryValue.AutoMode2DelayTime = (int)ret;
                            break;
                        case 7:
                            ipeReadWriteMemoryValue.AutoMode3RPM = (int)ret;
                            break;
                        case 8:
                            ipeReadWriteMemoryValue.AutoMode3TPS = ret;
                            break;
                        case 9:
                            ipeReadWriteMemoryValue.AutoMode3DelayTime = (int)ret;
                            break;
                    }
                }
                memoryStream.Close();
            }
        }

        protected void SetRWMemoryValueForMelsazo(byte[] currentCmd)
        {
            // Every absorber setting must be bound through BindAbsorberSettings, otherwise the
            // reply is ignored.
            if (mFrontAbsorberComfortableSetting == null ||
                mFrontAbsorberNormalSetting == null ||
                mFrontAbsorberSportSetting == null ||
                mRearAbsorberComfortableSetting == null ||
                mRearAbsorberNormalSetting == null ||
                mRearAbsorberSportSetting == null)
            {
                return;
            }
            // Same reply layout as the IPE path: a marker byte, then a big-endian float.
            if (mReadRWMemoryValue[0] == 0x62)
            {
                MemoryStream memoryStream = new MemoryStream(mReadRWMemoryValue);
                ByteBufferReader binaryReader = new ByteBufferReader(memoryStream, ByteOrder.BIG_ENDIAN);
                binaryReader.ReadByte();
                mRWMemoryResultValue = binaryReader.ReadSingle();
                float ret = mRWMemoryResultValue;
                // Each front or rear, comfort/normal/sport, compress or extend pair maps to one
                // setting id taken from command byte 1.
                switch (currentCmd[1])
                {
                    case 0x65:
                        mFrontAbsorberComfortableSetting.CompressValue = (int)ret;
                        break;
                    case 0x64:
                        mFrontAbsorberComfortableSetting.ExtendValue = (int)ret;
                        break;
                    case 0x69:
                        mFrontAbsorberNormalSetting.CompressValue = (int)ret;
                        break;
                    case 0x68:
                        mFrontAbsorberNormalSetting.ExtendValue = (int)ret;
                        break;
                    case 0x6D:
                        mFrontAbsorberSportSetting.CompressValue = (int)ret;
                        break;
                    case 0x6C:
                        mFrontAbsorberSportSetting.ExtendValue = (int)ret;
                        break;
                    case 0x67:
                        mRearAbsorberComfortableSetting.CompressValue = (int)ret;
                        break;
                    case 0x66:
                        mRearAbsorberComfortableSetting.ExtendValue = (int)ret;
                        break;
                    case 0x6B:
                        mRearAbsorberNormalSetting.CompressValue = (int)ret;
                        break;
                    case 0x6A:
                        mRearAbsorberNormalSetting.ExtendValue = (int)ret;
                        break;
                    case 0x6F:
                        mRearAbsorberSportSetting.CompressValue = (int)ret;
                        break;
                    case 0x6E:
                        mRearAbsorberSportSetting.ExtendValue = (int)ret;
                        break;
                }
                memoryStream.Close();
            }
        }

        /// <summary>
        /// Decodes a multi-value reply, pairing each 16-bit key from the sent command with one
        /// float from the reply. For example, a 9-byte reply holds (9-1)/4 = 2 values. TryAdd keeps
        /// the first value seen for a key until InitRWMemoryValue clears the dictionary.
        /// </summary>
        protected void SetRWMemoryValues()
        {
            if (mReadRWMemoryValue[0] == 0x62)
            {

                MemoryStream writeMemoryStream = new MemoryStream(mCurrentCmd);
                MemoryStream memoryStream = new MemoryStream(mReadRWMemoryValue);
                ByteBufferReader writeBinaryReader = new ByteBufferReader(writeMemoryStream, ByteOrder.BIG_ENDIAN);
                ByteBufferReader binaryReader = new ByteBufferReader(memoryStream, ByteOrder.BIG_ENDIAN);
                // Integer division drops any trailing bytes short of a full float.
                var singleValueRecv = (mReadRWMemoryValue.Length - 1) / 4;
                writeBinaryReader.ReadByte();
                binaryReader.ReadByte();
                for (int i = 0; i < singleValueRecv; i++)
                {
                    var key = (int)writeBinaryReader.ReadInt16();
                    var ret = binaryReader.ReadSingle();
                    mRWMemoryResultValues.TryAdd(key, ret);
                }
                writeMemoryStream.Close();
                memoryStream.Close();
            }
        }
        public override void OnCharacteristicRead(BluetoothGatt gatt, BluetoothGattCharacteristic characteristic, GattStatus status)
        {
            // Only successful reads are handled. For other statuses the value is dropped, and only
            // read-not-permitted and failure are logged.
            if (status == GattStatus.Success)
            {
                isReadOk = true;
                timestampRecord.PrintDebugWithTimestamp("***** OnCharacteristicRead *****");
                lock (BLE_READ_CH_LOCKER)
                {
                    if (readGestureCh != null)
                    {
                        // Characteristic objects are matched by comparing their string forms.
                        if ((characteristic).ToString().Equals((readGestureCh).ToString()))
                        {
                            mReadGestureValue = characteristic.GetValue().Clone() as byte[];
                            if (mReadGestureValue != null)
                            {
                                // Same encoding as the presence notification: low nibble is the
                                // gesture, high nibble is the presence flag.
                                mGesturePos = (CaldaRel.GesturePos)(mReadGestureValue[0] & 0x0f);
                                mReadHardWareValue = (mReadGestureValue[0] >> 4) > 0;
                                lvUnpacker?.HardwareStatus = mReadHardWareValue;
                                lvUnpacker?.GesturePosValue = mGesturePos;

                                Log.Debug(CLASS_NAME, "mReadGestureValue : " + BitConverter.ToString(mReadGestureValue));
                                Log.Debug(CLASS_NAME, "mGesturePos : " + mGesturePos.ToString());
                            }
                        }
                    }
                    // The device-information checks do not exclude the gesture check above, so
                    // every read passes through all the tests below.
                    if (GetBleUuidAssignNumber(characteristic.Uuid) == 0x2A25)
                    {
                        byte[] readValue = characteristic.GetValue().Clone() as byte[];
                        // Decoded as UTF-8 text.
                        SerialNumberStr = System.Text.Encoding.UTF8.GetString(readValue);
                        if (bleDeviceInfo != null)
                        {
                            bleDeviceInfo.SerialNumber = SerialNumberStr;
                        }
                    }
                    if (GetBleUuidAssignNumber(characteristic.Uuid) == 0x2A26)
                    {
                        byte[] readValue = characteristic.GetValue().Clone() as byte[];
                        FirmwareRevisionStr = System.Text.Encoding.UTF8.GetString(readValue);
                        // The numeric revision is parsed only once per connection.
                        // InitGattDeviceInfoServiceCharacteristics resets it to -1 on disconnect.
                        if (firmwareRevisionNum <= 0)
                        {
                            firmwareRevisionNum = ConvertFirmwareStrToNumber(FirmwareRevisionStr);
                        }
                        if (bleDeviceInfo != null)
                        {
                            bleDeviceInfo.FirmwareRevision = FirmwareRevisionStr;
                        }
                    }
                    if (GetBleUuidAssignNumber(characteristic.Uuid) == 0x2A28)
                    {
                        byte[] readValue = characteristic.GetValue().Clone() as byte[];
                        SoftwareRevisionStr = System.Text.Encoding.UTF8.GetString(readValue);
                        if (bleDeviceInfo != null)
                        {
                            // The software revision may come as "software,database". Only exactly
                            // two parts fill both fields, otherwise the first part is taken as the
                            // software revision.
                            var splitSoftwareRevisionStr = SoftwareRevisionStr.Split(',');
                            if (splitSoftwareRevisionStr.Count() == 2)
                            {
                                bleDeviceInfo.SoftwareRevision = splitSoftwareRevisionStr[0];
                                bleDeviceInfo.DatabaseRevision = splitSoftwareRevisionStr[1];
                            }
                            else
                            {
                                bleDeviceInfo.SoftwareRevision = splitSoftwareRevisionStr[0];
                            }
                        }
                    }
                    if (GetBleUuidAssignNumber(characteristic.Uuid) == 0x2A27)
                    {
                        byte[] readValue = characteristic.GetValue().Clone() as byte[];
                        HardwareRevisionStr = System.Text.Encoding.UTF8.GetString(readValue);
                        if (bleDeviceInfo != null)
                        {
                            bleDeviceInfo.HardwareRevision = HardwareRevisionStr;
                        }
                    }
                    if (GetBleUuidAssignNumber(characteristic.Uuid) == 0x2A29)
                    {
                        byte[] readValue = characteristic.GetValue().Clone() as byte[];
                        ManufacturerStr = System.Text.Encoding.UTF8.GetString(readValue);
                        if (bleDeviceInfo != null)
                        {
                            bleDeviceInfo.Manufacturer = ManufacturerStr;
                        }
                    }
                }
            }
            else if (status == GattStatus.ReadNotPermitted)
            {
                Log.Debug(CLASS_NAME, "READ NOT PERMITTED");
            }
            else if (status == GattStatus.Failure)
            {
                Log.Debug(CLASS_NAME, characteristic.Uuid.ToString() + " , Read failed.");
            }
        }

        /// <summary>
        /// Returns 0 for a null or invalid string and -1 when parsing throws. On success it also
        /// stores the leading character as the major version. For example, "C21" gives 'C' and 21.
        /// </summary>
        private int ConvertFirmwareStrToNumber(string firmwareStr)
        {
            int firmwareNum = -1;
            if (firmwareStr == null)
            {
                return 0;
            }
            try
            {
                // CheckTools decides the accepted format. Only strings it accepts change
                // firmwareMajorVersion.
                if (!CommonLib.CaldaRel.Utilities.CheckTools.ValidateVdiFirmwareStr(firmwareStr))
                {
                    return 0;
                }
                // For example, "B15" stores 'B', which is below 'C', so live data is decoded with
                // Unpack.
                firmwareMajorVersion = firmwareStr.Substring(0, 1).ToCharArray()[0];
                // If TryParse fails, firmwareNum ends up as 0, not -1.
                int.TryParse(firmwareStr.Substring(1), out firmwareNum);
            }
            catch (Exception)
            {
                firmwareNum = -1;
            }
            return firmwareNum;
        }

        public override void OnCharacteristicWrite(BluetoothGatt gatt, BluetoothGattCharacteristic characteristic, GattStatus status)
        {
            if (status == GattStatus.Success)
            {
                // Only success sets the flag. WriteDataAwait polls it, and on failure it times
                // out.
                isWriteOk = true;
            }
        }

        public override void OnReadRemoteRssi(BluetoothGatt gatt, int rssi, GattStatus status)
        {
            base.OnReadRemoteRssi(gatt, rssi, status);
            // Stored whatever the status.
            _Rssi = rssi;
        }

        /// <summary>
        /// Call to initiate reading in the background thread.
        /// </summary>
        public void ReadRssiValue()
        {
            // The value arrives asynchronously. RSSI changes only after OnReadRemoteRssi has run.
            if (mBluetoothGatt != null)
            {
                mBluetoothGatt.ReadRemoteRssi();
            }
        }

        public override void OnServicesDiscovered(BluetoothGatt gatt, GattStatus status)
        {
            // Only a successful discovery marks the link as connected and fires
            // BLEConnectedAction. Other statuses are ignored.
            if (status == GattStatus.Success)
            {
                // The service list and device-information characteristics are captured before the
                // connected handler runs, so the handler can already use Setting and the Read*
                // methods.
                GetSupportedServices();
                if (bleDeviceInfo != null && mBluetoothDevice != null)
                {
                    bleDeviceInfo.DeviceName = mBluetoothDevice.Name;
                }
                // connectTimer is static and null once it has elapsed, or when no Connect call
                // created it.
                connectTimer?.Stop();
                if (BLEConnectedAction != null)
                {
                    // Called before mConnected is set, so IsConnected still reads false inside
                    // this handler.
                    BLEConnectedAction();
                }
                // Clearing the flag lets a later connection start discovery again.
                IsDiscoverService = false;
                mConnected = true;
                mParent.RunOnUiThread(new Action(() =>
                {
                    if (tv != null)
                    {
                        tv.Text = "連線成功，探索完畢. \r\n";
                    }
                }));
                // The read/write timeout is raised to twice the time service discovery took, and
                // it is never lowered. For example, a 400 ms discovery gives 800 ms. Note that
                // readTimeoutMillisec is not changed here.
                var modifyNotifyTimeoutMillisec = ((timestampRecord.StopDiscoverServiceTicks - timestampRecord.StartDiscoverServiceTicks) / TimeSpan.TicksPerMillisecond) * 2;
                if (writeTimeoutMillisec < modifyNotifyTimeoutMillisec)
                {
                    writeTimeoutMillisec = modifyNotifyTimeoutMillisec;
                }
                // Only logs the change. The comparison is with the default, not with the current
                // writeTimeoutMillisec.
                if (defaultTimeoutMillisec < modifyNotifyTimeoutMillisec)
                {
                    timestampRecord.PrintDebugWithTimestamp(string.Format("***** {0} : {1} ms -> {2} ms *****", "Read/Write Timeout Change", defaultTimeoutMillisec, modifyNotifyTimeoutMillisec));
                }
            }
        }
        protected void ShowConnectionStateToast(GattStatus status, ProfileState newState)
        {
            if (mContext == null)
            {
                return;
            }
            mParent.RunOnUiThread(new Action(() =>
            {
                var message = string.Format("State : {0}, ErrorCode : {1}, Status : {2}", newState.ToString(), (int)status, status.ToString());
                if (ConnectionStateToast == null)
                {
                    ConnectionStateToast = Toast.MakeText(mContext, message, ToastLength.Short);
                }
                ConnectionStateToast.SetText(message);
                ConnectionStateToast.Show();
            }));
        }

        public override void OnConnectionStateChange(BluetoothGatt gatt, GattStatus status, ProfileState newState)
        {
            // The external handler sees every state change first, including those that the error
            // handling below returns early on.
            if (BLEConnectionStateChangeAction != null)
            {
                BLEConnectionStateChangeAction(gatt, status, newState);
            }
            string log = string.Format("***** OnConnectionStateChange : {0} - {1} *****", newState, status);
            timestampRecord.PrintDebugWithTimestamp(log);
            // A non-success status other than 8, or a clean disconnect, counts as an error and
            // triggers a reconnect on the existing gatt. The error is only handled further, and
            // the counter reset, on every third consecutive occurrence; before that the method
            // returns early.
            if (status != GattStatus.Success && status != (GattStatus)8 || status == GattStatus.Success && newState == ProfileState.Disconnected)
            {
                // For example, with three bad callbacks in a row, the first two return after the
                // reconnect attempt, and the third resets the counter and goes on to the state
                // handling below.
                mConnectionErrorCounter++;
                if (mBluetoothGatt != null)
                {
                    // The reconnect reuses the existing gatt object. Its outcome arrives as
                    // another callback.
                    var result = mBluetoothGatt.Connect();
                    System.Console.WriteLine("ReConnectResult : {0}", result);
                }
                if (mConnectionErrorCounter >= ErrorConnectionMaxTimes)
                {
                    mConnectionErrorCounter = 0;
                }
                else
                {
                    return;
                }
            }
            else
            {
                mConnectionErrorCounter = 0;
            }
            if (newState == ProfileState.Connected)
            {
                timestampRecord.PrintDebugWithTimestamp(BleTimestampLogRecord.BleProcessLogStates.CONNECT_SUCCESS);
                timestampRecord.PrintDebugWithTimestamp(BleTimestampLogRecord.BleProcessLogStates.START_DISCOVER_SERVICE);
                // Blocks the callback thread for 2 s before reading RSSI and starting discovery.
                Thread.Sleep(2000);
                if (mBluetoothGatt != null)
                {
                    mBluetoothGatt.ReadRemoteRssi();
                }
                // Discovery requested here completes in OnServicesDiscovered, which sets
                // mConnected.
                StartServicesDiscovery();
            }
            else if (newState == ProfileState.Disconnected)
            {
                timestampRecord.PrintDebugWithTimestamp(BleTimestampLogRecord.BleProcessLogStates.DISCONNECT_GATT_1);
                // Also clears initCommunicationOk, so the API methods need InitCommunication again
                // after a reconnect.
                mConnected = false;
                initCommunicationOk = false;
                // On disconnect, the callback's gatt is closed and the cached device-info
                // characteristics and notification flags are cleared, so the next connection finds
                // them again. mBluetoothGatt is dropped when it is the gatt closed here, so the next
                // Connect opens a new one.
                if (gatt != null) { gatt.Close(); }
                if (mBluetoothGatt == gatt) { mBluetoothGatt = null; }
                gatt = null;
                InitGattDeviceInfoServiceCharacteristics();
                ResetNotificationEnabledList();
                if (BLEDisconnectedAction != null)
                {
                    // Disconnect handlers run after the cleanup, when IsConnected already reads
                    // false.
                    BLEDisconnectedAction();
                }
                timestampRecord.PrintDebugWithTimestamp(BleTimestampLogRecord.BleProcessLogStates.DISCONNECT_GATT_4);
                timestampRecord.PrintDebugWithTimestamp(BleTimestampLogRecord.BleProcessLogStates.DISCONNECT_GARBAGE_COLLECTION);
            }
        }

        public void OnLeScan(BluetoothDevice device, int rssi, byte[] scanRecord)
        {
            // Runs on the scan callback thread. LOCKER serialises it with other OnLeScan calls and
            // with SaveLog.
            lock (LOCKER)
            {
                if (!mBluetoothDevices.ContainsKey(device.Address))
                {
                    mBluetoothDevices.Add(device.Address, device);
                }
                else
                {
                    mBluetoothDevices[device.Address] = device;
                }

                // The device name is matched by substring. Every advertised device is still stored
                // by address, and the newest entry replaces any older one.
                if (device.Name != null && device.Name.Contains(mDeviceName))
                {
                    // Each matching advertisement overwrites the target, so with two matching
                    // devices the last one heard wins. BLEDiscoveredDeviceAction fires for every
                    // matching advertisement that is reported.
                    mBluetoothDevice = device;
                    mDeviceAddress = device.Address;
                    if (BLEDiscoveredDeviceAction != null)
                    {
                        BLEDiscoveredDeviceAction(device.Name, device.Address, rssi);
                    }
                }
            }
            // The scan timer restarts on each advertisement, so it measures the time since the
            // last one.
            scanTimer.Reset();
            scanTimer.Start();
        }

        public string DeviceName
        {
            get
            {
                // Empty when no target device is selected, otherwise the name the system reports,
                // which can be null.
                if (mBluetoothDevice == null)
                {
                    return "";
                }
                else
                {
                    return mBluetoothDevice.Name;
                }
            }
        }
        #endregion

        #region Log
        public byte[] LogRawValues
        {
            get
            {
                // Builds a new joined array on each access. For example, blocks of 20, 20 and 7
                // bytes give 47 bytes.
                if (storedLogValues.Count > 0)
                {
                    return storedLogValues.SelectMany(a => a).ToArray();
                }
                return null;
            }
        }
        #endregion Log

        #region DTC
        public byte[] DtcRawValues
        {
            get
            {
                // Same joining rule as LogRawValues, in DTC arrival order.
                if (dtcs.Count > 0)
                {
                    return dtcs.SelectMany(a => a).ToArray();
                }
                return null;
            }
        }
        #endregion DTC

        #region Log Operation Ok
        /// <summary>
        /// Becomes true when the final log block arrives, and false when a new transfer's header
        /// clears the store.
        /// </summary>
        public bool IsLogOperationOk
        {
            get
            {
                return isLogOperationOk;
            }
        }
        #endregion Log Operation Ok

        #region DTC Operation Ok
        /// <summary>
        /// Becomes true once the last DTC block is unpacked, and false when a count request starts
        /// a new set.
        /// </summary>
        public bool IsDtcOperationOk
        {
            get
            {
                return isDtcOperationOk;
            }
        }
        #endregion DTC Operation Ok

        #region Refresh Device Cache Related
        /// <summary>
        /// Uses reflection to call the hidden "refresh" method on BluetoothGatt. Any exception is
        /// logged and the method returns false. The 300 ms sleeps surround the call.
        /// </summary>
        protected bool refreshDeviceCache(BluetoothGatt gatt)
        {
            try
            {
                Thread.Sleep(300);
                var localBluetoothGatt = gatt;
                // Reflection looks the hidden method up by name on the runtime class. A null gatt
                // or a missing method throws, and the catch below handles it.
                Java.Lang.Reflect.Method localMethod = localBluetoothGatt.Class.GetMethod("refresh");
                if (localMethod != null)
                {
                    // The boxed Java boolean is unwrapped to give the refresh result.
                    var result = ((Java.Lang.Boolean)localMethod.Invoke(localBluetoothGatt)).BooleanValue();
                    Thread.Sleep(300);
                    return result;
                }
            }
            catch (Exception)
            {
                Android.Util.Log.Error(CLASS_NAME, "An exception occured while refreshing device");
            }
            return false;
        }

        protected void PrintDebugWithTimestamp(string ret)
        {
            DateTime ti = System.DateTime.Now;
            ret += string.Format(" - {0} - {1}", ti.Ticks,
                 ti.ToString("yyyy-MM-dd HH:mm:ss.ffffff",
                               System.Globalization.CultureInfo.InvariantCulture));
        }
        #endregion
        #region API
        /// <summary>
        /// Synchronized on this instance, like the other API methods, so only one request/response
        /// exchange runs at a time.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        protected virtual byte[] CommunicationSettingService(byte[] cmd)
        {
            // Returns null when not connected or when no setting reply arrives in time.
            byte[] rawValue = null;
            if (IsConnected)
            {
                Setting(ProtocolType.SETTING);
                // Blocks the calling thread until the asynchronous write and read finish.
                rawValue = SendAndReadDataAsync(cmd).Result;
            }
            return rawValue;
        }
        [MethodImpl(MethodImplOptions.Synchronized)]
        public virtual bool InitCommunication()
        {
            bool result = false;
            if (IsConnected)
            {
                // The firmware read is only queued. Its reply arrives later in
                // OnCharacteristicRead and sets FirmwareRevisionStr and the major version.
                ReadFirmwareRevision();
                // Block counters live in shared static command arrays, so initialization rewinds
                // them to 0.
                VdiCommand.GetDMItemMultiBlockIdCmd[0] = 0;
                VdiCommand.GetDtcItemMultiBlockIdCmd[0] = 0;
                // Setting is selected here and again inside CommunicationSettingService. After the
                // first call on a connection, the enabled flag makes the second selection skip the
                // descriptor write.
                Setting(ProtocolType.SETTING);
                var rawValue = CommunicationSettingService(VdiCommand.InitCmd);
                // recvLen is -1 for no reply, so only a non-empty reply marks communication as
                // initialised.
                recvLen = rawValue == null ? -1 : rawValue.Length;
                if (recvLen > 0)
                {
                    initCommunicationOk = true;
                    result = true;
                }
            }
            return result;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public virtual bool EraseMemory()
        {
            // Requires a successful InitCommunication on this connection. Any reply counts as
            // success.
            if (!initCommunicationOk)
            {
                return false;
            }
            bool result = false;
            var rawValue = CommunicationSettingService(VdiCommand.eraseMemoryCmd);
            recvLen = rawValue == null ? -1 : rawValue.Length;
            if (recvLen > 0)
            {
                result = true;
            }
            return result;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public virtual float? ReadSettingValueFromMemory(uint settingId)
        {
            // The id is written big-endian into bytes 1–4 of the shared read command. The command
            // is restored to {.., 0x30, 0, 0, 0} afterwards.
            Array.Copy(CaldaRel.Utilities.BytesTools.ConvertNumberToBytes(settingId, true), 0, VdiCommand.JalvotecTruckReadMemoryCmd, 1, 4);
            // When communication is initialised, the byte-array overload sends the shared command
            // and then restores its id bytes.
            var rawValue = ReadSettingValueFromMemory(VdiCommand.JalvotecTruckReadMemoryCmd);
            if (rawValue == null)
            {
                return null;
            }
            return CaldaRel.Utilities.BytesTools.ConvertBytesToNumber<float>(rawValue, true);
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        protected virtual byte[] ReadSettingValueFromMemory(byte[] cmd)
        {
            if (!initCommunicationOk)
            {
                return null;
            }
            var rawValue = CommunicationSettingService(cmd);
            Array.Clear(VdiCommand.JalvotecTruckReadMemoryCmd, 1, 4);
            VdiCommand.JalvotecTruckReadMemoryCmd[1] = 0x30;
            return rawValue;
        }

        protected Dictionary<uint, byte[]> settingValuesReadCmdDict = new Dictionary<uint, byte[]>();
        [MethodImpl(MethodImplOptions.Synchronized)]
        protected Dictionary<uint, byte[]> MakeSettingValuesReadCmd(List<uint> settingIdList)
        {
            // One dictionary field is reused, so a second call changes the dictionary returned by
            // the first.
            settingValuesReadCmdDict.Clear();
            if (settingIdList == null)
            {
                return settingValuesReadCmdDict;
            }

            foreach (var item in settingIdList)
            {
                // On a little-endian platform BitConverter gives the low byte first; reversing
                // makes the id big-endian, so 0x30000004 becomes 30 00 00 04.
                byte[] ret = BitConverter.GetBytes(item);
                Array.Reverse(ret);
                Array.Copy(ret, 0, VdiCommand.JalvotecTruckReadMemoryCmd, 1, ret.Length);
                // Each command is cloned, so the entries do not share the static array.
                var readCmd = VdiCommand.JalvotecTruckReadMemoryCmd.Clone() as byte[];
                if (!settingValuesReadCmdDict.ContainsKey(item))
                {
                    settingValuesReadCmdDict.Add(item, readCmd);
                }
                else
                {
                    settingValuesReadCmdDict[item] = readCmd;
                }
            }
            Array.Clear(VdiCommand.JalvotecTruckReadMemoryCmd, 1, 4);
            VdiCommand.JalvotecTruckReadMemoryCmd[1] = 0x30;
            return settingValuesReadCmdDict;
        }

        /// <summary>
        /// Fourteen ids spaced 4 apart, starting at 805306368 (0x30000000).
        /// </summary>
        protected readonly List<uint> defaultSettingValueReadCmdList = new List<uint>()
        {
            805306368,
            805306372,
            805306376,
            805306380,
            805306384,
            805306388,
            805306392,
            805306396,
            805306400,
            805306404,
            805306408,
            805306412,
            805306416,
            805306420,
        };
        /// <summary>
        /// Result dictionary reused and cleared by each list read. ReadMemorySettingValue exposes
        /// the same object.
        /// </summary>
        public Dictionary<uint, float> mReadMemorySettingValue = new Dictionary<uint, float>();
        [MethodImpl(MethodImplOptions.Synchronized)]
        public virtual Dictionary<uint, float> ReadSettingValueFromMemory(List<uint> settingIdList)
        {
            // A null or empty list gives null rather than an empty dictionary.
            if (settingIdList == null || settingIdList.Count == 0)
            {
                return null;
            }
            mReadMemorySettingValue.Clear();
            // Ids are read one at a time in list order, and a duplicate id overwrites its earlier
            // value. When a read fails, values read so far stay in ReadMemorySettingValue even
            // though null is returned.
            for (int i = 0; i < settingIdList.Count; i++)
            {
                var item = settingIdList[i];
                var readValue = ReadSettingValueFromMemory(item);
                if (readValue != null)
                {
                    if (!mReadMemorySettingValue.ContainsKey(item))
                    {
                        mReadMemorySettingValue.Add(item, readValue.Value);
                    }
                    else
                    {
                        mReadMemorySettingValue[item] = readValue.Value;
                    }
                }
                // A failed read (a lost link or a timed-out reply) ends the read with null.
                if (readValue == null)
                {
                    return null;
                }
            }
            return mReadMemorySettingValue;
        }

        public Dictionary<uint, float> ReadMemorySettingValue
        {
            get
            {
                return mReadMemorySettingValue;
            }
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public virtual Dictionary<uint, float> ReadAllSettingValuesFromMemory()
        {
            // Reads the fourteen default ids with the same all-or-null rule.
            return ReadSettingValueFromMemory(defaultSettingValueReadCmdList);
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public virtual bool WriteSettingValueFromMemory(uint settingId, float settingValue)
        {
            // Id and float are both sent big-endian: id in bytes 1–4, value in bytes 5–8 of the
            // shared write command.
            byte[] retSettingId = BitConverter.GetBytes(settingId);
            Array.Reverse(retSettingId);
            byte[] retSettingValue = BitConverter.GetBytes(settingValue);
            Array.Reverse(retSettingValue);
            Array.Copy(retSettingId, 0, VdiCommand.JalvotecTruckWriteMemoryCmd, 1, retSettingId.Length);
            Array.Copy(retSettingValue, 0, VdiCommand.JalvotecTruckWriteMemoryCmd, 5, retSettingValue.Length);
            // Passes the shared static array itself, not a copy.
            var rawValue = VdiCommand.JalvotecTruckWriteMemoryCmd;
            return WriteSettingValueFromMemory(rawValue);
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        protected virtual bool WriteSettingValueFromMemory(byte[] writeCmd)
        {
            if (!initCommunicationOk)
            {
                return false;
            }
            var rawValue = CommunicationSettingService(writeCmd);
            // Clears the id and value bytes of the write command. The line after it sets byte 1 of
            // the read command.
            Array.Clear(VdiCommand.JalvotecTruckWriteMemoryCmd, 1, 8);
            VdiCommand.JalvotecTruckReadMemoryCmd[1] = 0x30;
            // Any reply counts as success; its content is not inspected.
            if (rawValue == null)
            {
                return false;
            }
            return true;
        }

        protected Dictionary<uint,byte[]> settingValuesWriteCmdDict = new Dictionary<uint, byte[]>();
        [MethodImpl(MethodImplOptions.Synchronized)]
        protected Dictionary<uint, byte[]> MakeSettingValuesReadCmd(Dictionary<uint, float> settingIdWithValueDict)
        {
            // Builds one write command per id from the id and its value, each a clone of the
            // shared write command. The dictionary field is reused between calls.
            settingValuesWriteCmdDict.Clear();
            if (settingIdWithValueDict == null)
            {
                return settingValuesWriteCmdDict;
            }
            var settingItemList = settingIdWithValueDict.Keys.ToList();
            for (int i = 0; i < settingItemList.Count; i++)
            {
                var settingItem = settingItemList[i];
                var settingValue = settingIdWithValueDict[settingItem];
                byte[] retSettingId = BitConverter.GetBytes(settingItem);
                Array.Reverse(retSettingId);
                byte[] retSettingValue = BitConverter.GetBytes(settingValue);
                Array.Reverse(retSettingValue);
                Array.Copy(retSettingId, 0, VdiCommand.JalvotecTruckWriteMemoryCmd, 1, retSettingId.Length);
                Array.Copy(retSettingValue, 0, VdiCommand.JalvotecTruckWriteMemoryCmd, 5, retSettingValue.Length);
                var writeCmd = VdiCommand.JalvotecTruckWriteMemoryCmd;
                if (!settingValuesWriteCmdDict.ContainsKey(settingItem))
                {
                    settingValuesWriteCmdDict.Add(settingItem, writeCmd.Clone() as byte[]);
                }
                else
                {
                    settingValuesWriteCmdDict[settingItem] = writeCmd.Clone() as byte[];
                }
            }
            Array.Clear(VdiCommand.JalvotecTruckWriteMemoryCmd, 1, 8);
            VdiCommand.JalvotecTruckReadMemoryCmd[1] = 0x30;
            return settingValuesWriteCmdDict;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public virtual bool WriteAllSettingValueFromMemory(Dictionary<uint, float> settingIdWithValueDict)
        {
            if (settingIdWithValueDict == null)
            {
                return false;
            }
            bool result = true;
            // The keys are copied to a list, so the loop can index them.
            var settingItemList = settingIdWithValueDict.Keys.ToList();
            for (int i = 0; i < settingItemList.Count; i++)
            {
                var settingItem = settingItemList[i];
                var settingValue = settingIdWithValueDict[settingItem];
                // result stays false after the first failure, but while connected the remaining
                // writes are still attempted.
                result &= WriteSettingValueFromMemory(settingItem, settingValue);
                if (!result)
                {
                    if (!IsConnected)
                    {
                        return false;
                    }
                }
            }
            // For example, with three ids where the second write fails while the link stays up,
            // all three are attempted and false is returned.
            return result;
        }

        /// <summary>
        /// Maps each live-data id to the distinct base addresses listed with it.
        /// </summary>
        protected Dictionary<uint, List<uint>> mlvItemIdDict = new Dictionary<uint, List<uint>>();
        public Dictionary<uint, List<uint>> LvItemIdDict
        {
            get
            {
                return mlvItemIdDict;
            }
        }

        /// <summary>
        /// Raw id blocks keyed by block index, joined after all blocks have arrived.
        /// </summary>
        protected Dictionary<int, byte[]> lvItemRawValuesDict = new Dictionary<int, byte[]>();
        [MethodImpl(MethodImplOptions.Synchronized)]
        public virtual Dictionary<uint, List<uint>> GetLvItemIds()
        {
            if (!initCommunicationOk)
            {
                return null;
            }
            mlvItemIdDict.Clear();
            lvItemRawValuesDict.Clear();
            Setting(ProtocolType.DATA_MONITOR_ITEM);
            // With the block index byte at 0, the first byte of the reply is taken as the number
            // of blocks.
            var rawValue = SendAndReadDataAsync(VdiCommand.GetDMItemMultiBlockIdCmd).Result;
            recvLen = rawValue == null ? -1 : rawValue.Length;
            var countOfBlocks = 0;

            if (recvLen > 0)
            {
                // rawValue[0] is a byte, so at most 255 blocks are fetched.
                countOfBlocks = rawValue[0];
                System.Console.WriteLine("Lv Id Count : {0}", countOfBlocks);
            }
            // Block indexes start at 1: the counter is incremented before each request. A failure
            // steps the counter and i back, so the same block is requested again.
            for (int i = 0; i < countOfBlocks; i++)
            {
                VdiCommand.GetDMItemMultiBlockIdCmd[0]++;
                rawValue = SendAndReadDataAsync(VdiCommand.GetDMItemMultiBlockIdCmd).Result;
                recvLen = rawValue == null ? -1 : rawValue.Length;
                if (recvLen > 0)
                {
                    var lvRawValues = rawValue.Clone() as byte[];
                    var index = VdiCommand.GetDMItemMultiBlockIdCmd[0];
                    if (!lvItemRawValuesDict.ContainsKey(index))
                    {
                        lvItemRawValuesDict.Add(index, lvRawValues);
                    }
                    else
                    {
                        lvItemRawValuesDict[index] = lvRawValues;
                    }
                }
                else
                {
                    VdiCommand.GetDMItemMultiBlockIdCmd[0]--;
                    // Retries continue for as long as the link stays up.
                    i--;
                    if (!IsConnected)
                    {
                        return null;
                    }
                }
            }
            // Resets the shared block index, so the next request starts with the count query
            // again.
            VdiCommand.GetDMItemMultiBlockIdCmd[0] = 0;
            // Blocks are joined in dictionary insertion order.
            byte[] allLvIdsRawDatas = lvItemRawValuesDict.Values.SelectMany(x => x).ToArray();
            if (!UnpackLvItemId(allLvIdsRawDatas))
            {
                return null;
            }

            return mlvItemIdDict;
        }

        /// <summary>
        /// Unpack raw data of Lv Item Id.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        protected bool UnpackLvItemId(byte[] allLvIdsRawDatas)
        {
            //|BaseAddress(2 byte)|Lv_Id(2 byte)|
            if (allLvIdsRawDatas == null)
            {
                return false;
            }

            MemoryStream memoryStream = new MemoryStream(allLvIdsRawDatas);
            ByteBufferReader binaryReader = new ByteBufferReader(memoryStream, ByteOrder.BIG_ENDIAN);

            int dataLen = allLvIdsRawDatas.Length;
            // For example, 10 bytes give two records, and the last 2 bytes are skipped.
            int range = dataLen / 4;
            uint LvId = 0;
            uint BaseAddress = 0;

            try
            {
                // Each 4-byte record is a base address and an id, both read as signed 16-bit
                // values. The id is masked back to 16 bits, but the base address is not, so a
                // value of 0x8000 or above comes out sign-extended. Trailing bytes short of a full
                // record are ignored.
                for (int i = 0; i < range; i++)
                {
                    BaseAddress = (uint)binaryReader.ReadInt16();
                    LvId = (uint)binaryReader.ReadInt16();
                    LvId &= 0xffff;
                    // A repeated pair of id and base address is stored only once.
                    if (!mlvItemIdDict.ContainsKey(LvId))
                    {
                        mlvItemIdDict.Add(LvId, new List<uint>());
                    }
                    if (!mlvItemIdDict[LvId].Contains(BaseAddress))
                    {
                        mlvItemIdDict[LvId].Add(BaseAddress);
                    }
                }
            }
            catch (Exception ex)
            {
                // Wraps any read failure. Records added before it stay in mlvItemIdDict.
                throw new Exception("BleVdiDataUnpacker", ex);
            }
            return true;
        }

        protected byte[] ConvertLvItemIdListToBytesArray(List<uint> lvItemIdList, bool IsBigEndian = true)
        {
            // Each id is cut to 16 bits. On a little-endian platform 0x1234 becomes 34 12, and
            // reversing turns it into big-endian 12 34.
            var rawLvValuesList = lvItemIdList.Select(x => BitConverter.GetBytes((short)x)).ToList();
            if (IsBigEndian)
            {
                foreach (var item in rawLvValuesList)
                {
                    if (item != null)
                    {
                        Array.Reverse(item);
                    }
                }
            }
            return rawLvValuesList.SelectMany(x => x).ToArray();
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public virtual bool SendLvData(List<uint> lvItemIdList)
        {
            bool result = true;
            if (lvItemIdList == null || lvItemIdList.Count <= 0)
            {
                return false;
            }
            // Ids are sent in chunks of ten, each id as a big-endian 16-bit value, so one request
            // is at most 20 bytes.
            var blockLvItems = lvItemIdList.ChunkBy(10);
            byte[] cmd = null;
            // Selecting the live-data service also enables its notifications the first time on
            // each connection.
            Setting(ProtocolType.DATA_MONITOR);
            if (lvUnpacker == null)
            {
                lvUnpacker = new BleVdiDataUnpacker(null);
            }
            // The unpacker learns the full id list only once. Later calls with different ids reuse
            // the first list.
            if (!lvUnpacker.IsInit)
            {
                byte[] rawLvValues = ConvertLvItemIdListToBytesArray(lvItemIdList);
                lvUnpacker.Add(rawLvValues);
            }
            for (int i = 0; i < blockLvItems.Count; i++)
            {
                var lvItemId = blockLvItems[i];
                // The stream starts with a capacity equal to the id count and grows as the writer
                // adds two bytes per id.
                using (MemoryStream memoryStream = new MemoryStream(lvItemId.Count))
                {
                    ByteBufferWriter binaryWriter = new ByteBufferWriter(memoryStream, ByteOrder.BIG_ENDIAN);
                    foreach (uint id in lvItemId)
                    {
                        binaryWriter.Write((short)id);
                    }
                    cmd = (byte[])memoryStream.ToArray().Clone();
                }
                var sendCmd = cmd.Clone() as byte[];
                // Each chunk is a full send-and-read exchange. Its reply is the first live-data
                // notification, which OnCharacteristicChanged also unpacks.
                var rawValue = SendAndReadDataAsync(sendCmd).Result;
                if (rawValue == null)
                {
                    if (!IsConnected)
                    {
                        return false;
                    }
                    else
                    {
                        // A failed chunk is retried while connected. The next loop step redoes it,
                        // except that a failure at index 0 or 1 restarts from the first chunk.
                        // result still becomes false.
                        i--;
                        if (i <= 0)
                        {
                            i = -1;
                        }
                    }

                }
                recvLen = rawValue == null ? -1 : rawValue.Length;
                if (recvLen > 0)
                {
                    result &= true;
                }
                else
                {
                    result = false;
                }
            }
            return result;
        }

        #region Connected Devices

        public IList<BluetoothDevice> ConnectedGattDevices
        {
            get
            {
                return GetConnectedBluetoothDevices(ProfileType.Gatt);
            }
        }
        public IList<BluetoothDevice> ConnectedA2dpDevices
        {
            get
            {
                return GetConnectedBluetoothDevices(ProfileType.A2dp);
            }
        }
        public IList<BluetoothDevice> ConnectedGattServerDevices
        {
            get
            {
                return GetConnectedBluetoothDevices(ProfileType.GattServer);
            }
        }
        public IList<BluetoothDevice> ConnectedHeadsetDevices
        {
            get
            {
                return GetConnectedBluetoothDevices(ProfileType.Headset);
            }
        }
        public IList<BluetoothDevice> ConnectedHealthDevices
        {
            get
            {
                return GetConnectedBluetoothDevices(ProfileType.Health);
            }
        }
        public IList<BluetoothDevice> ConnectedSapDevices
        {
            get
            {
                return GetConnectedBluetoothDevices(ProfileType.Sap);
            }
        }
        /// <summary>
        /// Creates the manager on demand. It returns null only when there is no parent activity.
        /// </summary>
        public IList<BluetoothDevice> GetConnectedBluetoothDevices(ProfileType profileType)
        {
            if (mParent == null)
            {
                return null;
            }
            if (mBluetoothManager == null)
            {
                mBluetoothManager = (BluetoothManager)mParent.GetSystemService(Context.BluetoothService);
            }
            return mBluetoothManager.GetConnectedDevices(profileType);
        }

        /// <summary>
        /// Logs a count for every ProfileType value, and reports a profile whose query throws as
        /// not supported.
        /// </summary>
        private void PrintConnectedDevicesByAllProfileType()
        {
            var profileEnum = Enum.GetValues(typeof(ProfileType));
            foreach (ProfileType p in profileEnum)
            {
                try
                {
                    IList<BluetoothDevice> al = GetConnectedBluetoothDevices(p);
                    if (al != null)
                    {
                        Console.WriteLine("profileType : {0}, connectedDevices : {1}", p, al.Count);
                    }
                }
                catch (Exception)
                {
                    Console.WriteLine("profileType : {0} Not Supported", p);
                }
            }

        }
        #endregion

        #region Paired Devices
        /// <summary>
        /// Null until an adapter has been obtained.
        /// </summary>
        public ICollection<BluetoothDevice> BondedDevices
        {
            get
            {
                if (mBluetoothAdapter == null)
                {
                    return null;
                }
                return mBluetoothAdapter.BondedDevices;
            }
        }
        #endregion
        #region
        /// <summary>
        /// Asks the system for the GATT state of the current target. With no device or manager it
        /// reads as Disconnected.
        /// </summary>
        public ProfileState GetConnectionState()
        {
            return GetConnectionState(mBluetoothDevice);
        }
        public ProfileState GetConnectionState(BluetoothDevice device)
        {
            if (device == null || mBluetoothManager == null)
            {
                return ProfileState.Disconnected;
            }
            return mBluetoothManager.GetConnectionState(device, ProfileType.Gatt);
        }
        #endregion
        #endregion API

        /// <summary>
        /// Selects how multi-byte RW memory replies are decoded. GetCurrentProductType chooses it
        /// from the firmware string.
        /// </summary>
        protected enum ProjectType
        {
            IPE = 0,
            MelsaZo = 1,
        }
    }
}
