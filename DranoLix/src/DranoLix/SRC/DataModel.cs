/*
 * Holds the app's shared vehicle data: it loads the IcmDB tables (live-data definitions, VIN, DTC,
 * ECU info, icons and their multi-language tables), wraps the unpackers that decode raw bytes from
 * the device, and gives callers live values, names, ids filtered by ECU, VIN info and DTC request
 * frames. The constructor needs an activity, because it reads the demo bin from the assets and
 * creates the location manager. InitializeDbAndUi then sets the static CustomerManager and calls
 * CreateIcmDB, which reads config.ini into static fields and loads each table from the external
 * IcmDB folder when it is present, or from assets otherwise. Many live-data and name accessors
 * dereference vdiUnpacker or dmIcmDBHelper, so that load must finish before they are used. Several
 * getters rebuild and return shared list or dictionary fields, so the next call can change a
 * result returned earlier. Some members lock the instance through MethodImpl Synchronized, while
 * others read the same fields without any lock.
 */
using CommonLib.CaldaRel.Utilities;
using System;
using System.Linq;
using Android.App;
using CaldaRel.Database.IcmDBHelper;
using CaldaRel.Database;
using Java.IO;
using System.IO;
using CaldaRel;
using CaldaRel.Data.Unpacker;
using Android.Content;
using CaldaRel.Data;
using System.Collections.Generic;
using CommonLib.CaldaRel.Data;
using System.Collections.Concurrent;
using TheUI;
using SyviTec.Utils.AndroidOS;
using CommonLib.CaldaRel.Database;
using Java.Util;
using Java.Lang;
using Android.OS;
using System.Runtime.CompilerServices;
using System.Text;
using System.Web;
using Android.Graphics;
using System.Linq.Expressions;
using System.Data;

namespace DranoLix.SRC
{
    public class DataModel
    {
        /// <summary>
        /// A static lock object for callers. The Synchronized members in this class lock on the
        /// instance itself, not on this object, so holding this lock does not block them.
        /// </summary>
        public static readonly object DataModelOpLocker = new object();
        /// <summary>
        /// Exposes the ProfessionalPermission control-command function under the name GET_EDIT.
        /// Being const, its value is compiled into callers.
        /// </summary>
        public const tw.com.kc.data.cmd.CtrlCmdFunction GET_EDIT = tw.com.kc.data.cmd.CtrlCmdFunction.ProfessionalPermission;

        /// <summary>
        /// Created only when the constructor receives an activity. The settings properties below
        /// read and write through it with ?., so it stays null without an activity.
        /// </summary>
        private IPESharedPreferencesExtractor spf = null;

        /// <summary>
        /// The locale is taken from the activity's resource configuration in the constructor. Its
        /// ISO3 country string is passed to every database helper and unpacker as they load.
        /// </summary>
        private Locale mAppLocale;
        /// <summary>
        /// Stays at its initial value when there is no activity, and every helper then gets that
        /// value in place of a country code.
        /// </summary>
        private string mAppIso3CountryStr = "";

        /// <summary>
        /// Its Assets are the fallback source for every table and the only source for the demo bin,
        /// so asset loading fails without it.
        /// </summary>
        private Android.App.Activity mActivity;

        /// <summary>
        /// Created as the last step of the constructor. Latitude and Longitude call it with no null
        /// check.
        /// </summary>
        private LocationManager gps;

        public double Latitude { get { return gps.getLatitude(); } }

        public double Longitude { get { return gps.getLongitude(); } }

        /// <summary>
        /// Set by the table loaders right after the DM helper is built, because it decodes live
        /// data against that helper's definitions.
        /// </summary>
        private CaldaRel.Data.Unpacker.BleVdiDataUnpacker vdiUnpacker;

        /// <summary>
        /// The getter is synchronized on the instance, but many members in this class read the
        /// field directly and do not take that lock.
        /// </summary>
        public CaldaRel.Data.Unpacker.BleVdiDataUnpacker VdiUnpacker
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            get
            {
                return vdiUnpacker;
            }
        }

        /// <summary>
        /// The live-data (DM) definitions keyed by LV id. ConvertLvValuesToStrings, the name
        /// lookups and ConvertLvIdToGroupDict all read its DmValues.
        /// </summary>
        private CaldaRel.Database.IcmDBHelper.DmIcmDBHelper dmIcmDBHelper;

        /// <summary>
        /// Backing list that AllEcuLvIds refills or replaces on each read.
        /// </summary>
        private List<int> allEcuLvIds = new List<int>();
        /// <summary>
        /// Preferred display order for AllEcuLvIds. While it is empty, AllEcuLvIds keeps the
        /// unpacker's own order.
        /// </summary>
        private List<int> lvDataDefaultIdList = new List<int>();
        /// <summary>
        /// Shared result list for AllEcuLvNames and AllEcuLvNamesFilterByEcuIdList. Each of them
        /// clears it.
        /// </summary>
        private List<string> allEcuLvNameList = new List<string>();

        /// <summary>
        /// Built from the VIN table during loading. The VIN info properties return null until it
        /// exists.
        /// </summary>
        private CaldaRel.Data.Unpacker.MotorVinUnpacker motorVinUnpacker;
        /// <summary>
        /// Created on the first DecodeVIN call and reused by the calls after it.
        /// </summary>
        private CaldaRel.Data.VINDecoder vinDecoder;

        #region Multi-Language IcmDB
        //new filename, for the app will first detect the icmdb folder on external storage.
        private readonly string DM_DB_FileName = "DM.dat";
        /// <summary>
        /// Each table name is tried twice: first as a file in the external IcmDB (or customer)
        /// folder, then as an asset path under the same folder prefix.
        /// </summary>
        private readonly string VIN_DB_FileName = "MOTOR_VIN.dat";
        private readonly string DTC_DB_FileName = "DTC.dat";
        //New for multi-language
        private readonly string DM_ICON_DB_FileName = "DM_ICON.dat";
        /// <summary>
        /// The *_MTL tables are the multi-language sources. They are loaded before the main tables
        /// and handed to them, and a failed one leaves its field unchanged.
        /// </summary>
        private readonly string ECU_INFO_DB_FileName = "ECU_INFO.dat";
        private readonly string DTC_MULTILANG_FileName = "DTC_MTL.dat";
        private readonly string LV_MULTILANG_FileName = "LV_MTL.dat";
        private readonly string PATTERN_MULTILANG_FileName = "Pattern_MTL.dat";
        private readonly string ECU_INFO_MULTILANG_FileName = "INFO_MTL.dat";
        private readonly string VIN_INFO_MULTILANG_FileName = "VIN_MTL.dat";

        /// <summary>
        /// The databases are looked up under this external storage root, in the IcmDB folder or the
        /// customer's folder.
        /// </summary>
        public static readonly Java.IO.File SDCard = Android.OS.Environment.ExternalStorageDirectory;

        /// <summary>
        /// Read from the Bin asset folder by InitDemoBinFile during construction.
        /// </summary>
        private readonly string DEMO_BIN_FileName = "M3_F6A_GR125_demo.bin";
        #endregion

        //App IcmDB
        private string icmdbPath = "IcmDB";
        /// <summary>
        /// Built once from icmdbPath and then reused. The customer fallback in
        /// InitIcmDbWithExternalFile is the only place shown that rebuilds it.
        /// </summary>
        private Java.IO.File icmdbDir;
        /// <summary>
        /// These File objects are cached by the matching Is*IcmdbFileExist helper the first time it
        /// runs. After that they keep pointing at the folder used on that first run.
        /// </summary>
        private Java.IO.File icmdbDmPath;
        private Java.IO.File icmdbDtcPath;
        private Java.IO.File icmdbVinPath;
        private Java.IO.File icmdbDmIconPath;
        private Java.IO.File icmdbEcuInfoPath;

        //OBD
        private string vin;

        //VIN Info
        private byte[] infoValue;
        /// <summary>
        /// Holds the float decoded from InfoValue, or whatever was set. The FuelConsumption getter
        /// divides it by 1000.
        /// </summary>
        private float fuelConsumption;

        //VALVE
        public ValveMode ValveMode;

        //DTC
        private CaldaRel.Data.Unpacker.MotorDtcDataUnpacker dtcUnpacker;
        /// <summary>
        /// Null until the DTC table is loaded. DtcValuesMap, ClearDtcValues, DtcCmdsDict and
        /// UnpackJ1939DtcValues all check for that.
        /// </summary>
        public CaldaRel.Data.Unpacker.MotorDtcDataUnpacker DtcUnpacker { [MethodImpl(MethodImplOptions.Synchronized)] get { return dtcUnpacker; } }
        /// <summary>
        /// The unpacker's own map is returned, not a copy of it. It is keyed first by a uint and
        /// then by an int, and holds DtcData values.
        /// </summary>
        public Dictionary<uint, ConcurrentDictionary<int, DtcData>> DtcValuesMap 
        {
            get 
            {
                if (dtcUnpacker == null)
                    return null;

                return dtcUnpacker.ValuesMap;
            }
        }

        //Supported ECU
        private uint ecuId;
        /// <summary>
        /// Plain stored value with no checks. Nothing in this class reads it.
        /// </summary>
        public uint EcuID { get { return ecuId; } set { ecuId = value; } }

        /// <summary>
        /// Does nothing before the DTC table has been loaded.
        /// </summary>
        public void ClearDtcValues()
        {
            if (dtcUnpacker == null)
                return;

            dtcUnpacker.Clear();
        }

        //IPE READ/WRITE
        private IPEReadWriteMemoryValue ipeReadWriteMemoryValue = new IPEReadWriteMemoryValue();

        /// <summary>
        /// Filled from outside this class. The DeviceInfo_* properties read it only in
        /// communication mode.
        /// </summary>
        public BleDeviceInfo BleDeviceInfo = new BleDeviceInfo();

        /// <summary>
        /// Null when the icon table fails to load, which both loaders catch. The LvIcon_*
        /// properties then return null.
        /// </summary>
        private DmIconIcmDBHelper dmIconIcmDBHelper;

        /// <summary>
        /// Set in the constructor from the demo bin asset.
        /// </summary>
        public DemoBinUnpacker demoBinUnpacker;

        /// <summary>
        /// Shared result dictionary for AllEcuLvNamesDict and AllEcuLvNamesDictByEcuIdList. Both
        /// clear it, and the AllEcuLvIdsByNames overloads check its Count.
        /// </summary>
        private Dictionary<int, string> allEcuNameDict = new Dictionary<int, string>();
        /// <summary>
        /// Shared result list for both AllEcuLvIdsByNames overloads.
        /// </summary>
        private List<int> lvIds = new List<int>();

        /// <summary>
        /// Fixed at true for every instance, because it is readonly and set by its initializer.
        /// </summary>
        public readonly bool IsEnableAMQRemoteDiagnostic = true;

        /// <summary>
        /// Raw bytes received for remote diagnostics. RemoteDiagRecvValues reads and writes it
        /// under the instance lock.
        /// </summary>
        private byte[] remoteDiagRecvValues;
        private List<DtcData> currentDtcCodesList;

        /// <summary>
        /// Null until the ECU info table loads. EcuGroupList, EcuGroupsDict, EcuGroupsDefineDict
        /// and ConvertLvIdToGroupDict dereference it without checking, while EcuInfoDict and
        /// EcuGroupFunctionsSupportedDict handle null.
        /// </summary>
        private EcuInfoIcmDBHelper ecuInfoIcmDBHelper;
        /// <summary>
        /// Seeded with seven fixed ids, each mapped to an empty EcuInfoData. EcuInfoDict returns
        /// the helper's dictionary, not this one.
        /// </summary>
        private Dictionary<uint, EcuInfoData> mEcuInfoList = new Dictionary<uint, EcuInfoData>()
        {
            { 3908, new EcuInfoData() },
            { 3909, new EcuInfoData() },
            { 40000, new EcuInfoData() },
            { 40001, new EcuInfoData() },
            { 40002, new EcuInfoData() },
            { 40003, new EcuInfoData() },
            { 3903, new EcuInfoData() },
        };

        /// <summary>
        /// Returned by LvItemsRawBytesList. That getter hands out this same list, so callers add to
        /// and read from one shared instance.
        /// </summary>
        protected List<byte[]> lvItemsRawBytesList = new List<byte[]>();
        public List<uint> EcuIdList = new List<uint>();

        /// <summary>
        /// The last id given to CurrentDtcCmdId. Its low 16 bits are also written into
        /// mCurrentDtcCmd.
        /// </summary>
        private uint mCurrentDtcId;
        /// <summary>
        /// The first byte is fixed for the read-DTC frame, and bytes 1 and 2 start at zero until
        /// CurrentDtcCmdId is set.
        /// </summary>
        private byte[] mCurrentDtcCmd = new byte[] { 0xF1, 0x00, 0x00 };
        private uint mCurrentClearDtcId;
        /// <summary>
        /// The clear-DTC frame uses the same three-byte layout as the read frame, with a different
        /// fixed first byte.
        /// </summary>
        private byte[] mCurrentClearDtcCmd = new byte[] { 0xF6, 0x00, 0x00 };

        private Dictionary<uint, List<uint>> selecetedEcuGroupWithLvIdCollection;

        /// <summary>
        /// Each public MultiLangIcmDBHelper field is a separate field from the private one with the
        /// same name apart from case. The loaders in this class assign only the private ones.
        /// </summary>
        private MultiLangIcmDBHelper dtcMultiLangIcmDBHelper;
        public MultiLangIcmDBHelper DtcMultiLangIcmDBHelper;
        private MultiLangIcmDBHelper lvMultiLangIcmDBHelper;
        public MultiLangIcmDBHelper LvMultiLangIcmDBHelper;
        private MultiLangIcmDBHelper patternMultiLangIcmDBHelper;
        public MultiLangIcmDBHelper PatternMultiLangIcmDBHelper;
        private MultiLangIcmDBHelper ecuInfoMultiLangIcmDBHelper;
        public MultiLangIcmDBHelper EcuInfoMultiLangIcmDBHelper;
        private MultiLangIcmDBHelper vinInfoMultiLangIcmDBHelper;
        public MultiLangIcmDBHelper VinInfoMultiLangIcmDBHelper;

        /// <summary>
        /// Created lazily by NoDtcList and shared by every caller, since it is static.
        /// </summary>
        private static List<DtcData> mNoDtcList = null;
        /// <summary>
        /// This reads resources from MainActivity.Instance during static initialization, so the
        /// activity must exist before DataModel is first touched.
        /// </summary>
        private static DtcData mNoDtcData = new DtcData()
        {
            DtcHexNumber = 0,
            DtcName = MainActivity.Instance.Resources.GetString(Resource.String.dtc_no_dtc_name),
            DtcCodeForDisplay = MainActivity.Instance.Resources.GetString(Resource.String.dtc_no_dtc_code)
        };

        /// <summary>
        /// Static, so every DataModel shares it. InitializeDbAndUi replaces it, and
        /// InitCustomIniFile and InitIcmDbWithExternalFile read IcmDbDirPath from it when it is not
        /// null.
        /// </summary>
        public static IcmCustomerManager CustomerManager = null;

        /// <summary>
        /// Static destination strings with public setters. A change made through CtrlCmdSendDestStr
        /// or CtrlCmdRecvDestStr applies to all instances.
        /// </summary>
        private static string ctrlCmdSendDestStr = "topic://RecvCh";
        private static string ctrlCmdRecvDestStr = "topic://SendCh";

        #region methods of using datamodel
        /// <summary>
        /// Returns NONE before the live-data unpacker exists, otherwise the gesture value the
        /// unpacker last decoded.
        /// </summary>
        public GesturePos GestureValue
        {
            get
            {
                if (vdiUnpacker == null)
                    return GesturePos.NONE;

                return vdiUnpacker.GesturePosValue;
            }
        }

        /// <summary>
        /// Returns false before the live-data unpacker exists.
        /// </summary>
        public bool HardwareStatus
        {
            get
            {
                if (vdiUnpacker == null)
                    return false;

                return vdiUnpacker.HardwareStatus;
            }
        }

        /// <summary>
        /// Returns null before loading, otherwise the unpacker's own dictionary, not a copy.
        /// </summary>
        public Dictionary<int, int> AllReadinessIDValues { get { if (vdiUnpacker == null) return null; return vdiUnpacker.AllReadinessIDValues; } }

        /// <summary>
        /// The object is created along with the DataModel, and this getter returns that same
        /// instance every time.
        /// </summary>
        public IPEReadWriteMemoryValue IPEReadWriteMemoryValue { [MethodImpl(MethodImplOptions.Synchronized)]get { return ipeReadWriteMemoryValue; } }
        /// <summary>
        /// Clears the stored read/write memory values in place, so every holder of the object sees
        /// the cleared state.
        /// </summary>
        public void InitReadWriteMemoryValues()
        {
            if (IPEReadWriteMemoryValue != null)
                IPEReadWriteMemoryValue.Clear();
        }

        /// <summary>
        /// Each ReadMemory_* property gives 0 (or 0.0f for the TPS values) when the object is null.
        /// Otherwise it returns the field last stored in the shared IPEReadWriteMemoryValue.
        /// </summary>
        public int ReadMemory_SunModeBrightnessValue
        {
            get 
            {
                if (IPEReadWriteMemoryValue == null)
                    return 0;

                return IPEReadWriteMemoryValue.SunModeBrightnessValue;
            }
        }

        public int ReadMemory_NightModeBrightnessValue
        {
            get
            {
                if (IPEReadWriteMemoryValue == null)
                    return 0;

                return IPEReadWriteMemoryValue.NightModeBrightnessValue;
            }
        }

        /// <summary>
        /// Returns the stored normal open/close mode as an int, in the same form the object keeps
        /// it.
        /// </summary>
        public int ReadMemory_ValveNormalOpenCloseMode
        {
            get
            {
                if (IPEReadWriteMemoryValue == null)
                    return 0;

                return IPEReadWriteMemoryValue.ValveNormalOpenCloseMode;
            }
        }

        /// <summary>
        /// The three auto modes are stored separately. Mode 1, 2 and 3 each have their own RPM, TPS
        /// and delay-time fields.
        /// </summary>
        public int ReadMemory_ValveAutoMode1RpmValue
        {
            get
            {
                if (IPEReadWriteMemoryValue == null)
                    return 0;

                return IPEReadWriteMemoryValue.AutoMode1RPM;
            }
        }
        /// <summary>
        /// TPS values are floats, unlike the RPM and delay values, so the fallback here is 0.0f.
        /// </summary>
        public float ReadMemory_ValveAutoMode1TpsValue
        {
            get
            {
                if (IPEReadWriteMemoryValue == null)
                    return 0.0f;

                return IPEReadWriteMemoryValue.AutoMode1TPS;
            }
        }
        public int ReadMemory_ValveAutoMode1DelayTime
        {
            get
            {
                if (IPEReadWriteMemoryValue == null)
                    return 0;

                return IPEReadWriteMemoryValue.AutoMode1DelayTime;
            }
        }
        public int ReadMemory_ValveAutoMode2RpmValue
        {
            get
            {
                if (IPEReadWriteMemoryValue == null)
                    return 0;

                return IPEReadWriteMemoryValue.AutoMode2RPM;
            }
        }
        public float ReadMemory_ValveAutoMode2TpsValue
        {
            get
            {
                if (IPEReadWriteMemoryValue == null)
                    return 0.0f;

                return IPEReadWriteMemoryValue.AutoMode2TPS;
            }
        }
        public int ReadMemory_ValveAutoMode2DelayTime
        {
            get
            {
                if (IPEReadWriteMemoryValue == null)
                    return 0;

                return IPEReadWriteMemoryValue.AutoMode2DelayTime;
            }
        }
        public int ReadMemory_ValveAutoMode3RpmValue
        {
            get
            {
                if (IPEReadWriteMemoryValue == null)
                    return 0;

                return IPEReadWriteMemoryValue.AutoMode3RPM;
            }
        }
        public float ReadMemory_ValveAutoMode3TpsValue
        {
            get
            {
                if (IPEReadWriteMemoryValue == null)
                    return 0.0f;

                return IPEReadWriteMemoryValue.AutoMode3TPS;
            }
        }
        public int ReadMemory_ValveAutoMode3DelayTime
        {
            get
            {
                if (IPEReadWriteMemoryValue == null)
                    return 0;

                return IPEReadWriteMemoryValue.AutoMode3DelayTime;
            }
        }

        /// <summary>
        /// In communication mode the value comes from BleDeviceInfo. Otherwise a fixed placeholder
        /// string is returned, so demo mode never touches BleDeviceInfo.
        /// </summary>
        public string DeviceInfo_SerialNumber
        {
            get
            {
                if (StateMachine.Instance.IsUseCommunicationMode)
                    return BleDeviceInfo.SerialNumber;
                else
                    return "XXXXXXXXXXX";
            }
        }

        /// <summary>
        /// Same switch on communication mode as DeviceInfo_SerialNumber, with a fixed demo firmware
        /// string.
        /// </summary>
        public string DeviceInfo_FirmwareRevistion
        {
            get
            {
                if (StateMachine.Instance.IsUseCommunicationMode)
                    return BleDeviceInfo.FirmwareRevision;
                else
                    return "Demo B25";
            }
        }

        /// <summary>
        /// Same switch on communication mode, returning a fixed demo database revision outside it.
        /// </summary>
        public string DeviceInfo_DatabaseRevision
        {
            get
            {
                if (StateMachine.Instance.IsUseCommunicationMode)
                    return BleDeviceInfo.DatabaseRevision;
                else
                    return "Demo 1.02";
            }
        }

        /// <summary>
        /// Same switch on communication mode, returning a fixed demo software revision outside it.
        /// </summary>
        public string DeviceInfo_SoftwareRevision
        {
            get
            {
                if (StateMachine.Instance.IsUseCommunicationMode)
                    return BleDeviceInfo.SoftwareRevision;
                else
                    return "Demo 1.17";
            }
        }

        /// <summary>
        /// Same switch on communication mode, returning a fixed demo device name outside it.
        /// </summary>
        public string DeviceInfo_Name
        {
            get
            {
                if (StateMachine.Instance.IsUseCommunicationMode)
                    return BleDeviceInfo.DeviceName;
                else
                    return "V.Dialogue_BLE_Demo";
            }
        }

        //DashGaugeConfigurationSettingsFragment
        int ODOCompensationPercent
        {
            // If spf is null, the null-conditional gives a null nullable, and the cast to int then
            // throws. The stored float is truncated.
            get
            {
                var temp = spf?.GetODOCompensationPercent();
                return (int)temp;
            }
            set
            {
                // With no preferences object the setter does nothing, so the value is dropped. The
                // int is widened to float for storage.
                spf?.SetODOCompensationPercent((float)value);
            }
        }

        /// <summary>
        /// Same float-backed pattern as ODOCompensationPercent: the read truncates the stored float
        /// to int and throws when spf is null.
        /// </summary>
        int FuelConsumptionCompensationPercent
        {
            get
            {
                var temp = spf?.GetFuelConsumptionCompensationPercent();
                return (int)temp;
            }
            set
            {
                spf?.SetFuelConsumptionCompensationPercent((float)value);
            }
        }

        /// <summary>
        /// Same float-backed pattern: a stored 12.7 reads back as 12, and the setter drops the
        /// value when spf is null.
        /// </summary>
        int RemindODOValue
        {
            get
            {
                var temp = spf?.GetRemindODOValue();
                return (int)temp;
            }
            set
            {
                spf?.SetRemindODOValue((float)value);
            }
        }

        /// <summary>
        /// Same float-backed conversion as the other reminder and compensation settings.
        /// </summary>
        int RemindTripValue
        {
            get
            {
                var temp = spf?.GetRemindTripValue();
                return (int)temp;
            }
            set
            {
                spf?.SetRemindTripValue((float)value);
            }
        }

        /// <summary>
        /// Same float-backed conversion. The setter writes only when spf exists.
        /// </summary>
        int MaintenancePeriodValue
        {
            get
            {
                var temp = spf?.GetMaintenancePeriodValue();
                return (int)temp;
            }
            set
            {
                spf?.SetMaintenancePeriodValue((float)value);
            }
        }

        /// <summary>
        /// Same float-backed conversion as MaintenancePeriodValue.
        /// </summary>
        int MaintenanceResetValue
        {
            get
            {
                var temp = spf?.GetMaintenanceResetValue();
                return (int)temp;
            }
            set
            {
                spf?.SetMaintenanceResetValue((float)value);
            }
        }

        /// <summary>
        /// Synchronized on the instance. Returns null when the icon table failed to load.
        /// </summary>
        public DmIconIcmDBHelper DmIconDBHelper
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            get { return dmIconIcmDBHelper; }
        }

        #region query for some icon lvid's

        /// <summary>
        /// Each LvIcon_* property asks the icon table for the LV ids tied to one icon name, and
        /// returns null when the icon helper does not exist.
        /// </summary>
        public List<uint> LvIcon_OilTemperature_CommunicationIDs { get { return DmIconDBHelper?.GetLvIconIdList(LiveDataIconItemNames.OIL_TEMPERATURE); } }
        public List<uint> LvIcon_Speed_CommunicationIDs { get { return DmIconDBHelper?.GetLvIconIdList(LiveDataIconItemNames.SPEED); } }
        public List<uint> LvIcon_Rpm_CommunicationIDs { get { return DmIconDBHelper?.GetLvIconIdList(LiveDataIconItemNames.RPM); } }
        public List<uint> LvIcon_WaterTemperature_CommunicationIDs { get { return DmIconDBHelper?.GetLvIconIdList(LiveDataIconItemNames.WATER_TEMPERATURE); } }
        public List<uint> LvIcon_Boost_CommunicationIDs { get { return DmIconDBHelper?.GetLvIconIdList(LiveDataIconItemNames.BOOST); } }
        public List<uint> LvIcon_FuelPressure_CommunicationIDs { get { return DmIconDBHelper?.GetLvIconIdList(LiveDataIconItemNames.FUEL_PRESSURE); } }
        public List<uint> LvIcon_Battery_CommunicationIDs { get { return DmIconDBHelper?.GetLvIconIdList(LiveDataIconItemNames.BATTERY); } }
        public List<uint> LvIcon_ExhaustTemperature_CommunicationIDs { get { return DmIconDBHelper?.GetLvIconIdList(LiveDataIconItemNames.EXHAUST_TEMPERATURE); } }
        public List<uint> LvIcon_AFR_CommunicationIDs { get { return DmIconDBHelper?.GetLvIconIdList(LiveDataIconItemNames.AFR); } }
        public List<uint> LvIcon_OilPressure_CommunicationIDs { get { return DmIconDBHelper?.GetLvIconIdList(LiveDataIconItemNames.OIL_PRESSURE); } }
        /// <summary>
        /// The name constant is used exactly as it is spelled in LiveDataIconItemNames.
        /// </summary>
        public List<uint> LvIcon_ThrottlePosition_CommunicationIDs { get { return DmIconDBHelper?.GetLvIconIdList(LiveDataIconItemNames.TROTTLE); } }
        public List<uint> LvIcon_IntakeTemperature_CommunicationIDs { get { return DmIconDBHelper?.GetLvIconIdList(LiveDataIconItemNames.INTAKE_TEMP); } }

        #endregion
        #endregion

        #region VDI/DM API
        /// <summary>
        /// This throws if the databases have not been loaded yet, since it does not check for a
        /// null unpacker.
        /// </summary>
        public List<int> SelectedLvIds { get { return vdiUnpacker.CurrentDmIDValues.Values.ToList(); } }

        /// <summary>
        /// The bytes are cloned so that later reuse of the caller's buffer does not change the
        /// stored ids.
        /// </summary>
        public void CollectSupportedEcuLvIds(byte[] lvIds)
        {
            // Before loading there is no unpacker, so the ids are silently ignored.
            if (vdiUnpacker == null)
                return;

            VdiUnpacker.Add((byte[])lvIds.Clone());
        }

        public void ClearSupportedEcuLvIds()
        {
            // Unlike CollectSupportedEcuLvIds, this calls the unpacker with no null check, so the
            // tables must already be loaded.
            VdiUnpacker.ClearLVIDs();
        }

        /// <summary>
		/// Settings the current selected LV identifier. 
		/// for LVData request.
		/// </summary>
        public void SettingSelectedLvIds(byte[] currentLvIds)
        {
             // Reads the field directly, bypassing the synchronized getter, and has no null check.
             vdiUnpacker.Setting(currentLvIds);
        }

        public void ClearLvDatas()
        {
            // Calls the unpacker with no null check, so the tables must already be loaded.
            VdiUnpacker.ClearLVData();
        }

        public void UnpackLvDatas(byte[] lvDatas)
        {
            // Decodes one block of live-data bytes into the unpacker's Values dictionary. The ids
            // set by SettingSelectedLvIds define which values it expects.
            VdiUnpacker.Unpack(lvDatas);
        }

        /// <summary>
        /// Returns the unpacker's live dictionary itself. Values may change while a caller is
        /// reading it.
        /// </summary>
        public ConcurrentDictionary<int, float> LvValues
        {
            get { return vdiUnpacker.Values; }
        }

        /// <summary>
        /// Returns the same list as AllLvDatasForGauge, but reads the field directly instead of
        /// going through the synchronized getter.
        /// </summary>
        public List<DmData> LvDatasForGauge
        {
            get
            {
                if (vdiUnpacker == null)
                    return null;
                
                return vdiUnpacker.AllLvDatasForGauge;
            }
        }

        public List<string> LvValuesString
        {
            get 
            {
                // Dereferences the unpacker before the null check on its Values, so this needs the
                // tables loaded.
                var tempVal = vdiUnpacker.Values;
                if (tempVal == null)
                    return null;

                return ConvertLvValuesToStrings(tempVal);
            } 
        }

        /// <summary>
        /// Builds one line per value: "ID\tname\tvalue\tunit\r\n". The short name is used when it
        /// is not empty. Keys missing from the DM database are skipped.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        List<string> ConvertLvValuesToStrings(ConcurrentDictionary<int, float> dmVals)
        {
            // Read through the synchronized getter. The method is itself synchronized on the
            // instance, so the lock is taken again on the same thread, which is allowed.
            var dmDatas = DmIcmDBHelper.DmValues;
            if (dmVals == null || dmDatas == null)
                return null;

            List<string> resultStrs = new List<string>();
            string strVal   = "";
            string resultStr = "";
            DmData dmData = null;
            // The keys are copied first, so values added or removed during the loop do not break
            // the enumeration.
            var keys = dmVals.Keys.ToList();
            foreach (var dmKey in keys)
            {
                // Live values whose id has no DM definition produce no line.
                if (!dmDatas.ContainsKey(dmKey))
                    continue;

                resultStr = "";
                dmData = dmDatas[dmKey];
                // A definition with a non-empty pattern table shows text in place of the number
                // when the value matches one of its patterns.
                if (dmData.PatternDisplay.Count > 0)
                {
                    // The value is truncated to int before the pattern lookup, so 2.9 matches
                    // pattern key 2.
                    if (dmData.PatternDisplay.ContainsKey((int)dmVals[dmKey]))
                    {
                        strVal = dmData.PatternDisplay[(int)dmVals[dmKey]];
                    }
                    else
                    {
                        // Not an exact pattern key, so the DM data's own rule picks a pattern id
                        // from the truncated value.
                        int tmpPattern = (int)dmVals[dmKey];
                        // A result of -1 means no pattern matches, and the number is shown with
                        // its configured number of decimals.
                        var patternID = dmData.ConvertValueToPatternDisplayID(tmpPattern);
                        if (patternID == -1)
                        {
                            strVal = StrConverter.ConvertToFloatString(dmVals[dmKey], dmData.NumberOfDecimals);
                        }
                        else
                        {
                            strVal = dmData.PatternDisplay[patternID];
                            // A "#__VAR" pattern entry means the raw number is shown in place of
                            // text.
                            if (strVal.Equals("#__VAR"))
                                strVal = StrConverter.ConvertToFloatString(dmVals[dmKey], dmData.NumberOfDecimals);
                        }
                    }
                }
                else
                {
                    strVal = StrConverter.ConvertToFloatString(dmVals[dmKey], dmData.NumberOfDecimals);
                }

                if (!dmData.ShortName.Equals(""))
                {
                    // Example: ID 12, short name "RPM", value 1500 with zero decimals and unit
                    // "rpm" gives "12\tRPM\t1500\trpm\r\n".
                    resultStr = dmData.ID + "\t" + dmData.ShortName + "\t" + strVal + "\t" + dmData.Unit + "\r\n";
                }
                else
                {
                    resultStr = dmData.ID + "\t" + dmData.Name + "\t" + strVal + "\t" + dmData.Unit + "\r\n";
                }
                resultStrs.Add(resultStr);
            }

            return resultStrs;
        }

        /// <summary>
        /// Synchronized getter for the DM helper. Null until a table loader has run.
        /// </summary>
        public DmIcmDBHelper DmIcmDBHelper
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            get { return dmIcmDBHelper; }
        }

        /// <summary>
        /// When a default order list exists, the ids it lists come first in that order, then the
        /// remaining ids in the unpacker's order. Each call rebuilds and returns the same shared
        /// list.
        /// </summary>
        public List<int> AllEcuLvIds
        {
            get
            {
                // Takes the ordered path only when the default order list has entries.
                if (lvDataDefaultIdList != null && lvDataDefaultIdList.Count > 0)
                {
                    // ToList makes a separate list, so the Remove calls below do not touch the
                    // unpacker's data.
                    var allids = VdiUnpacker.AllDmIDValues.Values.ToList();
                    allEcuLvIds.Clear();
                    foreach (int lvId in lvDataDefaultIdList)
                    {
                        if (allids.Contains(lvId))
                        {
                            allEcuLvIds.Add(lvId);
                            // Remove takes out only the first match, so the second loop adds just
                            // the ids not yet placed. Example: unpacker ids [5, 7, 9] and default
                            // order [9, 5, 3] give [9, 5, 7].
                            allids.Remove(lvId);
                        }
                    }

                    foreach (int tmpId in allids)
                        allEcuLvIds.Add(tmpId);

                }
                else
                {
                    // This replaces the cached list with a new one, so a caller still holding the
                    // old list does not see later changes.
                    allEcuLvIds = VdiUnpacker.AllDmIDValues.Values.ToList();
                }
                return allEcuLvIds;
            }
        }

        /// <summary>
        /// Groups the result by the order of the ECUs in the filter, and within each ECU by
        /// DisplayOrder. Only ids the unpacker reports are kept.
        /// </summary>
        public List<int> AllEcuLvIdsFilterByEcuIdList(List<uint> filterEcuIdList)
        {
            List<int> resultLvIdsList = new List<int>();
            // Reading AllEcuLvIds here also rebuilds the shared allEcuLvIds list.
            List<int> tmpAllIcmdbIds = this.AllEcuLvIds;
            // Reads the DM table through StateMachine.DataModel instead of this instance, so it
            // uses whichever model StateMachine holds.
            var dmDatas = StateMachine.DataModel.DmIcmDBHelper.DmValues.Values;
            foreach (var filterEcuId in filterEcuIdList)
            {
                // The query is deferred, so Count() and the foreach each run the filter over all
                // DM entries again.
                var tmpEcuIds = dmDatas.Where(x => x.EcuID==filterEcuId);
                // OrderBy is stable, so entries with the same DisplayOrder keep their table order.
                if (tmpEcuIds.Count() > 0)
                    tmpEcuIds = tmpEcuIds.OrderBy(x => x.DisplayOrder);
                
                foreach (var ecuId in tmpEcuIds)
                {
                    // If the filter lists the same ECU twice, its ids are added twice.
                    if (tmpAllIcmdbIds.Contains((int)ecuId.ID))
                        resultLvIdsList.Add((int)ecuId.ID);
                    else
                        continue;
                }
            }

            return resultLvIdsList;
        }
        /// <summary>
        /// Keyed by LV id, with each ECU's entries in table order and no sorting. An ECU repeated
        /// in the filter makes Add throw on the duplicate key.
        /// </summary>
        public Dictionary<int, DmData> AllEcuDmDatasFilterByEcuIdList(List<uint> filterEcuIdList)
        {
            Dictionary<int, DmData> resultLvIdsDict = new Dictionary<int, DmData>();
            List<int> tmpAllIcmdbIds = this.AllEcuLvIds;
            var dmDatas = StateMachine.DataModel.DmIcmDBHelper.DmValues.Values.ToList();
            
            foreach (var filterEcuId in filterEcuIdList)
            {
                var tmpEcuIds = dmDatas.Where(x => x.EcuID == filterEcuId);

                foreach (var ecuId in tmpEcuIds)
                {
                    if (tmpAllIcmdbIds.Contains((int)ecuId.ID))
                        resultLvIdsDict.Add((int)ecuId.ID, ecuId.Clone() as DmData);
                    else
                        continue;
                }
            }

            return resultLvIdsDict;
        }

        /// <summary>
        /// Synchronized read of the unpacker, then the unpacker's full gauge list, or null before
        /// loading.
        /// </summary>
        public List<DmData> AllLvDatasForGauge
        {
            get
            {
                if (VdiUnpacker == null)
                {
                    return null;
                }

                return VdiUnpacker.AllLvDatasForGauge;
            }
        }

        /// <summary>
        /// Like AllLvDatasForGauge, but returns the unpacker's list for the currently selected ids.
        /// </summary>
        public List<DmData> CurrentLvDatasForGauge
        {
            get
            {
                if (VdiUnpacker == null)
                {
                    return null;
                }

                return VdiUnpacker.CurrentLvDatasForGauge;
            }
        }

        public List<string> AllEcuLvNames
        {
            get
            {
                // Reading AllEcuLvIds first means the names follow its default-order rules.
                var tempAllIds = this.AllEcuLvIds;
                // Reads the DM helper field directly, so this throws before loading.
                var tempDtcDataValue = dmIcmDBHelper.DmValues;
                if (tempAllIds == null || tempDtcDataValue == null)
                {
                    return null;
                }
                // The result is a shared field that is cleared on each call, so a list returned
                // earlier is emptied by the next call.
                allEcuLvNameList.Clear();
                foreach (var lvId in tempAllIds)
                {
                    if (tempDtcDataValue.ContainsKey(lvId))
                    {
                        allEcuLvNameList.Add(tempDtcDataValue[lvId].Name);
                    }
                }
                return allEcuLvNameList;
            }
        }

        /// <summary>
        /// Names follow the order of the ECU filter and DisplayOrder. This method shares
        /// allEcuLvNameList with AllEcuLvNames, so a call to either empties the other's earlier
        /// result.
        /// </summary>
        public List<string> AllEcuLvNamesFilterByEcuIdList(List<uint> filterEcuIdList)
        {
            var tempAllIds = AllEcuLvIdsFilterByEcuIdList(filterEcuIdList);
            var tempDtcDataValue = dmIcmDBHelper.DmValues;
            if (tempAllIds == null || tempDtcDataValue == null)
            {
                return null;
            }

            allEcuLvNameList.Clear();
            foreach (var lvId in tempAllIds)
            {
                if (tempDtcDataValue.ContainsKey(lvId))
                {
                    allEcuLvNameList.Add(tempDtcDataValue[lvId].Name);
                }
            }
            return allEcuLvNameList;
        }

        /// <summary>
        /// Private synchronized shortcut to the DM table dictionary itself.
        /// </summary>
        Dictionary<int, DmData> AllDmDatasInIcmDB
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            get { return dmIcmDBHelper.DmValues; }
        }

        /// <summary>
        /// Maps each id reported by the unpacker to its DM name, skipping ids with no DM
        /// definition.
        /// </summary>
        public Dictionary<int, string> AllEcuLvNamesDict
        {
            get
            {
                // Direct field read with no null check, so this throws before loading.
                var tempAllIds = vdiUnpacker.AllDmIDValues;
                var tempDmDataValue = dmIcmDBHelper.DmValues;
                if (tempAllIds == null || tempDmDataValue == null)
                {
                    return null;
                }

                allEcuNameDict.Clear();
                foreach (var lvId in tempAllIds.Values)
                {
                    if (tempDmDataValue.ContainsKey(lvId))
                    {
                        // Add throws if the unpacker reports the same id twice, because values are
                        // not unique keys.
                        allEcuNameDict.Add(lvId, tempDmDataValue[lvId].Name);
                    }
                }
                return allEcuNameDict;
            }
        }

        /// <summary>
        /// Builds its names from the cloned DmData entries, limited to the filtered ECUs. It clears
        /// the same allEcuNameDict that AllEcuLvNamesDict fills.
        /// </summary>
        public Dictionary<int, string> AllEcuLvNamesDictByEcuIdList(List<uint> filterEcuIdList)
        {
            var tempAllIds = vdiUnpacker.AllDmIDValues;
            var tempDmDataValue = AllEcuDmDatasFilterByEcuIdList(filterEcuIdList);
            if (tempAllIds == null || tempDmDataValue == null)
            {
                return null;
            }

            allEcuNameDict.Clear();
            foreach (var lvId in tempAllIds.Values)
            {
                if (tempDmDataValue.ContainsKey(lvId))
                {
                    allEcuNameDict.Add(lvId, tempDmDataValue[lvId].Name);
                }
            }
            return allEcuNameDict;
        }

        /// <summary>
        /// Example: a name map of {3: "RPM", 8: "Speed"} with items ["Speed", "Foo"] returns [8],
        /// because "Foo" has no id.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public List<int> AllEcuLvIdsByNames(List<string> items)
        {
            // Returns the shared lvIds list, which the next call clears, so callers must copy it
            // before keeping it.
            lvIds.Clear();
            if (items == null || items.Count <= 0)
                return lvIds;

            var namesDict = AllEcuLvNamesDict;
            // This checks the shared field, which the call above has just filled; namesDict is the
            // same object.
            if (allEcuNameDict.Count <= 0)
                return lvIds;

            foreach (var item in items)
            {
                // The first id whose name matches is used. Duplicate names resolve to one id, and
                // 0 means not found, so an id of 0 is never returned.
                int lvId = namesDict.FirstOrDefault(x => x.Value == item).Key;
                if (lvId != 0)
                    lvIds.Add(lvId);
            }
            return lvIds;
        }

        /// <summary>
        /// Same lookup as the single-argument overload, but it searches only the names of the ECUs
        /// in currentEcuIdList. Both overloads share lvIds and allEcuNameDict.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public List<int> AllEcuLvIdsByNames(List<string> items, List<uint> currentEcuIdList)
        {
            lvIds.Clear();
            if (items == null || items.Count <= 0 || currentEcuIdList == null)
                return lvIds;

            // A repeated ECU id in currentEcuIdList makes the filtered dictionary build throw on a
            // duplicate key.
            var namesDict = AllEcuLvNamesDictByEcuIdList(currentEcuIdList);
            if (allEcuNameDict.Count <= 0)
                return lvIds;

            foreach (var item in items)
            {
                int lvId = namesDict.FirstOrDefault(x => x.Value == item).Key;
                if (lvId != 0)
                    lvIds.Add(lvId);
            }
            return lvIds;
        }
        #endregion

        #region VIN API
        /// <summary>
        /// Synchronized access to the VIN table unpacker, or null before loading.
        /// </summary>
        public CaldaRel.Data.Unpacker.MotorVinUnpacker VinIcmUnpacker { [MethodImpl(MethodImplOptions.Synchronized)]get { return motorVinUnpacker; } }

        /// <summary>
        /// Standard values keyed by string, taken from the DM helper. Null before loading.
        /// </summary>
        public Dictionary<string, StandardValueData> IcmDbStandardValuesDict
        {
            get
            {
                if (dmIcmDBHelper == null)
                    return null;

                return dmIcmDBHelper.StandardValuesDict;
            }
        }

        /// <summary>
        /// The same standard values as a list, or null before loading.
        /// </summary>
        public List<StandardValueData> IcmDbStandardValues
        {
            get
            {
                if (dmIcmDBHelper == null)
                {
                    return null;
                }

                return dmIcmDBHelper.StandardValues;
            }
        }

        #region Load IcmDB   
        /// <summary>
        /// Reads config.ini from the external IcmDB (or customer) folder into the static Amq,
        /// Youtube and Db fields. Any failure is ignored, and the fields then keep their previous values.
        /// </summary>
        public void InitCustomIniFile()
        {
            try
            {
                // This folder is used unless a customer manager gives its own folder.
                string tmpIcmDbDirPath = "IcmDB";
                if (CustomerManager != null)
                { tmpIcmDbDirPath = CustomerManager.IcmDbDirPath; }

                // The file is read from "<external storage root>/<folder>/config.ini".
                var customIniFileSettingMgr = new CustomIniFileSettingManager(string.Format("" + SDCard.AbsolutePath + "/" + tmpIcmDbDirPath + "/config.ini"));
                // These are static, so every DataModel instance sees the values read here. The
                // video id comes straight from the ini and is not derived from the URI.
                ExternalAmqUrl = customIniFileSettingMgr.ExternalAmqUrl;
                ExternalAmqDestination = customIniFileSettingMgr.ExternalAmqDestination;
                ExternalYoutubeVideoUri = customIniFileSettingMgr.ExternalYoutubeVideoUri;
                ExternalYoutubeVideoId = customIniFileSettingMgr.ExternalYoutubeVideoId;
                ExternalDbHost = customIniFileSettingMgr.ExternalDbHost;
                ExternalDbUser = customIniFileSettingMgr.ExternalDbUser;
                ExternalDbPass = customIniFileSettingMgr.ExternalDbPass;
            }
            catch (System.Exception ex)
            {
            }
        }

        /// <summary>
        /// Returns the "v" query parameter, or null for a null, unparsable or relative URI.
        /// </summary>
        public static string ExtractYoutubeVideoIdFromUri(string uriString)
        {
            // A null input returns null without building a Uri.
            if (uriString == null)
            {
                return null;
            }

            try
            {
                // System.Uri throws on a relative or malformed string, and the catch turns that
                // into null.
                var uri = new System.Uri(uriString);
                var queryValues = HttpUtility.ParseQueryString(uri.Query);
                // The indexer returns null when the query has no v key. Example: a query of
                // ?v=abc&t=5 gives abc.
                var v = queryValues["v"];
                return v;
            }
            catch (System.Exception ex)
            {
                return null;
            }
        }


        /// <summary>
        /// Static settings from config.ini. Each stays null until InitCustomIniFile assigns it.
        /// </summary>
        public static string ExternalAmqUrl = null;
        public static string ExternalAmqDestination = null;

        public static string ExternalYoutubeVideoUri = null;
        public static string ExternalYoutubeVideoId = null;

        public static string ExternalDbHost = null;
        public static string ExternalDbUser = null;
        public static string ExternalDbPass = null;

        /// <summary>
        /// The ini settings are read before the databases are loaded, and both use CustomerManager,
        /// which must be set first.
        /// </summary>
        public void CreateIcmDB()
        {
                // Runs first so the ini settings exist before any table loads.
                InitCustomIniFile();
                // Exceptions from the DM, VIN, DTC and ECU-info loads are not caught here, so they
                // reach the caller.
                InitIcmDbWithExternalFile();
        }

        /// <summary>
        /// A null activity leaves spf null and the locale empty, but InitDemoBinFile then
        /// dereferences mActivity, so an activity is required in practice.
        /// </summary>
        public DataModel(Android.App.Activity activity)
        {
            // Kept for asset access by every loader and by InitDemoBinFile.
            mActivity = activity;
            if (mActivity != null)
            {
                // Both the preferences wrapper and the locale come from the activity, so with a
                // null activity they keep their defaults.
                spf = new IPESharedPreferencesExtractor(mActivity);
                mAppLocale = mActivity.Resources.Configuration.Locale;
                // The three-letter country code from the activity's locale becomes the language
                // key passed to every helper.
                mAppIso3CountryStr = mAppLocale.ISO3Country;
            }
            // The demo bin loads at construction, before any table, so demo data exists even when
            // the tables are never loaded.
            InitDemoBinFile();
            // Created last, so Latitude and Longitude are usable once the constructor returns.
            gps = new LocationManager();
        }

        private void CreateIcmDBDir()
        {
            // Builds the folder object from icmdbPath only when none is cached yet.
            if (icmdbDir == null)
            {
                icmdbDir = new Java.IO.File(SDCard, icmdbPath);
            }

            if (!icmdbDir.Exists())
            {
                // Creates the folder and any missing parents. The result of Mkdirs is ignored.
                icmdbDir.Mkdirs();
            }
        }

        /// <summary>
        /// Passing dbPath overwrites the shared icmdbPath field, but the directory and file objects
        /// are only built while they are still null.
        /// </summary>
        private bool IsDmIcmdbFileExist(string dbPath = null)
        {
            bool isExist = false;

            // A non-null argument changes the shared icmdbPath, which later File builds also read.
            if (dbPath != null)
                icmdbPath = dbPath;

            if (icmdbDir == null)
            {
                icmdbDir = new Java.IO.File(SDCard, icmdbPath);
            }

            if (icmdbDmPath == null)
            {
                icmdbDmPath = new Java.IO.File(icmdbDir, DM_DB_FileName);
            }

            // True only if the DM file exists in the cached folder now. A missing file returns
            // false and the caller falls back to assets.
            if (icmdbDmPath.Exists())
            {
                isExist = true;
            }

            return isExist;
        }

        /// <summary>
        /// Same caching pattern as IsDmIcmdbFileExist, with its own cached DTC File.
        /// </summary>
        private bool IsDtcIcmdbFileExist(string dbPath = null)
        {
            bool isExist = false;

            if (dbPath != null)
                icmdbPath = dbPath;

            if (icmdbDir == null)
            {
                icmdbDir = new Java.IO.File(SDCard, icmdbPath);
            }

            if (icmdbDtcPath == null)
            {
                icmdbDtcPath = new Java.IO.File(icmdbDir, DTC_DB_FileName);
            }

            if (icmdbDtcPath.Exists())
            {
                isExist = true;
            }

            return isExist;
        }

        /// <summary>
        /// Same caching pattern, for the VIN table file.
        /// </summary>
        private bool IsVinIcmdbFileExist(string dbPath = null)
        {
            bool isExist = false;

            if (dbPath != null)
                icmdbPath = dbPath;

            if (icmdbDir == null)
            {
                icmdbDir = new Java.IO.File(SDCard, icmdbPath);
            }

            if (icmdbVinPath == null)
            {
                icmdbVinPath = new Java.IO.File(icmdbDir, VIN_DB_FileName);
            }

            if (icmdbVinPath.Exists())
            {
                isExist = true;
            }

            return isExist;
        }

        /// <summary>
        /// Same caching pattern, for the icon table file.
        /// </summary>
        private bool IsDmIconIcmdbFileExist(string dbPath = null)
        {
            bool isExist = false;

            if (dbPath != null)
                icmdbPath = dbPath;

            if (icmdbDir == null)
            {
                icmdbDir = new Java.IO.File(SDCard, icmdbPath);
            }

            if (icmdbDmIconPath == null)
            {
                icmdbDmIconPath = new Java.IO.File(icmdbDir, DM_ICON_DB_FileName);
            }

            if (icmdbDmIconPath.Exists())
            {
                isExist = true;
            }

            return isExist;
        }

        /// <summary>
        /// Same caching pattern, for the ECU info table file.
        /// </summary>
        private bool IsEcuInfoIcmdbFileExist(string dbPath = null)
        {
            bool isExist = false;

            if (dbPath != null)
                icmdbPath = dbPath;

            if (icmdbDir == null)
            {
                icmdbDir = new Java.IO.File(SDCard, icmdbPath);
            }

            if (icmdbEcuInfoPath == null)
            {
                icmdbEcuInfoPath = new Java.IO.File(icmdbDir, ECU_INFO_DB_FileName);
            }

            if (icmdbEcuInfoPath.Exists())
            {
                isExist = true;
            }

            return isExist;
        }

        /// <summary>
        /// Returns the file under the current icmdbDir, or null if it does not exist. Nothing is
        /// cached, unlike the per-database checks above.
        /// </summary>
        private Java.IO.File IsExternalIcmdbFileExist(string fileName)
        {
            // A fresh File is built on each call, so a file added to the folder later is found on
            // the next call.
            Java.IO.File isExternalFileExist = null;

            if (icmdbDir == null)
            {
                icmdbDir = new Java.IO.File(SDCard, icmdbPath);
            }

            if (isExternalFileExist == null)
            {
                isExternalFileExist = new Java.IO.File(icmdbDir, fileName);
            }

            // Null tells the caller to use the asset copy instead.
            if (!isExternalFileExist.Exists())
            {
                return null;
            }

            return isExternalFileExist;
        }

        /// <summary>
        /// Always returns false, whether or not the directory was created.
        /// </summary>
        private bool CheckIcmDBDirExistAndCreate()
        {
            bool isCreateDir = false;


            if (icmdbDir == null)
            {
                icmdbDir = new Java.IO.File(SDCard, icmdbPath);
            }

            // CreateIcmDBDir builds the same File when it is missing and then creates the folder
            // on disk.
            CreateIcmDBDir();

            return isCreateDir;
        }

        /// <summary>
        /// Loads every database from the bundled assets only, with no external override. The
        /// multi-language, pattern and icon tables are optional; a missing DM, VIN, DTC or ECU-info
        /// asset throws.
        /// </summary>
        void InitIcmDB()
        {
            System.IO.Stream ioStream = null;
            string icmdbFilePathInAssets = null;

            // Each optional table has its own try, so one failed table does not stop the rest. A
            // failed table leaves its field at its earlier value.
            try
            {
                icmdbFilePathInAssets = "IcmDB/" + PATTERN_MULTILANG_FileName;
                ioStream = this.mActivity.Assets.Open(icmdbFilePathInAssets);
                patternMultiLangIcmDBHelper = new MultiLangIcmDBHelper(ioStream,
                                                        "file:///android.assets/" + icmdbFilePathInAssets,
                                                        MultiLangTypeForIcmDB.Pattern,
                                                        this.mAppIso3CountryStr,
                                                            System.Text.Encoding.Unicode);
            }
            catch (System.Exception)
            {
            }

            try
            {
                icmdbFilePathInAssets = "IcmDB/" + LV_MULTILANG_FileName;
                ioStream = this.mActivity.Assets.Open(icmdbFilePathInAssets);
                lvMultiLangIcmDBHelper = new MultiLangIcmDBHelper(ioStream,
                                                        "file:///android.assets/" + icmdbFilePathInAssets,
                                                        MultiLangTypeForIcmDB.Lv,
                                                        this.mAppIso3CountryStr,
                                                            System.Text.Encoding.Unicode);
            }
            catch (System.Exception)
            {
            }

            try
            {
                icmdbFilePathInAssets = "IcmDB/" + DTC_MULTILANG_FileName;
                ioStream = this.mActivity.Assets.Open(icmdbFilePathInAssets);
                dtcMultiLangIcmDBHelper = new MultiLangIcmDBHelper(ioStream,
                                                        "file:///android.assets/" + icmdbFilePathInAssets,
                                                        MultiLangTypeForIcmDB.Dtc,
                                                        this.mAppIso3CountryStr,
                                                            System.Text.Encoding.Unicode);
            }
            catch (System.Exception)
            {
            }

            try
            {
                icmdbFilePathInAssets = "IcmDB/" + ECU_INFO_MULTILANG_FileName;
                ioStream = this.mActivity.Assets.Open(icmdbFilePathInAssets);
                ecuInfoMultiLangIcmDBHelper = new MultiLangIcmDBHelper(ioStream,
                                                        "file:///android.assets/" + icmdbFilePathInAssets,
                                                        MultiLangTypeForIcmDB.EcuInfo,
                                                        this.mAppIso3CountryStr,
                                                            System.Text.Encoding.Unicode);
            }
            catch (System.Exception)
            {
            }

            try
            {
                icmdbFilePathInAssets = "IcmDB/" + VIN_INFO_MULTILANG_FileName;
                ioStream = this.mActivity.Assets.Open(icmdbFilePathInAssets);
                vinInfoMultiLangIcmDBHelper = new MultiLangIcmDBHelper(ioStream,
                                                        "file:///android.assets/" + icmdbFilePathInAssets,
                                                        MultiLangTypeForIcmDB.VIN,
                                                        this.mAppIso3CountryStr,
                                                            System.Text.Encoding.Unicode);
            }
            catch (System.Exception)
            {
            }

            // From here on the tables have no try, so a missing DM, VIN, DTC or ECU-info asset
            // throws out of this method.
            icmdbFilePathInAssets = "IcmDB/" + DM_DB_FileName;
            ioStream = this.mActivity.Assets.Open(icmdbFilePathInAssets);
            // Receives the LV and pattern multi-language helpers loaded above, which may be null.
            dmIcmDBHelper = new DmIcmDBHelper(ioStream,
                                                    "file:///android.assets/" + icmdbFilePathInAssets,
                                                    this.mAppIso3CountryStr,
                                                        System.Text.Encoding.Unicode,
                                                        lvMultiLangIcmDBHelper,
                                                        patternMultiLangIcmDBHelper);

            icmdbFilePathInAssets = "IcmDB/" + VIN_DB_FileName;
            ioStream = this.mActivity.Assets.Open(icmdbFilePathInAssets);
            motorVinUnpacker = new CaldaRel.Data.Unpacker.MotorVinUnpacker(ioStream,
                                                                        "file:///android.assets/" + icmdbFilePathInAssets,
                                                                        this.mAppIso3CountryStr,
                                                                        System.Text.Encoding.Unicode,
                                                                        vinInfoMultiLangIcmDBHelper);
            // Built on the DM helper just created, so it must come after it.
            vdiUnpacker = new CaldaRel.Data.Unpacker.BleVdiDataUnpacker(dmIcmDBHelper);

            icmdbFilePathInAssets = "IcmDB/" + DTC_DB_FileName;
            ioStream = this.mActivity.Assets.Open(icmdbFilePathInAssets);
            dtcUnpacker = new CaldaRel.Data.Unpacker.MotorDtcDataUnpacker(ioStream,
                                                                        "file:///android.assets/" + icmdbFilePathInAssets,
                                                                        this.mAppIso3CountryStr,
                                                                        System.Text.Encoding.Unicode,
                                                                        dtcMultiLangIcmDBHelper);

            try
            {
                icmdbFilePathInAssets = "IcmDB/" + DM_ICON_DB_FileName;
                ioStream = this.mActivity.Assets.Open(icmdbFilePathInAssets);
                dmIconIcmDBHelper = new DmIconIcmDBHelper(ioStream,
                                                        "file:///android.assets/" + icmdbFilePathInAssets,
                                                        this.mAppIso3CountryStr,
                                                            System.Text.Encoding.Unicode);
            }
            catch (System.Exception ex)
            {
                // A missing icon table is only logged, and dmIconIcmDBHelper keeps its earlier
                // value.
                System.Console.WriteLine(ex.StackTrace);
                System.Console.WriteLine("NO DM_ICON ICMDB.");
            }

            icmdbFilePathInAssets = "IcmDB/" + ECU_INFO_DB_FileName;
            ioStream = this.mActivity.Assets.Open(icmdbFilePathInAssets);
            // Null is passed for the multi-language helper here, while the external loader passes
            // ecuInfoMultiLangIcmDBHelper.
            ecuInfoIcmDBHelper = new EcuInfoIcmDBHelper(ioStream,
                                                        "file:///android.assets/" + icmdbFilePathInAssets,
                                                        this.mAppIso3CountryStr,
                                                            System.Text.Encoding.Unicode,
                                                            null);
        }

        /// <summary>
        /// Each database is read from the external IcmDB folder when present, otherwise from
        /// assets. The order matters: the multi-language helpers must exist before the DM, VIN, DTC
        /// and ECU-info helpers that take them.
        /// </summary>
        void InitIcmDbWithExternalFile()
        {

            // One stream variable is reused for each table in turn, and each helper receives the
            // stream that was open when it was built.
            System.IO.Stream ioStream = null;
            string iIcmdbFilePathInAssets = null;

            // Empty unless a customer manager is set, so asset paths then sit at the asset root
            // without the IcmDB prefix.
            string customerStr = "";
            if (CustomerManager != null)
            {
                // A customer manager redirects both the external folder and the asset prefix. The
                // folder name is set before any existence check, so the checks below build their
                // paths from it.
                icmdbPath = CustomerManager.IcmDbDirPath;
                customerStr = icmdbPath + "/";
            }

            //Setting instance without thread-lock, be careful to use.
            try
            {
                //Determine to use local DB file or not
                iIcmdbFilePathInAssets = customerStr + PATTERN_MULTILANG_FileName;
                // The external file is checked in whatever folder icmdbDir points to. If icmdbDir
                // was built on an earlier run, it keeps that folder.
                var IsExternalFileExist = IsExternalIcmdbFileExist(PATTERN_MULTILANG_FileName);
                if (IsExternalFileExist != null)
                {
                    // The external file opens with FileMode.Open alone, which asks for read and
                    // write access. The DM table below asks for read only.
                    ioStream = new System.IO.FileStream(IsExternalFileExist.ToString(), System.IO.FileMode.Open);
                }
                else
                {
                    try
                    {
                        // Without a customer manager this opens the name at the asset root, since
                        // the prefix is empty.
                        ioStream = this.mActivity.Assets.Open(iIcmdbFilePathInAssets);
                    }
                    catch (System.Exception ex)
                    {
                        // Fallback when the customer folder's asset is missing: switch back to the
                        // default IcmDB folder. This also changes icmdbPath and icmdbDir for every
                        // file loaded after this point.
                        icmdbPath = "IcmDB";
                        customerStr = icmdbPath + "/";
                        // Rebuilding icmdbDir here redirects every external check after this point
                        // to the default folder.
                        icmdbDir = new Java.IO.File(SDCard, icmdbPath);
                        iIcmdbFilePathInAssets = customerStr + PATTERN_MULTILANG_FileName;

                        iIcmdbFilePathInAssets = customerStr + PATTERN_MULTILANG_FileName;
                        IsExternalFileExist = IsExternalIcmdbFileExist(PATTERN_MULTILANG_FileName);
                        if (IsExternalFileExist != null)
                        {
                            ioStream = new System.IO.FileStream(IsExternalFileExist.ToString(), System.IO.FileMode.Open);
                        }
                        else
                        {
                            // Null here makes the step below reopen the asset under the default
                            // prefix.
                            ioStream = null;
                            System.Console.WriteLine("{0} file not in the app.", iIcmdbFilePathInAssets);
                            System.Console.WriteLine(ex.StackTrace);
                        }
                    }
                }

                // If the default external file is also missing, this reopens the asset with the
                // default path. An exception here is swallowed by the outer catch, and the pattern
                // helper is then left unset.
                if (ioStream == null)
                {
                    // Opens the asset under the default IcmDB prefix when the fallback ran.
                    ioStream = this.mActivity.Assets.Open(iIcmdbFilePathInAssets);
                }

                // The path string is passed as an asset URI even when the stream came from an
                // external file.
                patternMultiLangIcmDBHelper = new MultiLangIcmDBHelper(ioStream,
                                                        "file:///android.assets/" + iIcmdbFilePathInAssets,
                                                        MultiLangTypeForIcmDB.Pattern,
                                                        this.mAppIso3CountryStr,
                                                            System.Text.Encoding.Unicode);
            }
            catch (System.Exception ex)
            {
            }

            // This and the following multi-language loads have no fallback of their own. A missing
            // file and asset just leave the helper at its earlier value.
            try
            {
                iIcmdbFilePathInAssets = customerStr + LV_MULTILANG_FileName;
                // Uses customerStr, which the pattern fallback may have reset to the default
                // folder.
                var IsExternalFileExist = IsExternalIcmdbFileExist(LV_MULTILANG_FileName);
                if (IsExternalFileExist != null)
                {
                    ioStream = new System.IO.FileStream(IsExternalFileExist.ToString(), System.IO.FileMode.Open);
                }
                else
                {
                    ioStream = this.mActivity.Assets.Open(iIcmdbFilePathInAssets);
                }
                lvMultiLangIcmDBHelper = new MultiLangIcmDBHelper(ioStream,
                                                        "file:///android.assets/" + iIcmdbFilePathInAssets,
                                                        MultiLangTypeForIcmDB.Lv,
                                                        this.mAppIso3CountryStr,
                                                            System.Text.Encoding.Unicode);
            }
            catch (System.Exception ex)
            {

            }

            try
            {
                iIcmdbFilePathInAssets = customerStr + DTC_MULTILANG_FileName;
                var IsExternalFileExist = IsExternalIcmdbFileExist(DTC_MULTILANG_FileName);
                if (IsExternalFileExist != null)
                {
                    ioStream = new System.IO.FileStream(IsExternalFileExist.ToString(), System.IO.FileMode.Open);
                }
                else
                {
                    ioStream = this.mActivity.Assets.Open(iIcmdbFilePathInAssets);
                }



                dtcMultiLangIcmDBHelper = new MultiLangIcmDBHelper(ioStream,
                                                        "file:///android.assets/" + iIcmdbFilePathInAssets,
                                                        MultiLangTypeForIcmDB.Dtc,
                                                        this.mAppIso3CountryStr,
                                                            System.Text.Encoding.Unicode);
            }
            catch (System.Exception ex)
            {

            }

            try
            {
                iIcmdbFilePathInAssets = customerStr + ECU_INFO_MULTILANG_FileName;
                var IsExternalFileExist = IsExternalIcmdbFileExist(ECU_INFO_MULTILANG_FileName);
                if (IsExternalFileExist != null)
                {
                    ioStream = new System.IO.FileStream(IsExternalFileExist.ToString(), System.IO.FileMode.Open);
                }
                else
                {
                    ioStream = this.mActivity.Assets.Open(iIcmdbFilePathInAssets);
                }
                ecuInfoMultiLangIcmDBHelper = new MultiLangIcmDBHelper(ioStream,
                                                        "file:///android.assets/" + iIcmdbFilePathInAssets,
                                                        MultiLangTypeForIcmDB.EcuInfo,
                                                        this.mAppIso3CountryStr,
                                                            System.Text.Encoding.Unicode);
            }
            catch (System.Exception ex)
            {

            }

            try
            {
                iIcmdbFilePathInAssets = customerStr + VIN_INFO_MULTILANG_FileName;
                var IsExternalFileExist = IsExternalIcmdbFileExist(VIN_INFO_MULTILANG_FileName);
                if (IsExternalFileExist != null)
                {
                    ioStream = new System.IO.FileStream(IsExternalFileExist.ToString(), System.IO.FileMode.Open);
                }
                else
                {
                    ioStream = this.mActivity.Assets.Open(iIcmdbFilePathInAssets);
                }
                vinInfoMultiLangIcmDBHelper = new MultiLangIcmDBHelper(ioStream,
                                                        "file:///android.assets/" + iIcmdbFilePathInAssets,
                                                        MultiLangTypeForIcmDB.VIN,
                                                        this.mAppIso3CountryStr,
                                                            System.Text.Encoding.Unicode);
            }
            catch (System.Exception ex)
            {

            }

            // From here on failures are not caught, so a DM table missing both externally and in
            // assets throws to the caller.
            iIcmdbFilePathInAssets = customerStr + DM_DB_FileName;
            // The Is*IcmdbFileExist helpers cache their File objects on first use, so once a path
            // is built it is not rebuilt if icmdbPath changes later.
            if (IsDmIcmdbFileExist())
            {
                // The DM table is the only one opened with read-only access.
                ioStream = new System.IO.FileStream(this.icmdbDmPath.ToString(), System.IO.FileMode.Open, System.IO.FileAccess.Read);
            }
            else
            {
                ioStream = this.mActivity.Assets.Open(iIcmdbFilePathInAssets);
            }

            // The multi-language helpers above may still be null if their files failed to load;
            // they are passed as they are. Failures in the DM, VIN, DTC and ECU-info loads are not
            // caught and propagate out of CreateIcmDB.
            dmIcmDBHelper = new DmIcmDBHelper(ioStream,
                                                    "file:///android.assets/" + iIcmdbFilePathInAssets,
                                                    this.mAppIso3CountryStr,
                                                        System.Text.Encoding.Unicode,
                                                        lvMultiLangIcmDBHelper,
                                                        patternMultiLangIcmDBHelper);

            iIcmdbFilePathInAssets = customerStr + VIN_DB_FileName;
            // The first call of this helper caches the VIN File under the folder that icmdbDir
            // points to at that moment.
            if (IsVinIcmdbFileExist())
            {
                ioStream = new System.IO.FileStream(this.icmdbVinPath.ToString(), System.IO.FileMode.Open);
            }
            else
            {
                ioStream = this.mActivity.Assets.Open(iIcmdbFilePathInAssets);
            }
            //Motor version
            motorVinUnpacker = new CaldaRel.Data.Unpacker.MotorVinUnpacker(ioStream,
                                                                        "file:///android.assets/" + iIcmdbFilePathInAssets,
                                                                        this.mAppIso3CountryStr,
                                                                        System.Text.Encoding.Unicode,
                                                                        vinInfoMultiLangIcmDBHelper);
            // The live-data unpacker is built on the DM helper, so it must come after
            // dmIcmDBHelper is assigned.
            vdiUnpacker = new CaldaRel.Data.Unpacker.BleVdiDataUnpacker(dmIcmDBHelper);

            iIcmdbFilePathInAssets = customerStr + DTC_DB_FileName;
            // The external DTC file is preferred over the asset when it exists.
            if (IsDtcIcmdbFileExist())
            {
                ioStream = new System.IO.FileStream(this.icmdbDtcPath.ToString(), System.IO.FileMode.Open);
            }
            else
            {
                ioStream = this.mActivity.Assets.Open(iIcmdbFilePathInAssets);
            }

            // The DTC unpacker gets the DTC multi-language helper, so its names use the app
            // locale's language.
            dtcUnpacker = new CaldaRel.Data.Unpacker.MotorDtcDataUnpacker(ioStream,
                                                                        "file:///android.assets/" + iIcmdbFilePathInAssets,
                                                                        this.mAppIso3CountryStr,
                                                                        System.Text.Encoding.Unicode,
                                                                        dtcMultiLangIcmDBHelper);


            //DmIconIcmDBHelper - begin
            try
            {
                iIcmdbFilePathInAssets = customerStr + DM_ICON_DB_FileName;
                // The icon table is optional. A failure is logged and the LvIcon_* properties then
                // return null.
                if (IsDmIconIcmdbFileExist())
                {
                    ioStream = new System.IO.FileStream(this.icmdbDmIconPath.ToString(), System.IO.FileMode.Open);
                }
                else
                {
                    ioStream = this.mActivity.Assets.Open(iIcmdbFilePathInAssets);
                }
                dmIconIcmDBHelper = new DmIconIcmDBHelper(ioStream,
                                                        "file:///android.assets/" + iIcmdbFilePathInAssets,
                                                        this.mAppIso3CountryStr,
                                                            System.Text.Encoding.Unicode);
            }
            catch (System.Exception ex)
            {
                System.Console.WriteLine(ex.StackTrace);
                System.Console.WriteLine("NO DM_ICON ICMDB.");
            }
            //DmIconIcmDBHelper - end

            //Create EcuInfoIcmDBHelper to manager Ecu Info - snippets for OBDClient Icmdb OTF upgrade
            iIcmdbFilePathInAssets = customerStr + ECU_INFO_DB_FileName;
            // The ECU info table is required, so a failure to open it propagates.
            if (IsEcuInfoIcmdbFileExist())
            {
                ioStream = new System.IO.FileStream(this.icmdbEcuInfoPath.ToString(), System.IO.FileMode.Open);
            }
            else
            {
                ioStream = this.mActivity.Assets.Open(iIcmdbFilePathInAssets);
            }

            // The done message set after this helper runs is reached only if every uncaught load
            // above succeeded.
            ecuInfoIcmDBHelper = new EcuInfoIcmDBHelper(ioStream,
                                                        "file:///android.assets/" + iIcmdbFilePathInAssets,
                                                        this.mAppIso3CountryStr,
                                                            System.Text.Encoding.Unicode,
                                                            ecuInfoMultiLangIcmDBHelper);

            //Incase IcmDB is updating by UsbIcmDB.exe. Do not remove this line.
            StateMachine.Instance.SetStateMachineDialogMessage(Resource.String.dialog_message_got_icmdb_and_initialize_done);

        }

        /// <summary>
        /// The demo data always comes from the bundled assets, never from external storage.
        /// </summary>
        void InitDemoBinFile()
        {

            // The bin path is fixed under the Bin asset folder and ignores any customer folder.
            string BinFilePathInAssets = "Bin/" + DEMO_BIN_FileName;
            // Assets.Open throws if the bin is missing, which fails the constructor.
            var ioStream = this.mActivity.Assets.Open(BinFilePathInAssets);
            demoBinUnpacker = new DemoBinUnpacker(ioStream);
        }

        #endregion
        #endregion

        #region VIN OBD API
        /// <summary>
        /// The VIN stored by the first DecodeVIN call, or null before any call.
        /// </summary>
        public string VIN
        {
            get { return vin; }
        }

        /// <summary>
        /// Only the first VIN is stored in the vin field. Later calls re-set the decoder, but VIN
        /// keeps its first value.
        /// </summary>
        public void DecodeVIN(string VIN)
        {
            if (vinDecoder == null)
            {
                vin = VIN;
                vinDecoder = new VINDecoder(VIN);
            }
            else
            {
                // Later VINs go to the existing decoder only and do not change the vin field.
                vinDecoder.Setting(VIN);
            }
        }

        #region VIN INFO
        /// <summary>
        /// Synchronized on the instance. Null before the VIN table loads, otherwise the vehicle
        /// name the unpacker reports.
        /// </summary>
        public string VehicleNameValue { [MethodImpl(MethodImplOptions.Synchronized)]get { if (motorVinUnpacker == null) return null; return motorVinUnpacker?.GetVehicleName(); } }

        /// <summary>
        /// Same null handling as VehicleNameValue, returning the unpacker's vehicle id.
        /// </summary>
        public string VehicleIdValue { [MethodImpl(MethodImplOptions.Synchronized)]get { if (motorVinUnpacker == null) return null;  return motorVinUnpacker?.GetVehicleId(); } }

        /// <summary>
        /// Same null handling, returning the manufacturer string.
        /// </summary>
        public string ManufactureValue { [MethodImpl(MethodImplOptions.Synchronized)]get { if (motorVinUnpacker == null) return null; return motorVinUnpacker?.GetManufacture(); } }

        /// <summary>
        /// Same null handling, returning the module code property.
        /// </summary>
        public string ModuleCode { [MethodImpl(MethodImplOptions.Synchronized)]get { if (motorVinUnpacker == null) return null; return motorVinUnpacker?.ModuleCode; } }

        /// <summary>
        /// Stores and returns the array reference itself, under the instance lock.
        /// </summary>
        public byte[] InfoValue { [MethodImpl(MethodImplOptions.Synchronized)]get { return infoValue; } [MethodImpl(MethodImplOptions.Synchronized)]set { infoValue = value; } }

        /// <summary>
        /// Private and not read by other members here. It turns the raw info bytes into text.
        /// </summary>
        string InfoValueString
        {
            get
            {
                if (infoValue == null)
                {
                    return "";
                }
                else
                {
                    try
                    {
                        // The bytes are decoded with the platform default encoding, and a failure
                        // gives an empty string.
                        return System.Text.Encoding.Default.GetString(infoValue);
                    }
                    catch (System.Exception ex)
                    {
                        return "";
                    }
                }
            }
        }

        /// <summary>
        /// Example: stored bytes 45 9C 40 00 are reversed to 00 40 9C 45 and read on a
        /// little-endian device as 5000.0, so FuelConsumption reads 5. With more than 4 bytes the
        /// whole array is reversed, so the float comes from the last 4 original bytes.
        /// </summary>
        public void ConvertInfoValue2FuelConsumption()
        {
            // With no info bytes the stored value becomes 0, so FuelConsumption reads 0.
            if (InfoValue == null)
                fuelConsumption = 0;
            else
            {
                try
                {
                    // This reverses the caller's InfoValue array in place, so calling it twice
                    // reverses the bytes back. On a little-endian device this reads the stored
                    // bytes as a big-endian float.
                    System.Array.Reverse(InfoValue);
                    // ToSingle throws if fewer than 4 bytes remain, and the catch then sets the
                    // value to 0. Only the first 4 bytes are read.
                    fuelConsumption = System.BitConverter.ToSingle(InfoValue, 0);
                }
                catch { fuelConsumption = 0; }
            }
        }

        public float FuelConsumption
        {
            // The stored value is divided by 1000 when read, but the setter stores its input
            // undivided, so setting 5000 reads back as 5.
            get { return fuelConsumption / 1000; }
            set { fuelConsumption = value; }
        }

        /// <summary>
        /// The ValveMode enum value cast to its underlying int.
        /// </summary>
        public int ValveValue
        {
            get { return (int)ValveMode; }
        }
        #endregion
        #endregion

        #region Remote diagnostic
        /// <summary>
        /// Stores the reference as given. Both accessors lock the instance.
        /// </summary>
        public byte[] RemoteDiagRecvValues
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            get { return remoteDiagRecvValues; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set { remoteDiagRecvValues = value; }
        }

        /// <summary>
        /// Reads the remote-diagnostic fragment from StateMachine.UIModel. Returns false when that
        /// fragment does not exist.
        /// </summary>
        public bool IsRemoteDiagnosticStart
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            get
            {
                if (StateMachine.UIModel.remoteDiagFragment == null)
                    return false;

                return StateMachine.UIModel.remoteDiagFragment.IsRemoteDiagnosticStart;
            }
        }

        /// <summary>
        /// Holds whatever list a caller sets. The accessors lock the instance but do not copy.
        /// </summary>
        public List<DtcData> CurrentDtcCodesList
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            get { return currentDtcCodesList; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set { currentDtcCodesList = value; }
        }
        #endregion

        #region ECU info
        /// <summary>
        /// Returns null if the ECU info helper was never created, in place of throwing.
        /// </summary>
        public Dictionary<uint, EcuInfoData> EcuInfoDict
        {
            get
            {
                try
                {
                    return ecuInfoIcmDBHelper.AllEcuInfos;
                }
                catch (System.Exception)
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Returns the shared list itself, so the lock covers only the read of the reference, not
        /// later use of the list.
        /// </summary>
        public List<byte[]> LvItemsRawBytesList
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            get { return lvItemsRawBytesList; }
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public List<uint> GetEcuIdListByUnpackLvItemRawBytes(List<byte[]> rawBytesList)
        {
            List<uint> resultEcuIds = new List<uint>();
            // The byte arrays are joined before parsing, so a 4-byte item may span two entries of
            // the list.
            byte[] allRawBytes = rawBytesList.SelectMany(x => x).ToArray();
            // Example: {00 01 00 10, 00 02 00 10} gives itemCount 2 and both items hold ECU id
            // 0x10, so the result is [0x10].
            int itemCount = allRawBytes.Length / 4;
            uint tmpEcuId = 0;
            try
            {
                using (var memStream = new MemoryStream(allRawBytes))
                {
                    using (var reader = new ByteBufferReader(memStream, CaldaRel.Data.ByteOrder.BIG_ENDIAN))
                    {
                        for (int index = 0; index < itemCount; index++)
                        {
                            // Each item is 4 bytes read big-endian: the first 16 bits are skipped
                            // and the second 16 bits are the ECU id. A 10-byte input gives
                            // itemCount 2, and the last 2 bytes are ignored.
                            reader.ReadInt16();
                            // Read unsigned, so raw values of 0x8000..0xFFFF stay as they are.
                            tmpEcuId = reader.ReadUInt16();
                            // Ids are kept in first-seen order with duplicates dropped. If a read
                            // fails partway, the ids gathered so far are still returned.
                            if (!resultEcuIds.Contains(tmpEcuId))
                                resultEcuIds.Add(tmpEcuId);
                        }
                    }
                }
                System.Console.WriteLine("{0} unpack Ok.", "GetEcuIdListByUnpackLvItemRawBytes");
            }
            catch (System.Exception ex)
            {
                System.Console.WriteLine(ex.StackTrace);
                System.Console.WriteLine("{0} unpack failed.", "GetEcuIdListByUnpackLvItemRawBytes");
            }

            return resultEcuIds;
        }

        /// <summary>
        /// Throws if the ECU info helper was never created, because there is no null check here.
        /// </summary>
        public List<EcuGroupData> EcuGroupList
        {
            get { return ecuInfoIcmDBHelper.EcuGroupsList; }
        }

        /// <summary>
        /// Group data keyed by ECU id. ConvertLvIdToGroupDict looks up an LV's ECU here to find its
        /// group.
        /// </summary>
        public Dictionary<uint, EcuGroupData> EcuGroupsDict
        {
            get { return ecuInfoIcmDBHelper.EcuGroupsDict; }
        }

        /// <summary>
        /// Throws before the ECU info table loads, like EcuGroupList.
        /// </summary>
        public Dictionary<uint, EcuGroupDefineData> EcuGroupsDefineDict
        {
            get { return ecuInfoIcmDBHelper.EcuSystemGroupDefineDict; }
        }

        /// <summary>
        /// Returns the helper itself, or null before loading.
        /// </summary>
        public EcuInfoIcmDBHelper EcuInfoIcmDBHelper
        {
            get { return ecuInfoIcmDBHelper; }
        }

        /// <summary>
        /// Returns null before loading, otherwise the helper's per-function ECU id lists.
        /// </summary>
        public Dictionary<IcmAppFunctions, List<uint>> EcuGroupFunctionsSupportedDict
        {
            get
            {
                if (ecuInfoIcmDBHelper == null)
                    return null;

                return ecuInfoIcmDBHelper.FunctionSupportedDisplayDict;
            }
        }
        #endregion

        #region DTC API
        /// <summary>
        /// The DTC read commands keyed by uint, or null before loading.
        /// </summary>
        public Dictionary<uint, List<DtcCmdInfo>> DtcCmdsDict
        {
            get { return dtcUnpacker?.DtcCmdsDict; }
        }

        /// <summary>
        /// False before the DTC table loads. Otherwise the unpacker's result for these raw bytes,
        /// ECU id and decode type.
        /// </summary>
        public bool UnpackJ1939DtcValues(byte[] dtcRawValues, uint ecuId, int dtcDecodeType)
        {
            if (dtcUnpacker == null)
                return false;

            return dtcUnpacker.UnpackJ1939(dtcRawValues, ecuId, dtcDecodeType);
        }

        /// <summary>
        /// The getter does not lock, but the setter locks the instance while it rewrites the frame.
        /// </summary>
        public uint CurrentDtcCmdId
        {
            get { return mCurrentDtcId; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                mCurrentDtcId = value;
                // The request frame is 3 bytes: a fixed first byte, then the command id big-endian
                // in bytes 1 and 2. Only the low 16 bits of the id are kept, so 0x1234 gives {
                // 0xF1, 0x12, 0x34 } and 0x12345 gives the same frame.
                mCurrentDtcCmd[1] = (byte)(mCurrentDtcId >> 8);
                mCurrentDtcCmd[2] = (byte)mCurrentDtcId;
            }
        }

        public byte[] CurrentDtcCmd
        {
            // The same array is returned every time and is rewritten in place by the setter, so a
            // caller that keeps this reference sees later id changes.
            get { return mCurrentDtcCmd; }
        }

        /// <summary>
        /// The clear-DTC commands keyed by uint, or null before loading.
        /// </summary>
        public Dictionary<uint, List<DtcCmdInfo>> ClearDtcCmdsDict
        {
            get { return dtcUnpacker?.ClearDtcCmdsDict; }
        }

        /// <summary>
        /// Same locking as CurrentDtcCmdId: only the setter is synchronized.
        /// </summary>
        public uint CurrentClearDtcCmdId
        {
            get { return mCurrentClearDtcId; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                mCurrentClearDtcId = value;
                // Same layout as the read-DTC frame: the low 16 bits of the id go big-endian into
                // bytes 1 and 2, so 0x0102 gives { 0xF6, 0x01, 0x02 }.
                mCurrentClearDtcCmd[1] = (byte)(mCurrentClearDtcId >> 8);
                mCurrentClearDtcCmd[2] = (byte)mCurrentClearDtcId;
            }
        }

        /// <summary>
        /// Returns the shared clear frame itself, which the setter above rewrites in place.
        /// </summary>
        public byte[] CurrentClearDtcCmd
        {
            get { return mCurrentClearDtcCmd; }
        }

        /// <summary>
        /// This is a single shared list holding the placeholder entry. It is refilled if a caller
        /// empties it, so callers must not add real codes to it.
        /// </summary>
        public static List<DtcData> NoDtcList
        {
            get
            {
                if (mNoDtcList == null)
                    mNoDtcList = new List<DtcData>();

                // This refill check runs on every read, so an emptied list again holds exactly the
                // placeholder.
                if (mNoDtcList.Count == 0)
                    mNoDtcList.Add(mNoDtcData);

                return mNoDtcList;
            }
        }

        /// <summary>
        /// The shared placeholder built from string resources when the class is first touched.
        /// </summary>
        public static DtcData NoDtcData
        {
            get { return mNoDtcData; }
        }
        #endregion

        #region ECU group
        /// <summary>
        /// Plain stored value with no copying or checks.
        /// </summary>
        public Dictionary<uint, List<uint>> SelecetedEcuGroupWithLvIdCollection
        {
            get { return selecetedEcuGroupWithLvIdCollection; }
            set { selecetedEcuGroupWithLvIdCollection = value; }
        }

        /// <summary>
        /// Ids with no DM entry, or whose ECU has no group, are dropped. The key is the group id by
        /// default, or the ECU id when isKeyAsEcuGroup is false. Returns null for empty input.
        /// </summary>
        public Dictionary<uint, List<uint>> ConvertLvIdToGroupDict(List<int> lvIds, bool isKeyAsEcuGroup = true)
        {
            if (lvIds == null || lvIds.Count <= 0)
                return null;

            Dictionary<uint, List<uint>> resultDict = new Dictionary<uint, List<uint>>();
            // Reads through StateMachine.DataModel, not this instance.
            var dmDatas = StateMachine.DataModel.DmIcmDBHelper.DmValues;
            // Reading EcuGroupsDict throws if the ECU info table never loaded.
            var ecuGroups = StateMachine.DataModel.EcuGroupsDict;
            foreach (int lvId in lvIds)
            {
                if (!dmDatas.ContainsKey(lvId))
                    continue;

                uint lvEcuId = dmDatas[lvId].EcuID;
                if (!ecuGroups.ContainsKey(lvEcuId))
                    continue;

                uint groupId = ecuGroups[lvEcuId].GroupID;
                // Example: LV 12 with EcuID 3 in group 7 goes under key 7, or under key 3 when
                // isKeyAsEcuGroup is false.
                uint key = isKeyAsEcuGroup ? groupId : lvEcuId;
                if (!resultDict.ContainsKey(key))
                    resultDict.Add(key, new List<uint>());

                // A repeated id in lvIds is added again, so it appears twice in its key's list.
                resultDict[key].Add((uint)lvId);
            }

            return resultDict;
        }
        #endregion

        /// <summary>
        /// CustomerManager must be replaced before CreateIcmDB, because the folder and asset prefix
        /// come from it.
        /// </summary>
        public void InitializeDbAndUi(string productNumber)
        {
            // Shows the getting-tables message first. The loader shows the done message only after
            // every required table loads.
            StateMachine.Instance.SetStateMachineDialogMessage(Resource.String.dialog_message_getting_icmdb_and_initialize);
            // A new customer manager replaces the static one for all instances, before CreateIcmDB
            // reads its folder.
            CustomerManager = new IcmCustomerManager(productNumber, false);
            CreateIcmDB();
        }

        /// <summary>
        /// Static, so setting it changes the send destination for every instance.
        /// </summary>
        public static string CtrlCmdSendDestStr
        {
            get { return ctrlCmdSendDestStr; }
            set { ctrlCmdSendDestStr = value; }
        }

        /// <summary>
        /// Static like CtrlCmdSendDestStr. It starts from its own initial topic string.
        /// </summary>
        public static string CtrlCmdRecvDestStr
        {
            get { return ctrlCmdRecvDestStr; }
            set { ctrlCmdRecvDestStr = value; }
        }
    }


}
