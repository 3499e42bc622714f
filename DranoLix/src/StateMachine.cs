/*
 * Drives a Bluetooth LE dashboard dongle through a queue of StateMachineStatus values. UI code and
 * BLE callbacks add statuses, and each DoSomething call takes the oldest one, runs that step
 * through CommunicationModel.ComProcess, and usually queues the next step or itself again to
 * retry. After construction, InitModels must run to create the static CommunicationModel,
 * DataModel and UIModel and to attach the BLE callbacks. SettingPreCondition then waits for
 * Bluetooth and queues the scan, which starts the chain: connect, device information, vehicle and
 * ECU data, then page-specific work. Other steps read and clear DTCs, write or read dashboard
 * memory settings, relay remote-diagnostic bytes between a message broker and the dongle in J1939
 * link mode, and forward live data on the data-monitor pages through a background sender thread.
 * State is shared through static fields, the Instance reference and the lock-guarded message list.
 */
using CommonLib.CaldaRel.Utilities;
using Android.App;
using Android.Bluetooth;
using Android.Content;
using Android.Hardware;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using Apache.NMS;
using CommonLib.CaldaRel.Data;
using Icm.AndroidOS.UI.Fragments;
using SyviTec.Communication.BLE;
using SyviTec.Utils.AndroidOS;
using CaldaRel;
using CaldaRel.Data;
using CaldaRel.Database;
using DranoLix.SRC;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using Activity = Android.App.Activity;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using tw.com.kc.amq;
using tw.com.kc.data.cmd;
using static DranoLix.TestFuncFragment;
using static DranoLix.SettingFragment;
using static DranoLix.SRC.UIModel;
using System.Collections;
using DranoLix;
using SyviTec.Communication.BLE.AndroidBLE;
using static CaldaRel.GestureSimulator;
using Android.Bluetooth.LE;
using Plugin.CurrentActivity;

/// <summary>
/// The models and the current instance live in static fields, so constructing a second StateMachine
/// replaces Instance at once, and replaces the models when its InitModels runs. Code that queues
/// messages through StateMachine.Instance then reaches the newest object, while delegates already
/// attached to a communication model keep pointing at the object that attached them.
/// </summary>
public class StateMachine : MonitorModel
{
    #region Member

    /// <summary>
    /// Created in InitModels and replaced on every call to it. The static DataModel property
    /// returns this same object, and the state cases use both names for it interchangeably.
    /// </summary>
    private static DataModel mDataModel = null;
    /// <summary>
    /// Created in InitModels with the target name and MAC address passed to the constructor. Every
    /// state case sends its commands through this object, so InitModels has to run before
    /// DoSomething processes any state.
    /// </summary>
    public static CommunicationModel BLEComModel = null;
    /// <summary>
    /// Set by the constructor to the newest instance. The disconnect and timeout callbacks, gesture
    /// paging and AccordingPageContinueOperation all queue or clear messages through this reference
    /// rather than through this.
    /// </summary>
    public static StateMachine Instance = null;
    /// <summary>
    /// Static, so it survives new instances. It keeps the database from being loaded twice and
    /// gates the device-information reads in DoSomething until InitModels or ConfirmBleDeviceMethod
    /// has loaded the database.
    /// </summary>
    private static bool IsInitedIcmDB = false;
    public static UIModel UIModel = null;
    private const bool enableStateMachinePopupMsg = true;
    /// <summary>
    /// DeviceInitCount and DeviceConnectCount only feed the debug log. Each is post-incremented
    /// inside the log call, so the first scan logs 0 and the first connection logs 0.
    /// </summary>
    private static int DeviceInitCount = 0;
    private static int DeviceConnectCount = 0;
    /// <summary>
    /// Static, so the count carries over between instances. It rises once for each broker send step
    /// and once for each successful remote-diagnostic reply read.
    /// </summary>
    private static int stateCode = 1;
    private Activity mActivity;
    private Context mContext;
    /// <summary>
    /// When false, DoSomething runs no queued state and requests no device information, and
    /// InitModels shows no progress dialog. BLESwitch is the only member here that changes it after
    /// construction.
    /// </summary>
    private bool UseCommunicationMode = true;
    /// <summary>
    /// Set only at the end of the ECU-information step, and only when the link did not drop during
    /// its last command. Other classes read it through IsAlreadyGetEcuInfo.
    /// </summary>
    private bool isAlreadyGetEcuInfo;
    public bool IsAlreadyGetEcuInfo
    {
        get { return isAlreadyGetEcuInfo; }
    }

    public bool IsUseCommunicationMode
    {
        get { return UseCommunicationMode; }
    }

    public static DataModel DataModel
    {
        get { return mDataModel; }
    }

    /// <summary>
    /// Returns the live queue list itself, not a copy, so changes made through it change which
    /// state runs next. The queue methods below all lock on this same list object.
    /// </summary>
    public List<StateMachineStatus> Messages
    {
        get { return msgQueue; }
    }

    private bool UseGestureMode;
    private bool UseGestureSimulationMode;
    /// <summary>
    /// Passed to the GestureSimulator that InitModels starts when both gesture flags are set.
    /// </summary>
    private long GestureSimlationChangePageTimeInMilleSecs = 6000;
    public IPESharedPreferencesExtractor IPESharedPreferencesExtractor;
    public string StoredBleDeviceName = "";
    private string mTargetMacAddr = "";
    /// <summary>
    /// The constructor always overwrites this with its targetDeviceName argument, so this initial
    /// text never reaches CommunicationModel.
    /// </summary>
    private string mTargetDeviceName = "V.Dialogue_BLE_";
    /// <summary>
    /// Created only in InitModels, and only when no device name is stored. While it is null,
    /// BLEDiscoveredDeviceMethod has nowhere to put discovered devices.
    /// </summary>
    private BleDeviceListDialog bleDeviceListDialog;
    /// <summary>
    /// Pending states in arrival order. Dequeue takes index 0, so the oldest status runs first and
    /// a status queued twice runs twice.
    /// </summary>
    private List<StateMachineStatus> msgQueue = new List<StateMachineStatus>();
    /// <summary>
    /// Selects the file name for the next completed log download. 1 writes S0_100.bin, 2 writes
    /// S0_400.bin, and any other value writes nothing.
    /// </summary>
    private int useLogDataName;
    /// <summary>
    /// Replaced in InitModels by UIModel.FragmentTable. The write-memory and read-memory steps look
    /// up the settingFragment entry here, so they need InitModels to have run first.
    /// </summary>
    private Dictionary<string, Fragment> mFragmentTable = new Dictionary<string, Fragment>();
    /// <summary>
    /// Passed by reference to the UIModel constructor and overwritten by gesture paging with the
    /// page chosen from pages.
    /// </summary>
    private Page mPage;
    /// <summary>
    /// Scratch value shared by the state cases. A case usually stores its own status here, replaces
    /// it on success, and queues whatever it holds at the end. The delayed callback in the DTC read
    /// step also writes it from the UI handler.
    /// </summary>
    private StateMachineStatus Status;
    /// <summary>
    /// Live-data sender for the data-monitor and professional pages. It is null until the first
    /// queued packet, and after that the same thread keeps running.
    /// </summary>
    private Thread thread;
    /// <summary>
    /// Rebuilt from the data model on each successful remote DTC read, then sorted and passed to
    /// the DTC fragment.
    /// </summary>
    private List<DtcData> dtcList = new List<DtcData>();
    private MyDebug myDebug = new MyDebug();
    /// <summary>
    /// Holds the single address and value for the current memory write. Every write step clears it
    /// first, so a pair from an earlier step is not sent again.
    /// </summary>
    private LinkedHashMap<int, float> writeMemoryKeyValues = new LinkedHashMap<int, float>();
    /// <summary>
    /// Ids for ECU 0x02, 0x07 and 0x09 in dictLiveDataItems are added to live-data requests only
    /// when that ECU also reports them.
    /// </summary>
    private List<int> addLiveDataItems = new List<int>
        {
            903, 905, 906, 907, 908, 909, 910, 911, 912, 913, 923
        };

    /// <summary>
    /// Keyed by DataModel.EcuID. On the live-data page each listed id is added only if the ECU's
    /// full id list also contains it, so an id missing from AllEcuLvIds is skipped without error.
    /// </summary>
    private Dictionary<uint, List<int>> dictLiveDataItems =
        new Dictionary<uint, List<int>>
        {
            {
                0x02, new List<int>
                {
                    205,206,207,208,209,210,211,212,214,216,217,224,225,245,246,248
                }
            },
            {
                0x07, new List<int>
                {
                    706,710,729,732,736,741,742,743,744,745,746,747,749,750,751
                }
            },
            {
                0x09, new List<int>
                {
                    903,905,906,907,908,909,910,911,912,913,916,922
                }
            }
        };

    private ConcurrentDictionary<int, float> UploadValues = null;
    /// <summary>
    /// Last live-data snapshot kept by CheckLvDatasChange. It is null until the first call, and it
    /// is replaced by a copy of the input whenever a full resend is returned.
    /// </summary>
    private ConcurrentDictionary<int, float> TempValues = null;
    private readonly object MutexLocker = new object();
    private bool IsAlreadyShowBleDeviceListDialog = false;
    /// <summary>
    /// Filled by the BLE live-data callback and drained by the single sender thread. A
    /// ConcurrentQueue lets both sides work without an explicit lock.
    /// </summary>
    private ConcurrentQueue<ConcurrentDictionary<int, float>> q = new ConcurrentQueue<ConcurrentDictionary<int, float>>();
    /// <summary>
    /// Always the dictionary most recently dequeued by the sender thread. It starts as an empty
    /// dictionary, and TryDequeue overwrites it with null when the queue is empty.
    /// </summary>
    private ConcurrentDictionary<int, float> temp = new ConcurrentDictionary<int, float>();

    /// <summary>
    /// While true, InitModels opens the device list when no name is stored, and SettingPreCondition
    /// queues the scan state only when a name is stored. While false, SettingPreCondition queues
    /// the scan state at once. BLESwitch sets it together with UseCommunicationMode.
    /// </summary>
    private bool IsUsingChoiceMultipleDeviceMode = true;

    /// <summary>
    /// Cleared when the scan state starts. Set when the init command or the record-mode command is
    /// confirmed. It is public, so other classes read it directly.
    /// </summary>
    public bool IsCommunicationInited;

    private bool IsDeviceInit;

    /// <summary>
    /// Times the retries of the connect state. It starts on the first connect attempt and is reset
    /// on success as well as on timeout, so each connection attempt gets a fresh connectTimeout
    /// budget.
    /// </summary>
    private Stopwatch connectTimer = new Stopwatch();

    private readonly long connectTimeout = 5000;

    /// <summary>
    /// Order of pages for gesture paging: index 0 is HomePage and index 7 is ValvePage. Pages
    /// missing from this array, such as the test page, map to position 0 in GetCurrentPagePos.
    /// </summary>
    private static readonly Page[] pages = new Page[]{
        Page.HomePage,
        Page.LogPage,
        Page.ZeroHundredPage,
        Page.ZeroHundredFourtyPage,
        Page.LiveDataPage,
        Page.DtcPage,
        Page.GearShiftPage,
        Page.ValvePage
    };

    /// <summary>
    /// pageMaxPos is one past the last valid index of pages. UseGesture2ChangePage depends on this
    /// when it wraps the position to the start.
    /// </summary>
    private static readonly int pageMaxPos = pages.Length;

    /// <summary>
    /// Counts consecutive -100 results from the test-present step. A positive result sets it back
    /// to 0.
    /// </summary>
    private int testPresentErrorCount;
    private bool IsHardwareOK = true;


    /// <summary>
    /// Set by DoSomething once serial number, firmware revision and software revision are all
    /// known, and cleared on disconnect. The read-info, record-mode and remote-diagnostic exit
    /// states queue themselves again until it is true.
    /// </summary>
    private bool IsReadOk;

    private bool IsAppPause = true;

    private Stopwatch gestureStopwatch = new Stopwatch();

    private readonly long gestureTimeout = 700;
    /// <summary>
    /// The last gesture acted on. UseGesture2ChangePage turns a page only when the gesture value
    /// differs from this one, so a value that repeats turns just one page.
    /// </summary>
    private GesturePos prevGesturePos;
    private GesturePos currentGesturePos;
    /// <summary>
    /// Index into pages for the page being switched to, computed fresh from the current page on
    /// each gesture change.
    /// </summary>
    private int pagePos;
    private Stopwatch testPresentStopwatch = new Stopwatch();
    private readonly long testPresentTimeout = 300;
    /// <summary>
    /// Created on the first call of IsNatural_Number and reused afterwards.
    /// </summary>
    private Regex reg1;

    /// <summary>
    /// Debug output helper. Each call writes to the Android log under the tag StateMachine only
    /// while LogCatEnable is true. The field defaults to false, so these lines stay silent unless
    /// some code sets it.
    /// </summary>
    public class MyDebug
    {
        public bool LogCatEnable;

        public void WriteLine(string format, params object[] args)
        {
            if (LogCatEnable)
            {
                Log.Debug("StateMachine", format, args);
            }
        }

        public void WriteLine(string message)
        {
            if (LogCatEnable)
            {
                Log.Debug("StateMachine", message);
            }
        }
    }
    #endregion

    #region Constructor
    /// <summary>
    /// Stores the activity, its application context, the target device and the starting page,
    /// publishes this object as Instance, and makes sure the log folder exists. It creates no
    /// models. InitModels is still needed to build them and to attach the BLE callbacks.
    /// </summary>
    public StateMachine(Activity activity, string targetDeviceMacAddr, string targetDeviceName, Page page) : base(activity)
    {
        // The preferences helper created here is used by InitModels, BLEConnectedMethod and the
        // scan state, which all read or save the device name through it.
        IPESharedPreferencesExtractor = new IPESharedPreferencesExtractor(activity);
        StoredBleDeviceName = IPESharedPreferencesExtractor.GetBleDeviceName();

        Instance = this;
        mActivity = activity;
        mContext = mActivity.ApplicationContext;
        mTargetMacAddr = targetDeviceMacAddr;
        mTargetDeviceName = targetDeviceName;
        mPage = page;
        // The IPE_DB folder has to exist before WriteLogBin opens files in it.
        CreateDIR();
    }
    #endregion

    #region Method
    /// <summary>
    /// Called by the device list dialog after the first choice of a device. The database and UI are
    /// initialised only once per process because IsInitedIcmDB is static.
    /// </summary>
    private void ConfirmBleDeviceMethod(string deviceName)
    {
        Console.WriteLine("初次選擇，已選擇藍芽硬體 : {0}", deviceName);
        // A choice confirmed before InitModels has created the data model is ignored. Nothing is
        // loaded, and the name is not kept here.
        if (mDataModel != null)
        {
            IcmCustomerManager customerManager = DataModel.CustomerManager;
            // A customer manager is created here when the data model has none; it is used only for
            // UI setup and is not stored back.
            if (customerManager == null)
            {
                customerManager = new IcmCustomerManager(deviceName, false);
            }
            if (customerManager != null)
            {
                UIModel?.SetAppFunctionsUI(customerManager.IcmCustomer);
            }
            // The logo, custom ini file and video are posted to the UI thread as one action. When
            // this method runs off that thread, the action may run after the database step below.
            mActivity.RunOnUiThread(() =>
            {
                UIModel.homeFragment.SetLogoByInnerImage(customerManager.LogoImageName);
                mDataModel.InitCustomIniFile();
                // An explicitly set video id wins, then one taken from the video URI, then the
                // customer default.
                string videoId = DataModel.ExternalYoutubeVideoId ?? (DataModel.ExternalYoutubeVideoUri != null ? DataModel.ExtractYoutubeVideoIdFromUri(DataModel.ExternalYoutubeVideoUri) : null);
                if (string.IsNullOrEmpty(videoId))
                {
                    videoId = customerManager.YoutubeVideoId;
                }
                UIModel.homeFragment.SetYoutubeVideo(videoId);
            });
            if (!IsInitedIcmDB)
            {
                mDataModel.InitializeDbAndUi(deviceName);
                // The communication model is bound again after the database has loaded for the
                // chosen device, in the same way InitModels binds it.
                BLEComModel?.BindDataModel(mDataModel);
                IsInitedIcmDB = true;
            }

        }
    }

    /// <summary>
    /// Turning BLE off also switches off device-choice mode, closes dialogs, shows the simulated UI
    /// and stops scanning and the connection.
    /// </summary>
    public void BLESwitch(bool sw)
    {
        // Turning the switch on only sets these flags. This method starts no scan and no
        // connection by itself.
        IsUsingChoiceMultipleDeviceMode = sw;
        UseCommunicationMode = sw;
        if (!sw)
        {
            UIModel.CloseProgressDialog();
            UIModel.simUI();
            // Scanning stops before the connection closes. Both calls need BLEComModel, which
            // InitModels creates.
            BLEComModel.StopScan();
            BLEComModel.Stop();
        }
    }
    /// <summary>
    /// Callbacks are attached last, after the models and UI exist, so that BLE events find UIModel
    /// ready.
    /// </summary>
    public void InitModels()
    {
        // Read again here because the name may have been saved since the constructor ran, for
        // example by an earlier connection.
        StoredBleDeviceName = IPESharedPreferencesExtractor.GetBleDeviceName();

        // Each call builds a fresh communication model and data model and stores them in the
        // static fields, replacing any from an earlier call.
        BLEComModel = new CommunicationModel(mActivity, mTargetDeviceName, mTargetMacAddr);
        mDataModel = new DataModel(mActivity);


        // A device name stored earlier lets the database load before any connection. With no
        // stored name, the list dialog is shown and ConfirmBleDeviceMethod loads it instead.
        if (!String.IsNullOrEmpty(StoredBleDeviceName) && mDataModel != null && !IsInitedIcmDB)
        {
            mDataModel.InitializeDbAndUi(StoredBleDeviceName);
            IsInitedIcmDB = true;
        }

        // The data model is bound before UIModel is built, so it is attached even when no stored
        // name allowed the database to load above.
        BLEComModel.BindDataModel(mDataModel);

        // mPage is passed by reference, so UIModel can change the page this class holds. IsUIMode
        // is set by the object initializer, after the UIModel constructor body has run.
        UIModel = new UIModel(mActivity, mDataModel, ref mPage)
        {
            IsUIMode = true

        };
        // From here on mFragmentTable is the same dictionary object as UIModel.FragmentTable, not
        // a copy.
        mFragmentTable = UIModel.FragmentTable;
        UIModel.Start();

        if (this.UseCommunicationMode)
        {
            // The message is the localized connection text followed by the stored name and an
            // ellipsis. With no stored name it ends right after the text.
            string dialogMessage = (mContext.Resources.GetString(Resource.String.MSG_BLEDEVIVE_CONNECTION_STATUS)) + StoredBleDeviceName + "...";
            UIModel.SetProgerssDialogMessage(dialogMessage);
            UIModel.ShowProgressDialog();
        }

        if (this.IsUsingChoiceMultipleDeviceMode)
        {
            if (StoredBleDeviceName.Equals(""))
            {
                // The dialog lists devices through the BLE central. Discoveries reach it through
                // BLEDiscoveredDeviceMethod, and its confirm callback is ConfirmBleDeviceMethod.
                bleDeviceListDialog = new BleDeviceListDialog(mActivity, BLEComModel.mBLECentral);
                bleDeviceListDialog.BleDeviceNameGetterConfirmCallback = this.ConfirmBleDeviceMethod;
                bleDeviceListDialog.Show();
            }
            else if (UseCommunicationMode)
            {
                // With a stored name the progress dialog is shown again here, so
                // ShowProgressDialog can run twice in one InitModels call.
                UIModel.ShowProgressDialog();
            }
        }
        else if (UseCommunicationMode)
        {
            UIModel.ShowProgressDialog();
        }


        if (UseGestureMode && UseGestureSimulationMode)
        {
            GestureSimulator gestureSimulator = new GestureSimulator(mActivity, GestureSimlationChangePageTimeInMilleSecs);
            gestureSimulator.Start();
        }

        // Each action is a delegate to a method of this object, not of Instance. Callbacks
        // therefore keep calling this object even if a later construction replaces Instance.
        BLEComModel.BLEConnectedAction = this.BLEConnectedMethod;
        BLEComModel.BLEDisconnectedAction = this.BLEDisconnectedMethod;
        BLEComModel.BLEScanFailedAction = this.BLEScanFailedMethod;
        BLEComModel.BLEDiscoveredDeviceAction = this.BLEDiscoveredDeviceMethod;
        BLEComModel.BLEGetLogRawValueAction = this.BLEGetLogRawValueMethod;
        BLEComModel.BLEConnectOverTime = this.BLEConnectOverTime;
        BLEComModel.BLEGetLvDataAction = this.BLEGetLvData;
        BLEComModel.BLEConnectionStateChangeAction = this.BLEConnectionStateChangeMethod;
    }

    /// <summary>
    /// Runs when the link comes up. It stores the device name, queues the device-information step,
    /// and updates the progress and reconnect dialogs.
    /// </summary>
    private void BLEConnectedMethod()
    {
        // The name of the connected device is saved so the next start can skip the device list.
        String storedBleDeviceName = BLEComModel.mBLECentral.DeviceName;
        if (storedBleDeviceName != null && !storedBleDeviceName.Equals(""))
        {
            IPESharedPreferencesExtractor.SetBleDeviceName(storedBleDeviceName);
        }
        // The read-info step can be queued here before the device-information reads finish,
        // because it queues itself again until IsReadOk is true.
        SendMessage(StateMachineStatus.MSG_DEVICE_READ_INFO);
        UIModel.SetProgerssDialogMessage(mContext.Resources.GetString(Resource.String.MSG_DEVICE_READ));
        UIModel.CloseReconnectAlertDialog();
        myDebug.WriteLine("Run BLEConnectedMethod()");
    }

    /// <summary>
    /// Runs when the link drops. It handles professional mode, empties the queue, updates the
    /// dialogs, and clears the read flags.
    /// </summary>
    private void BLEDisconnectedMethod()
    {
        if (Instance != null)
        {
            // In professional mode the disconnect is reported to the control channel first, unless
            // a record-mode switch has already succeeded.
            if (UIModel.CurrentPage == Page.ProfessionalMode)
            {
                DiscconectWhenInTheProfessionalMode();
            }

            // The queue is emptied so that no queued state sends commands over the lost link.
            Instance.RemoveAllMessage();
            myDebug.WriteLine("Run BLEDisconnectedMethod()");
            IsAlreadyShowBleDeviceListDialog = false;
            UIModel.SetProgerssDialogMessage(mContext.Resources.GetString(Resource.String.MSG_DEVICE_DISCONNECTED));
            bool IsAmqCtrlChRecordSucceeded = false;
            // DMFragment may not exist yet. Any failure to read the flag counts as "not recorded",
            // so the rescan dialog is shown.
            try
            {
                IsAmqCtrlChRecordSucceeded = UIModel.DMFragment.IsAmqCtrlChRecordSucceeded;
            }
            catch (Exception)
            {

            }
            if (!IsAmqCtrlChRecordSucceeded)
            {
                UIModel.ShowRescanAlertDialog();
            }
            // Clearing these flags makes DoSomething read the device information again, and the
            // ECU info reload on the next connection.
            IsReadOk = false;
            isAlreadyGetEcuInfo = false;
            mDataModel.BleDeviceInfo.SerialNumber = null;
        }
    }

    /// <summary>
    /// Reports a lost link while professional mode is open. Unless record mode was already
    /// confirmed, it sends the change-to-record-mode command with value 0 over the control channel
    /// and then leaves professional mode.
    /// </summary>
    private void DiscconectWhenInTheProfessionalMode()
    {
        bool IsAmqCtrlChRecordSucceeded = false;
        try
        {
            IsAmqCtrlChRecordSucceeded = UIModel.DMFragment.IsAmqCtrlChRecordSucceeded;
        }
        catch (Exception)
        {

        }

        // Once the control channel has confirmed record mode, losing the link is expected, so
        // professional mode is left as it is.
        if (IsAmqCtrlChRecordSucceeded)
        {
            return;
        }

        // The null checks guard only the send. The exit call below runs even when the fragment is
        // missing.
        if (UIModel != null && UIModel.DMFragment != null && UIModel.CurrentPage == Page.ProfessionalMode)
        {
            UIModel.DMFragment.SendCmdToAmqCtrlCh<ushort>(CtrlCmdFunction.CCF_MHR3_0_CHANGE_TO_RECORD_MODE, 0, 1);
        }
        UIModel.ExitProfessionalModeProcess();
    }

    /// <summary>
    /// Runs when connecting exceeds the communication model's time limit. It empties the queue so
    /// that no state keeps retrying, then shows the timeout dialog.
    /// </summary>
    private void BLEConnectOverTime()
    {
        if (Instance != null)
        {
            Instance.RemoveAllMessage();
        }

        // 顯示儀表板連接逾時AlertDialog
        UIModel.ShowConnectOverTimeAlertDialog();
    }

    /// <summary>
    /// Routes a live-data packet by page. On the test page it starts a send thread for each packet.
    /// On the data-monitor and professional pages it queues the packet for one long-lived sender
    /// thread. Pages the switch does not handle drop the packet.
    /// </summary>
    private void BLEGetLvData(ConcurrentDictionary<int, float> values)
    {
        switch (UIModel.CurrentPage)
        {
            case Page.TestFuncPage:
                // Nothing is sent until the test fragment has started its broker communication.
                if (!TestFuncFragment.IsStartAqmCommunication)
                {
                    return;
                }
                // On the test page, every live-data packet starts a new thread that sends the
                // fragment's data; the values passed in are not used.
                Thread sendThread = new Thread(new ThreadStart(() =>
                {
                    UIModel.testFuncFragment.SendLVDataByAMQ();
                }));
                sendThread.Start();
                break;
            case Page.DataMonitorMode:
            case Page.ProfessionalMode:
                // Packets are dropped, not queued, until the data-monitor fragment has started its
                // broker communication.
                if (!DataMonitorFragment.IsStartAqmCommunication)
                {
                    return;
                }

                // Packets are queued and sent by one background thread, created on first use and
                // never stopped, that polls every 10 ms.
                q.Enqueue(values);

                // The thread is created for the first queued packet and stored in the field. Later
                // packets are only enqueued.
                if (thread == null)
                {
                    thread = new Thread(() =>
                    {
                        while (true)
                        {
                            // temp still refers to the packet taken on the previous pass. Clearing
                            // it empties that dictionary, so a packet must not be used elsewhere
                            // after it is sent.
                            if (temp != null)
                            {
                                temp.Clear();
                            }

                            // More than 30 packets waiting means sending has fallen behind. The
                            // backlog is dropped so the broker receives current values instead of
                            // stale ones.
                            if (q.Count > 30)
                            {
                                q.Clear();
                            }

                            // When nothing is waiting, TryDequeue sets temp to null, and the null
                            // check at the top of the next pass handles that.
                            if (q.TryDequeue(out temp))
                            {
                                // The send runs on this background thread, not on the UI thread.
                                UIModel.DMFragment.SendLVDataByAMQ(temp);
                            }
                            Thread.Sleep(10);
                        }
                    });
                    thread.Start();
                }
                return;
        }
    }

    /// <summary>
    /// Reacts to connection state changes reported by the BLE layer. Only status 133 produces a
    /// short toast, and only when the activity and context are set.
    /// </summary>
    public void BLEConnectionStateChangeMethod(BluetoothGatt gatt, [GeneratedEnum] GattStatus status, [GeneratedEnum] ProfileState newState)
    {
        // Only this status code triggers a message. Other states are ignored here.
        if ((int)status == 133)
        {
            if (mActivity == null || mContext == null)
            {
                return;
            }

            string msg = mContext.Resources.GetString(Resource.String.MSG_DEVICE_CONNECTED_133_ERROR);
            // Android toasts must be shown from the UI thread, so the message is posted there.
            mActivity.RunOnUiThread(() => { Toast.MakeText(mContext, msg, ToastLength.Short).Show(); });
        }
    }

    /// <summary>
    /// This returns only the ids whose values changed since the last snapshot, or the full set when
    /// the id count differs. Null or empty input gives null. A new key in a set of the same size
    /// throws KeyNotFoundException, which the catch turns into a full resend with a fresh snapshot.
    /// </summary>
    private ConcurrentDictionary<int, float> CheckLvDatasChange(ConcurrentDictionary<int, float> values)
    {
        // lock (this) makes callers take turns, so two threads never compare and replace the
        // snapshot at the same time.
        lock (this)
        {
            if (values == null || values.Count == 0)
            {
                return null;
            }

            // On the very first call the snapshot is a copy of the input. The comparison below
            // then finds no differences and returns an empty dictionary, not null.
            if(TempValues == null)
            {
                TempValues = new ConcurrentDictionary<int, float>(values);
            }

            int newValuesCount = values.Keys.Count;
            int OldValuesCount = TempValues.Keys.Count;

            try
            {
                if (newValuesCount == OldValuesCount)
                {
                    // Example: snapshot {1: 10, 2: 20, 3: 30} and input {1: 10, 2: 25, 3: 35} give
                    // {2: 25, 3: 35}. The indexer lookup throws if an input key is missing from
                    // the snapshot.
                    ConcurrentDictionary<int, float> result = new ConcurrentDictionary<int, float>(values.Where((entry) => TempValues[entry.Key] != entry.Value).ToDictionary((entry) => entry.Key, (entry) => entry.Value));
                    // The snapshot is refreshed only when more than one value changed. A single
                    // change is returned while the old snapshot is kept, so it is reported again
                    // on the next call.
                    if (result.Count > 1)
                    {
                        Console.WriteLine("result.Count > 1");
                        TempValues = null;
                        TempValues = new ConcurrentDictionary<int, float>(values);
                    }
                    return result;
                }
                // A different id count, for example 12 ids after 10, returns the whole input
                // unchanged and makes it the new snapshot.
                TempValues = null;
                TempValues = new ConcurrentDictionary<int, float>(values);
                return values;
            }
            catch (Exception)
            {
                TempValues = null;
                TempValues = new ConcurrentDictionary<int, float>(values);
                return values;
            }
        }
    }

    /// <summary>
    /// Runs when scanning fails. It stops the scan, waits one second on the calling thread, closes
    /// the progress and reconnect dialogs, and offers a rescan.
    /// </summary>
    private void BLEScanFailedMethod()
    {
        if (Instance != null)
        {
            myDebug.WriteLine("Run BLEScanFailedMethod()");
            if (BLEComModel != null)
            {
                BLEComModel.StopScan();
            }
            Thread.Sleep(1000);
            UIModel.CloseProgressDialog();
            UIModel.CloseReconnectAlertDialog();
            UIModel.ShowRescanAlertDialog();
        }
    }

    /// <summary>
    /// Adds a discovered device to the list dialog. When the dialog was never created, the
    /// discovery is dropped.
    /// </summary>
    private void BLEDiscoveredDeviceMethod(string deviceName, string macAddress, int rssi)
    {
        if (bleDeviceListDialog != null)
        {
            bleDeviceListDialog.Add(deviceName, macAddress);
        }
    }

    /// <summary>
    /// The progress dialog's maximum is set on the first block. The file is written only when the
    /// last block arrives, and the start command chosen earlier (1 or 2) selects the file name.
    /// </summary>
    private void BLEGetLogRawValueMethod(int CurrentBlockIndex, int AllLogBlocks, byte[] CurrentReadLogRawValue, byte[] TotalLogRawValues, bool IsLogOperationOk)
    {
        // With AllLogBlocks at 0 or less the progress update is skipped, so the percentage below
        // is computed only with a positive block count.
        if (AllLogBlocks > 0)
        {
            // Index 0 and index 1 both set the maximum, so the dialog gets its range on whichever
            // of the two arrives first.
            if (CurrentBlockIndex <= 1)
            {
                UIModel.SetMaxCircleProgressDialog(AllLogBlocks);
            }

            UIModel.SetValueCircleProgressDialog(CurrentBlockIndex);


            // The logged percentage counts blocks from zero, so block 0 of 4 shows 25 %.
            myDebug.WriteLine("Get LogRawValue Process : {0:0.00} %", (((float)CurrentBlockIndex + 1) / AllLogBlocks) * 100);
        }

        if (IsLogOperationOk && TotalLogRawValues != null)
        {
            myDebug.WriteLine(BitConverter.ToString(TotalLogRawValues));
            // After the file is written, useLogDataName goes back to 0, so a later log download is
            // not saved again.
            if (AllLogBlocks == CurrentBlockIndex)
            {
                if (useLogDataName == 2)
                {

                    WriteLogBin("S0_400.bin", TotalLogRawValues);
                    useLogDataName = 0;
                }
                else if (useLogDataName == 1)
                {
                    WriteLogBin("S0_100.bin", TotalLogRawValues);
                    useLogDataName = 0;
                }
            }
        }
    }

    #region Message Queue
    /// <summary>
    /// The queue is a plain List shared by the state-machine thread, BLE callbacks and UI code,
    /// guarded by a lock on the list. Each state either re-queues itself to retry or queues the next state.
    /// </summary>
    public void SendMessage(StateMachineStatus status)
    {
        // SendMessage is the public entry used by UI code and callbacks. Enqueue below does the
        // same locked append for the state cases.
        lock (this.msgQueue) { this.msgQueue.Add(status); }
    }

    public void RemoveMessage(StateMachineStatus status)
    {
        // Removes only the first matching status. RemoveAllSpecificMessage removes every copy.
        lock (this.msgQueue) { this.msgQueue.Remove(status); }
    }

    public void RemoveAllSpecificMessage(StateMachineStatus status)
    {
        lock (this.msgQueue) { this.msgQueue.RemoveAll(it => it == status); }
    }

    public void RemoveAllMessage()
    {
        // Used when the link drops or a step restarts the chain, so requests queued by the UI are
        // lost as well.
        lock (this.msgQueue) { this.msgQueue.Clear(); }
    }

    private void Enqueue(StateMachineStatus status)
    {
        lock (this.msgQueue) { this.msgQueue.Add(status); }
    }

    /// <summary>
    /// An empty queue yields status 0, and StateMachineStatus has no case for it here, so the
    /// switch does nothing on that pass.
    /// </summary>
    private StateMachineStatus Dequeue()
    {
        lock (this.msgQueue)
        {
            if (this.msgQueue.Count > 0)
            {
                // Reading index 0 and removing it inside the same lock keeps two callers from
                // taking the same status.
                StateMachineStatus first = this.msgQueue[0];
                this.msgQueue.RemoveAt(0);
                return first;
            }
        }
        return 0;
    }
    #endregion

    #region Thread(DoSomething)
    /// <summary>
    /// Runs one step. It takes the oldest status, and the matching case talks to the device through
    /// BLEComModel and usually queues the next status or itself again. Each call blocks this thread
    /// until that step's BLE commands return. Where the code branches on a ComProcess result, a
    /// value above zero counts as success, and some cases treat -1 and -100 separately.
    /// </summary>
    private void StateMachineProcess()
    {
        string dialogMessage = "";
        StateMachineStatus status = Dequeue();

        switch (status)
        {
            #region UI State Process
            // The end point of most successful steps. While connected, it closes the progress
            // dialog only when the hardware status is true, closes the rescan and reconnect
            // dialogs, and queues nothing, so the chain stops here.
            case StateMachineStatus.MSG_UI_CloseAlertDialog:
                {
                    if (BLEComModel.IsConnected)
                    {
                        if (DataModel.HardwareStatus)
                        {
                            UIModel.Instance.CloseProgressDialog();
                        }
                        UIModel.Instance.CloseRescanAlertDialog();
                        UIModel.Instance.CloseReconnectAlertDialog();
                    }
                    break;
                }
            #endregion

            // The scan waits 10 s when no device is stored yet and 5 s when the name is already
            // known. Connecting always follows, whatever the scan result.
            case StateMachineStatus.MSG_DEVICE_SCAN:
                {
                    int ret = 0;
                    IsCommunicationInited = false;
                    Status = StateMachineStatus.MSG_DEVICE_SCAN;
                    myDebug.WriteLine("DeviceInitCount : {0} ", DeviceInitCount++);
                    // The name is read from preferences again because BLEConnectedMethod may have
                    // saved a new one since the last scan.
                    this.StoredBleDeviceName = IPESharedPreferencesExtractor.GetBleDeviceName();

                    Thread.Sleep(10);

                    if (StoredBleDeviceName.Equals(""))
                    {
                        BLEComModel.SetScanTimeout(10000);
                    }
                    else
                    {
                        BLEComModel.SetScanTimeout(5000);
                    }
                    // BLE_INIT runs the scan with the timeout set above. A positive result is
                    // treated as a found device.
                    ret = BLEComModel.ComProcess(CommMode.BLE_INIT);

                    if (ret > 0)
                    {
                        // After a successful scan the stored name is read once more and shown in
                        // the progress dialog text.
                        StoredBleDeviceName = IPESharedPreferencesExtractor.GetBleDeviceName();
                        IsDeviceInit = true;
                        Status = StateMachineStatus.MSG_DEVICE_ONLY_CONNECT;
                        dialogMessage = (mContext.Resources.GetString(Resource.String.MSG_BLEDEVIVE_CONNECTION_STATUS)) + StoredBleDeviceName + "...";
                        UIModel.SetProgerssDialogMessage(dialogMessage);
                    }
                    Status = StateMachineStatus.MSG_DEVICE_ONLY_CONNECT;
                    Enqueue(Status);
                    break;
                }
            case StateMachineStatus.MSG_DEVICE_ONLY_CONNECT:
                {
                    // The connect step keeps retrying for up to connectTimeout (5 s). When it runs
                    // out, the whole queue is dropped and the timer is reset, leaving recovery to
                    // the BLE callbacks.
                    if (!connectTimer.IsRunning)
                    {
                        connectTimer.Start();
                    }

                    if (connectTimer.ElapsedMilliseconds > connectTimeout)
                    {
                        RemoveAllMessage();
                        connectTimer.Reset();
                        connectTimer.Stop();
                        Thread.Sleep(300);
                        break;
                    }


                    Status = StateMachineStatus.MSG_DEVICE_ONLY_CONNECT;

                    // A link that is already up counts as success even when the connect call
                    // itself reports failure.
                    int ret = BLEComModel.ComProcess(CommMode.CONNECT);
                    if (ret > 0 || BLEComModel.IsConnected)
                    {
                        myDebug.WriteLine("DeviceConnectCount : {0} ", DeviceConnectCount++);
                        UIModel.SetProgerssDialogMessage(mContext.Resources.GetString(Resource.String.MSG_READING));
                        Status = StateMachineStatus.MSG_DEVICE_READ_INFO;
                        SetStateMachineDialogMessage(Resource.String.MSG_DEVICE_READING);
                        connectTimer.Reset();
                        connectTimer.Stop();
                    }
                    else
                    {
                        // The 500 ms pause spaces the retries. The state then queues itself again
                        // until the timer check above ends the attempts.
                        Thread.Sleep(500);
                    }
                    Enqueue(Status);
                    break;
                }
            case StateMachineStatus.MSG_DEVICE_READ_INFO:
                {
                    Status = StateMachineStatus.MSG_DEVICE_READ_INFO;
                    // Device-info reads wait until DoSomething has read serial number, firmware
                    // and software revision (IsReadOk).
                    if (!IsReadOk)
                    {
                        Enqueue(Status);
                        break;
                    }

                    // Success here is judged by SettingResultValue, not by the value ComProcess
                    // returns.
                    int ret = BLEComModel.ComProcess(CommMode.COMMUNICATION_INIT);
                    if (BLEComModel.SettingResultValue == true)
                    {
                        IsCommunicationInited = true;
                        myDebug.WriteLine("Init Cmd OK.");

                        // Clearing the queue drops other pending copies of this state, such as one
                        // queued by the connect step and one by BLEConnectedMethod, so the next
                        // step runs once.
                        this.RemoveAllMessage();

                        // InfoValue present: initialise the database directly. Absent: ask the
                        // vehicle for its ECU ids and model code first.
                        if (BLEComModel.InfoValue != null)
                        {
                            Status = StateMachineStatus.MSG_SETTING_ECU_INFO_AND_DATABASE_OK;
                            SetStateMachineDialogMessage(Resource.String.MSG_DEVICE_READING_VINS);
                        }
                        else
                        {
                            Status = StateMachineStatus.Communication_Remote_Vehicle_Informations;
                            SetStateMachineDialogMessage(Resource.String.MSG_DEVICE_READING_MODLE_CODE);
                        }

                    }
                    else
                    {
                        // A failed init shows the failure text and retries this step on the next
                        // call.
                        Status = StateMachineStatus.MSG_DEVICE_READ_INFO;
                        SetStateMachineDialogMessage(Resource.String.MSG_DEVICE_READING_FAILED);
                    }
                    Enqueue(Status);
                    break;
                }

            // Switches the device to record mode once the device information is known. The queue
            // is emptied before the command is sent, so after a failure this step is the only
            // thing queued.
            case StateMachineStatus.MSG_DEVICE_READ_RECORD_MODE:
                {
                    Status = StateMachineStatus.MSG_DEVICE_READ_RECORD_MODE;
                    if (!IsReadOk)
                    {
                        Enqueue(Status);
                        break;
                    }
                    this.RemoveAllMessage();
                    int ret = BLEComModel.ComProcess(CommMode.COMMUNICATION_CHANGE_TO_RECORD_MODE);
                    if (BLEComModel.SettingResultValue == true)
                    {
                        IsCommunicationInited = true;
                        myDebug.WriteLine("COMMUNICATION_CHANGE_TO_RECORD_MODE Cmd OK.");

                        if (UIModel.CurrentPage == Page.ProfessionalMode &&
                            !UIModel.DMFragment.IsAmqCtrlChRecordSucceeded)
                        {
                            string text = mContext.Resources.GetString(Resource.String.change_to_record_mode);
                            UIModel.ProfessionalFragment.StatusText = text;
                            // The control-channel acknowledgement carries 1 here and 0 in the
                            // failure branch below.
                            UIModel.DMFragment.SendCmdToAmqCtrlCh<ushort>(CtrlCmdFunction.CCF_MHR3_0_ACK_CHANGE_TO_RECORD_MODE, 1, 1);
                            // With this flag set, a later disconnect leaves professional mode open
                            // and skips the rescan dialog.
                            UIModel.DMFragment.IsAmqCtrlChRecordSucceeded = true;
                        }
                        // On success nothing is queued, so the chain ends with record mode active.
                        break;
                    }
                    else
                    {
                        Status = StateMachineStatus.MSG_DEVICE_READ_RECORD_MODE;
                        if (UIModel.CurrentPage == Page.ProfessionalMode &&
                            !UIModel.DMFragment.IsAmqCtrlChRecordSucceeded)
                        {
                            string text = mContext.Resources.GetString(Resource.String.change_to_record_mode_failed);
                            UIModel.ProfessionalFragment.StatusText = text;
                            UIModel.DMFragment.SendCmdToAmqCtrlCh<ushort>(CtrlCmdFunction.CCF_MHR3_0_ACK_CHANGE_TO_RECORD_MODE, 0, 1);
                        }
                    }
                    Enqueue(Status);
                    break;
                }

            // Sends the disconnect command once. No follow-up status is queued.
            case StateMachineStatus.MSG_DEVICE_DISCONNECT:
                {
                    BLEComModel.ComProcess(CommMode.DISCONNECT);
                    break;
                }
            // Resets device memory, then picks the next step from the device's info value. Failure
            // returns to the read-info step.
            case StateMachineStatus.MSG_SETTING_RESET_MEMORY:
                {
                    Status = StateMachineStatus.MSG_SETTING_RESET_MEMORY;
                    int ret = BLEComModel.ComProcess(CommMode.COMMUNICATION_RESET_MEMORY);
                    if (ret > 0)
                    {
                        myDebug.WriteLine("Reset Memory Cmd OK.");


                        if (BLEComModel.InfoValue != null)
                        {
                            // Encoding.Default turns the raw info bytes into text, so the length
                            // check below counts characters, not bytes.
                            string ecuId = Encoding.Default.GetString(BLEComModel.InfoValue);
                            // A 17-character alphanumeric ECU id goes straight to the monitor-id
                            // step; anything else reads the ECU info first.
                            if (ecuId.Length == 17 && IsNatural_Number(ecuId))
                            {
                                // Example: 17 letters and digits pass. Sixteen characters, or
                                // seventeen that include a dash, go to the ECU-info step instead.
                                Status = StateMachineStatus.MSG_SETTING_MONITTOR_DATA_ID;
                            }
                            else
                            {
                                Status = StateMachineStatus.MSG_SETTING_ECU_INFO;
                            }
                        }
                        else
                        {
                            Status = StateMachineStatus.MSG_SETTING_ECU_INFO;
                        }

                    }
                    else
                    {
                        Status = StateMachineStatus.MSG_DEVICE_READ_INFO;
                    }
                    Enqueue(Status);
                    break;
                }
            // Sends the ECU-id command. Success moves to the ECU-info step, and any result of zero
            // or below returns to read-info.
            case StateMachineStatus.MSG_SETTING_MODEL_CODE:
                {
                    Status = StateMachineStatus.MSG_SETTING_MODEL_CODE;
                    BLEComModel.SettingCmd(VdiCommand.GetEcuIdCmd);
                    int ret = BLEComModel.ComProcess(CommMode.COMMUNICATION_INFO);
                    if (ret > 0)
                    {
                        byte[] bytes = BLEComModel.InfoValue;
                        Status = StateMachineStatus.MSG_SETTING_ECU_INFO;
                    }
                    else if (ret <= 0)
                    {
                        Status = StateMachineStatus.MSG_DEVICE_READ_INFO;
                    }
                    Enqueue(Status);
                    break;
                }
            // Sends the VIN command, unpacks the reply for the current ECU, and then sets the home
            // logo from the unpacked vehicle data.
            case StateMachineStatus.MSG_SETTING_ECU_INFO:
                {
                    Status = StateMachineStatus.MSG_SETTING_ECU_INFO;
                    BLEComModel.SettingCmd(VdiCommand.GetVINCmd);
                    int ret = BLEComModel.ComProcess(CommMode.COMMUNICATION_INFO);
                    // Fewer than 3 bytes but more than 0 matches neither branch, so the same step
                    // is queued again.
                    if (ret >= 3)
                    {
                        // Unpack receives the reply together with the current DataModel.EcuID.
                        mDataModel.VinIcmUnpacker.Unpack(BLEComModel.InfoValue, DataModel.EcuID);
                        var motorVinData = DataModel.VinIcmUnpacker.MotorVinData;

                        if (motorVinData != null)
                        {
                            if (motorVinData.ExternalImgAbsolutePath != null && !motorVinData.ExternalImgAbsolutePath.Equals(""))
                            {
                                // The two paths are joined by plain concatenation, so the stored
                                // image path has to begin with a separator to land inside the SD
                                // card folder.
                                string fileFullPath = DataModel.SDCard.AbsolutePath + motorVinData.ExternalImgAbsolutePath;
                                // A missing image file leaves the current logo unchanged.
                                if (File.Exists(fileFullPath))
                                {
                                    UIModel?.homeFragment?.SetLogoByExternalImage(fileFullPath);
                                }
                            }
                            else
                            {
                                // Without an external path, the image name is handed to the home
                                // fragment as a drawable name.
                                String str = motorVinData.ImgName;
                                if (str != null)
                                {
                                    UIModel?.homeFragment?.SetBitmapByDrawableID(str);
                                }
                            }
                        }

                        // An ECU with no live-data ids skips the monitor-id step.
                        if (DataModel.AllEcuLvIds.ToList().Count <= 0)
                        {
                            Status = StateMachineStatus.MSG_SETTING_ECU_INFO_AND_DATABASE_OK;
                        }
                        else
                        {
                            Status = StateMachineStatus.MSG_SETTING_MONITTOR_DATA_ID;
                        }
                    }
                    else if (ret <= 0)
                    {
                        Status = StateMachineStatus.MSG_DEVICE_READ_INFO;
                    }
                    Enqueue(Status);
                    break;
                }
            // Reads the fuel consumption, converts it in the data model, and then closes the
            // dialogs. Failure returns to read-info.
            case StateMachineStatus.MSG_SETTING_FUEL_CONSUMPTION:
                {
                    Status = StateMachineStatus.MSG_SETTING_FUEL_CONSUMPTION;
                    BLEComModel.SettingCmd(VdiCommand.GetFuelConsumptionCmd);
                    int ret = BLEComModel.ComProcess(CommMode.COMMUNICATION_INFO);
                    if (ret > 0)
                    {
                        mDataModel.ConvertInfoValue2FuelConsumption();
                        Status = StateMachineStatus.MSG_UI_CloseAlertDialog;
                    }
                    else if (ret <= 0)
                    {
                        Status = StateMachineStatus.MSG_DEVICE_READ_INFO;
                    }
                    Enqueue(Status);
                    break;
                }
            // Requests the ECU's live-data id list from the device. The debug toast with the id
            // count appears only when MainActivity.DEBUG is set.
            case StateMachineStatus.MSG_SETTING_ECU_INFO_AND_DATABASE_OK:
                {
                    Status = StateMachineStatus.MSG_SETTING_ECU_INFO_AND_DATABASE_OK;
                    int ret = BLEComModel.ComProcess(CommMode.COMMUNICATION_LV_ID);

                    if (ret > 0)
                    {
                        mActivity.RunOnUiThread(() => {
                            if (MainActivity.DEBUG)
                            {
                                Toast.MakeText(mContext.ApplicationContext, "All Ecu Lv ID Count : " + mDataModel.AllEcuLvIds.Count, ToastLength.Short).Show();
                            }

                        });

                        // Success sets the DTC read as the next status, and the current page also
                        // queues its own follow-up work. A result other than >0 or -1 retries this
                        // step.
                        Status = StateMachineStatus.Communication_Remote_Read_DTC;
                        // AccordingPageContinueOperation may empty the queue, but Status is queued
                        // after it returns, so the DTC read still follows.
                        AccordingPageContinueOperation();
                        UIModel.Instance.CloseProgressDialog();
                    }
                    else if (ret == -1)
                    {
                        Status = StateMachineStatus.MSG_DEVICE_READ_INFO;
                    }
                    Enqueue(Status);
                    break;
                }
            // Reads the gesture value once. No follow-up is queued.
            case StateMachineStatus.MSG_SETTING_GESTURE:
                {
                    BLEComModel.ReadGestureValue();
                    break;
                }



            #region  LV, DM
            case StateMachineStatus.MSG_SETTING_MONITTOR_DATA_ID:
                {
                    System.Console.WriteLine("Start Communication_LV");
                    // While disconnected, the queue is reduced to this single request, which
                    // retries until the link returns.
                    if (!BLEComModel.IsConnected)
                    {
                        this.RemoveAllMessage();
                        Status = StateMachineStatus.MSG_SETTING_MONITTOR_DATA_ID;
                        Enqueue(Status);
                        break;
                    }
                    Status = StateMachineStatus.MSG_SETTING_MONITTOR_DATA_ID;
                    // Both null checks retry by queuing this step again instead of failing.
                    if (DataModel == null)
                    {
                        Enqueue(Status);
                        break;
                    }
                    // All page selections below index into, or check against, this full id list of
                    // the current ECU.
                    List<int> ids = DataModel.AllEcuLvIds;
                    if (ids == null)
                    {
                        Enqueue(Status);
                        break;
                    }
                    // Built fresh for each pass. Pages the switch does not list leave it empty.
                    List<int> uploadLvIds = new List<int>();
                    Page currentPage = UIModel.CurrentPage;
                    switch (currentPage)
                    {
                        case Page.LiveDataPage:
                            // Only positions that exist in the full id list are mapped to ids, and
                            // duplicates are skipped.
                            List<int> positions = DranoLix.LiveDataFragment.LiveDataPositions;
                            int sendId = 0;
                            foreach (int position in positions)
                            {
                                if (ids.Count > position)
                                {
                                    sendId = ids[position];
                                    if (!uploadLvIds.Contains(sendId))
                                    {
                                        uploadLvIds.Add(sendId);
                                    }
                                }

                            }

                            // The id of the monitored item is added too, unless it is already in
                            // the list.
                            if (LiveDataFragment.Instance.dmData != null && !uploadLvIds.Contains((int)LiveDataFragment.Instance.dmData.ID))
                            {
                                uploadLvIds.Add((int)LiveDataFragment.Instance.dmData.ID);
                            }

                            // Id 0x02 is always requested on the live-data page, together with the
                            // extra ids listed for the current ECU in dictLiveDataItems.
                            if (!uploadLvIds.Contains(0x02))
                            {
                                uploadLvIds.Add(0x02);
                            }

                            // An ECU without an entry in dictLiveDataItems throws
                            // KeyNotFoundException. It is caught, so that ECU simply gets no extra
                            // ids.
                            try
                            {
                                foreach (var addedLiveDataItem in dictLiveDataItems[DataModel.EcuID])
                                {
                                    if (!uploadLvIds.Contains(addedLiveDataItem) && ids.Contains(addedLiveDataItem))
                                    {
                                        uploadLvIds.Add(addedLiveDataItem);
                                    }
                                }
                            }
                            catch (Exception)
                            {

                            }
                            break;
                        // The list starts empty here, so the gear-shift page requests only id
                        // 0x02.
                        case Page.GearShiftPage:
                            if (!uploadLvIds.Contains(0x02))
                            {
                                uploadLvIds.Add(0x02);
                            }
                            break;
                        // The list is new and empty, so each check adds its id and the request
                        // holds exactly 0xF3C, 0xF3D and 0xF40.
                        case Page.ResetDataPage:
                            uploadLvIds.Clear();
                            if (!uploadLvIds.Contains(0xF3C))
                            {
                                uploadLvIds.Add(0xF3C);
                            }

                            if (!uploadLvIds.Contains(0xF3D))
                            {
                                uploadLvIds.Add(0xF3D);
                            }

                            if (!uploadLvIds.Contains(0xF40))
                            {
                                uploadLvIds.Add(0xF40);
                            }
                            break;
                        case Page.ValvePage:
                            // The valve page requests only id 30.
                            uploadLvIds.Clear();
                            if (!uploadLvIds.Contains(30))
                            {
                                uploadLvIds.Add(30);
                            }
                            break;
                        case Page.LvIconPage:
                            // The icon page sends the fragment's own id list as it is, including
                            // any duplicates it holds.
                            uploadLvIds.Clear();
                            uploadLvIds.AddRange(LVIconFragment.mList);
                            break;
                        case Page.TestFuncPage:
                            uploadLvIds.Clear();
                            // The test page requests at most the first 16 ids.
                            if (mDataModel.AllEcuLvIds.Count <= 16)
                            {
                                uploadLvIds.AddRange(mDataModel.AllEcuLvIds);
                            }
                            else
                            {
                                // Example: 40 ids give GetRange(0, 16), which is the ids at
                                // positions 0 to 15.
                                uploadLvIds.AddRange(mDataModel.AllEcuLvIds.GetRange(0, 16));
                            }
                            break;
                        case Page.StartFinishPage:
                        case Page.DataMonitorMode:
                        case Page.ProfessionalMode:
                            uploadLvIds.Clear();
                            // Without a cloud fragment the list stays empty.
                            if (UIModel.Instance.lvCloudFragment != null)
                            {
                                uploadLvIds.AddRange(UIModel.Instance.lvCloudFragment.CurrentSendLvItemsForLvCloud);
                            }
                            
                            break;
                        case Page.LvCloudPage:
                            uploadLvIds.Clear();
                            if (UIModel.Instance.lvCloudFragment != null)
                            {
                                uploadLvIds.AddRange(UIModel.Instance.lvCloudFragment.CurrentSendLvItemsForLvCloud);
                            }                          
                            break;
                    }

                    // Ids are sent ten per command, each as a big-endian 16-bit value. For
                    // example, id 205 (0x00CD) is written as 00 CD, so a chunk of 10 ids is 20
                    // bytes. Every chunk queues the resulting status again.
                    foreach (var uploadLvIdChunk in uploadLvIds.ChunkBy(10))
                    {
                        // The capacity given is only a starting size. The stream grows to fit the
                        // 2 bytes written for each id.
                        using (MemoryStream sw = new MemoryStream(uploadLvIdChunk.Count))
                        {
                            ByteBufferWriter bw = new ByteBufferWriter(sw, ByteOrder.BIG_ENDIAN);
                            foreach (int uploadLvId in uploadLvIdChunk)
                            {
                                // Casting to short keeps the low 16 bits, so 0xF3C is written as
                                // 0F 3C.
                                bw.Write((short)uploadLvId);
                            }
                            // The buffer is cloned so the command held by BLEComModel does not
                            // share the stream's array.
                            BLEComModel.SettingCmd((byte[])sw.ToArray().Clone());
                        }
                        // Each chunk is sent as its own live-data command, and its result is
                        // handled separately.
                        int ret = BLEComModel.ComProcess(CommMode.COMMUNICATION_LV);

                        if (ret > 0)
                        {
                            Status = StateMachineStatus.MSG_UI_CloseAlertDialog;
                            // In professional mode a successful chunk also sets the status text,
                            // marks the live-data send as succeeded, and reports to the control
                            // channel.
                            if (UIModel.CurrentPage == Page.ProfessionalMode)
                            {
                                string text = mContext.Resources.GetString(Resource.String.start_lv_uploads);
                                UIModel.ProfessionalFragment.StatusText = text;
                                UIModel.DMFragment.IsAmqCtrlChLvSendSucceeded = true;
                                UIModel.DMFragment.SendCmdToAmqCtrlCh<ushort>(CtrlCmdFunction.CCF_STOP_PROFESSIONAL_DATA_RECORDING, 1, 1);
                            }

                        }
                        else if (ret == -1)
                        {
                            if (UIModel.CurrentPage == Page.ProfessionalMode)
                            {
                                string text = mContext.Resources.GetString(Resource.String.start_lv_uploads_failed);
                                UIModel.ProfessionalFragment.StatusText = text;
                                UIModel.DMFragment.IsAmqCtrlChLvSendSucceeded = false;
                            }
                        }
                        // Status is not reset between chunks. A failing chunk therefore queues
                        // this whole id request again only if no earlier chunk in this pass
                        // succeeded.
                        Enqueue(Status);
                    }
                    System.Console.WriteLine("End Communication_LV");
                    break;
                }
            // Stops live-data streaming once. Nothing is queued after it.
            case StateMachineStatus.Communication_LV_STOP:
                {
                    BLEComModel.ComProcess(CommMode.COMMUNICATION_LV_STOP);
                    break;
                }
            // Reads live-data values and retries until the read succeeds, then closes the dialogs.
            case StateMachineStatus.MSG_SETTING_MONITTOR_DATA:
                {
                    Status = StateMachineStatus.MSG_SETTING_MONITTOR_DATA;
                    int ret = BLEComModel.ComProcess(CommMode.COMMUNICATION_READ_LV_VALUE);
                    if (ret > 0)
                    {
                        Status = StateMachineStatus.MSG_UI_CloseAlertDialog;
                    }
                    Enqueue(Status);
                    break;
                }
            #endregion
            #region Gear Shift
            // No status is queued here, so the read runs once per request whatever its result.
            case StateMachineStatus.MSG_SETTING_READ_SHIFT:
                {
                    Status = StateMachineStatus.MSG_SETTING_READ_SHIFT;
                    if (BLEComModel.ComProcess(CommMode.COMMUNICATION_READ_LV_VALUE) > 0)
                    {
                        Status = StateMachineStatus.MSG_UI_CloseAlertDialog;
                    }
                    break;
                }
            #endregion
            #region DTC Communication
            case StateMachineStatus.MSG_SETTING_READ_DTC:
                {
                    // DTC reads and clears share MutexLocker so that a clear cannot interleave
                    // with a read on the device.
                    lock (MutexLocker)
                    {
                        // DTC reads run only on the DTC, home, test and data-monitor pages; on any
                        // other page the request is dropped.
                        if (UIModel.Instance.CurrentPage != Page.DtcPage &&
                            UIModel.Instance.CurrentPage != Page.HomePage &&
                            UIModel.Instance.CurrentPage != Page.TestFuncPage &&
                            UIModel.Instance.CurrentPage != Page.DataMonitorMode)
                        {
                            break;
                        }

                        // Any positive result counts as success. Any other result queues this read
                        // again below.
                        if (BLEComModel.ComProcess(CommMode.COMMUNICATION_DTC) > 0)
                        {
                            if (UIModel.CurrentPage == Page.DtcPage || UIModel.CurrentPage == Page.DataMonitorMode)
                            {
                                // On the DTC and data-monitor pages another read is posted one
                                // second later on the UI handler. No immediate status is
                                // queued, so only that delayed read follows.
                                MainActivity.handler.PostDelayed(() =>
                                {
                                    Status = StateMachineStatus.MSG_SETTING_READ_DTC;
                                    Enqueue(Status);
                                }, 1000);
                            }
                            else
                            {
                                Status = StateMachineStatus.MSG_UI_CloseAlertDialog;
                                Enqueue(Status);
                            }
                            break;
                        }

                        Status = StateMachineStatus.MSG_SETTING_READ_DTC;
                        Enqueue(Status);
                    }
                    break;
                }
            #endregion
            #region Actuator Mode
            // Sends the valve actuator command. Success toasts the mode and closes the dialogs,
            // and failure retries.
            case StateMachineStatus.MSG_SETTING_ACTUATOR_MODE:
                {
                    Status = StateMachineStatus.MSG_SETTING_ACTUATOR_MODE;
                    int ret = BLEComModel.ComProcess(CommMode.COMMUNICATION_ACT_VALVE);
                    if (ret > 0)
                    {
                        Status = StateMachineStatus.MSG_UI_CloseAlertDialog;
                        string fpMessage = "Mode Actuator Succeeded.";

                        mActivity.RunOnUiThread(() =>
                        {
                            // ValveMode is read when the UI action runs. Example: DemoMode2 shows
                            // "Demo 2 Mode Actuator Succeeded.", and DeActuator replaces the whole
                            // text with "Exit Actuator Mode".
                            switch (DataModel.ValveMode)
                            {
                                case ValveMode.DeActuator:
                                    fpMessage = "Exit Actuator Mode";
                                    break;
                                case ValveMode.DemoMode1:
                                    fpMessage = "Demo 1 " + fpMessage;
                                    break;
                                case ValveMode.DemoMode2:
                                    fpMessage = "Demo 2 " + fpMessage;
                                    break;
                                case ValveMode.DemoMode3:
                                    fpMessage = "Demo 3 " + fpMessage;
                                    break;

                            }
                            Toast.MakeText(mContext.ApplicationContext, fpMessage, ToastLength.Short).Show();
                        });
                    }
                    Enqueue(Status);
                    break;
                }
            #endregion
            #region Communication_Start0_100
            // Turns the 0-100 measurement on. A confirmed setting moves on to the speed-time
            // calculation; otherwise this step retries.
            case StateMachineStatus.COMMUNICATION_START0_100:
                {
                    Status = StateMachineStatus.COMMUNICATION_START0_100;
                    BLEComModel.SettingCmd(VdiCommand.Setting0_100_ON);
                    if (BLEComModel.ComProcess(CommMode.COMMUNICATION_SETTING) > 0)
                    {
                        if (BLEComModel.SettingResultValue == true)
                        {
                            Status = StateMachineStatus.COMMUNICATION_SpeedTimeCalc;
                            myDebug.WriteLine("Setting_Start0_100 Cmd OK.");
                        }
                    }

                    Enqueue(Status);
                    // Marks the next completed log download to be saved as the 0-100 file; the
                    // 0-400 start below uses 2.
                    useLogDataName = 1;
                    break;
                }
            #endregion
            #region Communication_Stop0_100
            // Turns the 0-100 measurement off and retries until the device confirms the setting.
            case StateMachineStatus.COMMUNICATION_STOP0_100:
                {
                    Status = StateMachineStatus.COMMUNICATION_STOP0_100;
                    BLEComModel.SettingCmd(VdiCommand.Setting0_100_OFF);
                    if (BLEComModel.ComProcess(CommMode.COMMUNICATION_SETTING) > 0)
                    {
                        if (BLEComModel.SettingResultValue == true)
                        {
                            Status = StateMachineStatus.MSG_UI_CloseAlertDialog;
                            myDebug.WriteLine("Setting_Stop0_100 Cmd OK.");
                        }
                    }

                    Enqueue(Status);
                    break;
                }
            #endregion
            #region Communication_Start0_400
            // Same as the 0-100 start, but with the 0-400 command. The useLogDataName value of 2
            // set below selects S0_400.bin for the next finished log.
            case StateMachineStatus.COMMUNICATION_START0_400:
                {
                    Status = StateMachineStatus.COMMUNICATION_START0_400;
                    BLEComModel.SettingCmd(VdiCommand.Setting0_400_ON);
                    if (BLEComModel.ComProcess(CommMode.COMMUNICATION_SETTING) > 0)
                    {
                        if (BLEComModel.SettingResultValue == true)
                        {
                            Status = StateMachineStatus.COMMUNICATION_SpeedTimeCalc;
                            myDebug.WriteLine("Setting_Start0_400 Cmd OK.");
                        }
                    }

                    Enqueue(Status);
                    useLogDataName = 2;
                    break;
                }
            #endregion
            #region Communication_Stop0_400
            // Turns the 0-400 measurement off and retries until the device confirms the setting.
            case StateMachineStatus.COMMUNICATION_STOP0_400:
                {
                    Status = StateMachineStatus.COMMUNICATION_STOP0_400;
                    BLEComModel.SettingCmd(VdiCommand.Setting0_400_OFF);
                    if (BLEComModel.ComProcess(CommMode.COMMUNICATION_SETTING) > 0)
                    {
                        if (BLEComModel.SettingResultValue == true)
                        {
                            Status = StateMachineStatus.MSG_UI_CloseAlertDialog;
                            myDebug.WriteLine("Setting_Stop0_400 Cmd OK.");
                        }
                    }

                    Enqueue(Status);
                    break;
                }
            #endregion
            #region Communication_Log
            case StateMachineStatus.ExportZero2HundredDB:
            case StateMachineStatus.ExportZero24HundredDB:
                {
                    // Status keeps whichever export was requested, so a failed log read retries
                    // that same export. Both exports send the same log command.
                    Status = status;
                    if (BLEComModel.ComProcess(CommMode.COMMUNICATION_LOG) > 0)
                    {
                        Status = StateMachineStatus.MSG_UI_CloseAlertDialog;
                        myDebug.WriteLine("Communication_Log OK.");
                    }

                    Enqueue(Status);
                    break;
                }
            #endregion
            #region Communication_SpeedTimeCalc
            case StateMachineStatus.COMMUNICATION_SpeedTimeCalc:
                {
                    // Sends the speed-time calculation command in live-data mode and retries until
                    // it succeeds.
                    Status = StateMachineStatus.COMMUNICATION_SpeedTimeCalc;
                    BLEComModel.SettingCmd(VdiCommand.StartSpeedTimeCalcCmd);
                    if (BLEComModel.ComProcess(CommMode.COMMUNICATION_LV) > 0)
                    {
                        Status = StateMachineStatus.MSG_UI_CloseAlertDialog;
                        myDebug.WriteLine("Communication_SpeedTimeCalc Cmd OK.");
                    }
                    Enqueue(Status);
                    break;
                }
            #endregion
            #region Communication_ClearDTC
            // Local DTC clear. The command is sent under the same lock as the DTC read, and
            // success queues the dialog-close step.
            case StateMachineStatus.COMMUNICATION_ClearDTC:
                {
                    lock (MutexLocker)
                    {
                        BLEComModel.SettingCmd(VdiCommand.ClearDtcCmd);
                        // A failed clear re-queues itself, so it keeps retrying until the device
                        // confirms.
                        if (BLEComModel.ComProcess(CommMode.COMMUNICATION_SETTING) > 0)
                        {
                            if (BLEComModel.SettingResultValue == true)
                            {
                                Enqueue(StateMachineStatus.MSG_UI_CloseAlertDialog);
                                myDebug.WriteLine("Communication_ClearDTC Cmd OK.");
                                break;
                            }
                        }

                        Enqueue(StateMachineStatus.COMMUNICATION_ClearDTC);
                        myDebug.WriteLine("Communication_ClearDTC Cmd Failed.");
                    }
                    break;
                }
            #endregion
            #region Communication_TestPresent
            // Results that are neither positive nor -100 retry without touching the counter. While
            // disconnected, each -100 raises the counter and the step keeps retrying.
            case StateMachineStatus.COMMUNICATION_TestPresent:
                {
                    Status = StateMachineStatus.COMMUNICATION_TestPresent;
                    int ret = BLEComModel.ComProcess(CommMode.COMMUNICATION_TEST_PRESENT);

                    if (ret > 0)
                    {
                        testPresentErrorCount = 0;
                        Status = StateMachineStatus.MSG_UI_CloseAlertDialog;
                        myDebug.WriteLine("Communication_TestPresent Cmd OK.");
                        break;
                    }
                    else if(ret == -100)
                    {
                        // A -100 result is tolerated twice while connected. On the third, the
                        // counter resets and the test-present request is dropped instead of
                        // re-queued.
                        if (BLEComModel.IsConnected && testPresentErrorCount >= 2 )
                        {
                            testPresentErrorCount = 0;
                            break;
                        }
                        else
                        {
                            testPresentErrorCount++;
                        }

                    }

                    Enqueue(Status);
                    break;
                }
            #endregion
            #region Communication_WriteMemory_For_Setting
            #region WriteMemory_SunModeBrightness

            // Writes the day brightness from the settings fragment. The result is only logged, and
            // the step is neither retried nor followed by another state.
            case StateMachineStatus.WriteMemory_SunModeBrightness:
                {
                    Status = StateMachineStatus.WriteMemory_SunModeBrightness;
                    writeMemoryKeyValues.Clear();
                    // Settings come from the fragment registered as "settingFragment"; a missing
                    // key throws KeyNotFoundException, which DoSomething catches.
                    int wmVal = ((SettingFragment)mFragmentTable["settingFragment"]).SunBrightness;

                    // Each write sends exactly one key and value; the key numbers are device
                    // memory addresses used as given.
                    writeMemoryKeyValues.Add(200, wmVal);

                    BLEComModel.SettingCmd(VdiCommand.SettingWriteMemoryCommand(writeMemoryKeyValues));

                    if (BLEComModel.ComProcess(CommMode.COMMUNICATION_READ_WRITE_MEMORY) > 0)
                    {
                        myDebug.WriteLine("WriteMemory_SunModeBrightness Cmd OK. Write Value : {0}", wmVal);
                    }
                    else
                    {
                        myDebug.WriteLine("WriteMemory_SunModeBrightness Cmd Failed. ");
                    }
                    break;
                }
            #endregion
            #region WriteMemory_NightModeBrightness
            // Writes the night brightness to address 201. The result is logged but not retried.
            case StateMachineStatus.WriteMemory_NightModeBrightness:
                {
                    Status = StateMachineStatus.WriteMemory_NightModeBrightness;
                    writeMemoryKeyValues.Clear();

                    int wmVal = ((SettingFragment)mFragmentTable["settingFragment"]).NightBrightness;
                    writeMemoryKeyValues.Add(201, wmVal);
                    BLEComModel.SettingCmd(VdiCommand.SettingWriteMemoryCommand(writeMemoryKeyValues));

                    if (BLEComModel.ComProcess(CommMode.COMMUNICATION_READ_WRITE_MEMORY) > 0)
                    {
                        myDebug.WriteLine("WriteMemory_NightModeBrightness Cmd OK. Write Value : {0}", wmVal);
                    }
                    else
                    {
                        myDebug.WriteLine("WriteMemory_NightModeBrightness Cmd Failed. ");
                    }
                    break;
                }
            #endregion
            #region WriteMemory_ValveNormalMode

            case StateMachineStatus.WriteMemory_ValveNormalMode:
                {
                    Status = StateMachineStatus.WriteMemory_ValveNormalMode;
                    writeMemoryKeyValues.Clear();

                    int wmVal = ((SettingFragment)mFragmentTable["settingFragment"]).ValveNormalOpenCloseMode; // 0 Open 1 Close

                    writeMemoryKeyValues.Add(202, wmVal);
                    BLEComModel.SettingCmd(VdiCommand.SettingWriteMemoryCommand(writeMemoryKeyValues));
                    if (BLEComModel.ComProcess(CommMode.COMMUNICATION_READ_WRITE_MEMORY) > 0)
                    {
                        myDebug.WriteLine("WriteMemory_ValveNormalMode Cmd OK. Write Value : {0}", wmVal);
                    }
                    else
                    {
                        myDebug.WriteLine("WriteMemory_ValveNormalMode Cmd Failed. ");
                    }
                    break;
                }
            #endregion
            #region WriteMemory_Auto_Mode_1_Rpm
            // The auto-mode settings use three addresses per mode n: RPM at 3n-2, TPS at 3n-1 and
            // delay time at 3n. Example: mode 2 uses 0x04, 0x05 and 0x06.
            case StateMachineStatus.WriteMemory_Auto_Mode_1_Rpm:
                {
                    Status = StateMachineStatus.WriteMemory_Auto_Mode_1_Rpm;
                    writeMemoryKeyValues.Clear();

                    // The value comes from the fragment's getter and is stored as a float in the
                    // key-value map.
                    float wmVal = ((SettingFragment)mFragmentTable["settingFragment"]).GetAutoMode1RpmText();
                    writeMemoryKeyValues.Add(0x01, wmVal);
                    BLEComModel.SettingCmd(VdiCommand.SettingWriteMemoryCommand(writeMemoryKeyValues));
                    if (BLEComModel.ComProcess(CommMode.COMMUNICATION_READ_WRITE_MEMORY) > 0)
                    {
                        myDebug.WriteLine("WriteMemory_ValveAutoMode1RpmSetting Cmd OK. Write Value : {0}", wmVal);
                    }
                    else
                    {
                        myDebug.WriteLine("WriteMemory_ValveAutoMode1RpmSetting Cmd Failed. ");
                    }
                    break;
                }
            #endregion
            #region WriteMemory_Auto_Mode_2_Rpm         
            case StateMachineStatus.WriteMemory_Auto_Mode_2_Rpm:
                {
                    Status = StateMachineStatus.WriteMemory_Auto_Mode_2_Rpm;
                    writeMemoryKeyValues.Clear();

                    float wmVal = ((SettingFragment)mFragmentTable["settingFragment"]).GetAutoMode2RpmText();
                    writeMemoryKeyValues.Add(0x04, wmVal);
                    BLEComModel.SettingCmd(VdiCommand.SettingWriteMemoryCommand(writeMemoryKeyValues));
                    if (BLEComModel.ComProcess(CommMode.COMMUNICATION_READ_WRITE_MEMORY) > 0)
                    {
                        myDebug.WriteLine("WriteMemory_ValveAutoMode2RpmSetting Cmd OK. Write Value : {0}", wmVal);
                    }
                    else
                    {
                        myDebug.WriteLine("WriteMemory_ValveAutoMode2RpmSetting Cmd Failed. ");
                    }
                    break;
                }
            #endregion
            #region WriteMemory_Auto_Mode_3_Rpm         
            case StateMachineStatus.WriteMemory_Auto_Mode_3_Rpm:
                {
                    Status = StateMachineStatus.WriteMemory_Auto_Mode_3_Rpm;
                    writeMemoryKeyValues.Clear();

                    float wmVal = ((SettingFragment)mFragmentTable["settingFragment"]).GetAutoMode3RpmText();
                    writeMemoryKeyValues.Add(0x07, wmVal);
                    BLEComModel.SettingCmd(VdiCommand.SettingWriteMemoryCommand(writeMemoryKeyValues));
                    if (BLEComModel.ComProcess(CommMode.COMMUNICATION_READ_WRITE_MEMORY) > 0)
                    {
                        myDebug.WriteLine("WriteMemory_ValveAutoMode3RpmSetting Cmd OK. Write Value : {0}", wmVal);
                    }
                    else
                    {
                        myDebug.WriteLine("WriteMemory_ValveAutoMode3RpmSetting Cmd Failed. ");
                    }
                    break;
                }
            #endregion
            #region WriteMemory_Auto_Mode_1_Tps           
            case StateMachineStatus.WriteMemory_Auto_Mode_1_Tps:
                {
                    Status = StateMachineStatus.WriteMemory_Auto_Mode_1_Tps;
                    writeMemoryKeyValues.Clear();

                    float wmVal = ((SettingFragment)mFragmentTable["settingFragment"]).GetAutoMode1TpsText();
                    writeMemoryKeyValues.Add(0x02, wmVal);
                    BLEComModel.SettingCmd(VdiCommand.SettingWriteMemoryCommand(writeMemoryKeyValues));
                    if (BLEComModel.ComProcess(CommMode.COMMUNICATION_READ_WRITE_MEMORY) > 0)
                    {
                        myDebug.WriteLine("WriteMemory_ValveAutoMode1TpsSetting Cmd OK. Write Value : {0}", wmVal);
                    }
                    else
                    {
                        myDebug.WriteLine("WriteMemory_ValveAutoMode1TpsSetting Cmd Failed. ");
                    }
                    break;
                }
            #endregion
            #region WriteMemory_Auto_Mode_2_Tps          
            case StateMachineStatus.WriteMemory_Auto_Mode_2_Tps:
                {
                    Status = StateMachineStatus.WriteMemory_Auto_Mode_2_Tps;
                    writeMemoryKeyValues.Clear();

                    float wmVal = ((SettingFragment)mFragmentTable["settingFragment"]).GetAutoMode2TpsText();
                    writeMemoryKeyValues.Add(0x05, wmVal);
                    BLEComModel.SettingCmd(VdiCommand.SettingWriteMemoryCommand(writeMemoryKeyValues));
                    if (BLEComModel.ComProcess(CommMode.COMMUNICATION_READ_WRITE_MEMORY) > 0)
                    {
                        myDebug.WriteLine("WriteMemory_ValveAutoMode2TpsSetting Cmd OK. Write Value : {0}", wmVal);
                    }
                    else
                    {
                        myDebug.WriteLine("WriteMemory_ValveAutoMode2TpsSetting Cmd Failed. ");
                    }
                    break;
                }
            #endregion
            #region WriteMemory_Auto_Mode_3_Tps           
            case StateMachineStatus.WriteMemory_Auto_Mode_3_Tps:
                {
                    Status = StateMachineStatus.WriteMemory_Auto_Mode_3_Rpm;
                    writeMemoryKeyValues.Clear();

                    float wmVal = ((SettingFragment)mFragmentTable["settingFragment"]).GetAutoMode3TpsText();
                    writeMemoryKeyValues.Add(0x08, wmVal);
                    BLEComModel.SettingCmd(VdiCommand.SettingWriteMemoryCommand(writeMemoryKeyValues));
                    if (BLEComModel.ComProcess(CommMode.COMMUNICATION_READ_WRITE_MEMORY) > 0)
                    {
                        myDebug.WriteLine("WriteMemory_ValveAutoMode3TpsSetting Cmd OK. Write Value : {0}", wmVal);
                    }
                    else
                    {
                        myDebug.WriteLine("WriteMemory_ValveAutoMode3TpsSetting Cmd Failed. ");
                    }
                    break;
                }
            #endregion
            #region WriteMemory_Auto_Mode_1_DelayTime           
            case StateMachineStatus.WriteMemory_Auto_Mode_1_DelayTime:
                {
                    Status = StateMachineStatus.WriteMemory_Auto_Mode_1_DelayTime;
                    writeMemoryKeyValues.Clear();

                    float wmVal = ((SettingFragment)mFragmentTable["settingFragment"]).GetAutoMode1DelaytimeText();
                    writeMemoryKeyValues.Add(0x03, wmVal);
                    BLEComModel.SettingCmd(VdiCommand.SettingWriteMemoryCommand(writeMemoryKeyValues));
                    if (BLEComModel.ComProcess(CommMode.COMMUNICATION_READ_WRITE_MEMORY) > 0)
                    {
                        myDebug.WriteLine("WriteMemory_ValveAutoMode1DelayTimeSetting Cmd OK. Write Value : {0}", wmVal);
                    }
                    else
                    {
                        myDebug.WriteLine("WriteMemory_ValveAutoMode1DelayTimeSetting Cmd Failed. ");
                    }
                    break;
                }
            #endregion
            #region WriteMemory_Auto_Mode_2_DelayTime            
            case StateMachineStatus.WriteMemory_Auto_Mode_2_DelayTime:
                {
                    Status = StateMachineStatus.WriteMemory_Auto_Mode_2_DelayTime;
                    writeMemoryKeyValues.Clear();

                    float wmVal = ((SettingFragment)mFragmentTable["settingFragment"]).GetAutoMode2DelaytimeText();
                    writeMemoryKeyValues.Add(0x06, wmVal);
                    BLEComModel.SettingCmd(VdiCommand.SettingWriteMemoryCommand(writeMemoryKeyValues));
                    if (BLEComModel.ComProcess(CommMode.COMMUNICATION_READ_WRITE_MEMORY) > 0)
                    {
                        myDebug.WriteLine("WriteMemory_ValveAutoMode2DelayTimeSetting Cmd OK. Write Value : {0}", wmVal);
                    }
                    else
                    {
                        myDebug.WriteLine("WriteMemory_ValveAutoMode2DelayTimeSetting Cmd Failed. ");
                    }
                    break;
                }
            #endregion
            #region WriteMemory_Auto_Mode_3_DelayTime          
            case StateMachineStatus.WriteMemory_Auto_Mode_3_DelayTime:
                {
                    Status = StateMachineStatus.WriteMemory_Auto_Mode_3_DelayTime;
                    writeMemoryKeyValues.Clear();

                    float wmVal = ((SettingFragment)mFragmentTable["settingFragment"]).GetAutoMode3DelaytimeText();
                    writeMemoryKeyValues.Add(0x09, wmVal);
                    BLEComModel.SettingCmd(VdiCommand.SettingWriteMemoryCommand(writeMemoryKeyValues));
                    if (BLEComModel.ComProcess(CommMode.COMMUNICATION_READ_WRITE_MEMORY) > 0)
                    {
                        myDebug.WriteLine("WriteMemory_ValveAutoMode3DelayTimeSetting Cmd OK. Write Value : {0}", wmVal);
                    }
                    else
                    {
                        myDebug.WriteLine("WriteMemory_ValveAutoMode3DelayTimeSetting Cmd Failed. ");
                    }
                    break;
                }
            #endregion
            #endregion
            #region Communication_ReadMemory_For_Setting
            // On failure the status is left unqueued, so the read is not retried automatically.
            case StateMachineStatus.Communication_ReadMemory_For_Setting:
                {
                    Status = StateMachineStatus.Communication_ReadMemory_For_Setting;

                    if (this.Communication_ReadMemory_For_Setting_Method())
                    {
                        Status = StateMachineStatus.MSG_UI_CloseAlertDialog;
                    }
                    break;
                }
            #endregion
            // Sends the fixed fuel-clear memory command. No state follows, whatever the result.
            case StateMachineStatus.Communication_WriteMemory_For_ClearFuel:
                {

                    Status = StateMachineStatus.Communication_WriteMemory_For_ClearFuel;
                    BLEComModel.SettingCmd(VdiCommand.WriteMemory_ClearFuel);
                    if (BLEComModel.ComProcess(CommMode.COMMUNICATION_READ_WRITE_MEMORY) > 0)
                    {
                        Status = StateMachineStatus.MSG_UI_CloseAlertDialog;
                    }

                    break;
                }

            #region Do something for the Reset Data Page

            // Clears the odometer value by writing 0 to address 0xCB. The setting step below
            // writes to the same address.
            case StateMachineStatus.Communication_WriteMemory_For_ClearODO:
                {
                    Status = StateMachineStatus.Communication_WriteMemory_For_ClearODO;
                    writeMemoryKeyValues.Clear();

                    int wmVal = 0;
                    writeMemoryKeyValues.Add(0xCB, wmVal);

                    BLEComModel.SettingCmd(VdiCommand.SettingWriteMemoryCommand(writeMemoryKeyValues));

                    if (BLEComModel.ComProcess(CommMode.COMMUNICATION_READ_WRITE_MEMORY) > 0)
                    {
                        myDebug.WriteLine("Communication_WriteMemory_For_ClearODO Cmd OK. Write Value : {0}", wmVal);
                    }
                    else
                    {
                        myDebug.WriteLine("Communication_WriteMemory_For_ClearODO Cmd Failed. ");
                    }
                    break;
                }

            case StateMachineStatus.Communication_WriteMemory_For_SettingODO:
                {
                    Status = StateMachineStatus.Communication_WriteMemory_For_SettingODO;
                    writeMemoryKeyValues.Clear();

                    // The value comes from the maintenance fragment, so that fragment has to exist
                    // in UIModel.Instance.
                    float wmVal = UIModel.Instance.maintenanceFragment.odoRemind;
                    writeMemoryKeyValues.Add(0xCB, wmVal);

                    BLEComModel.SettingCmd(VdiCommand.SettingWriteMemoryCommand(writeMemoryKeyValues));

                    if (BLEComModel.ComProcess(CommMode.COMMUNICATION_READ_WRITE_MEMORY) > 0)
                    {
                        myDebug.WriteLine("Communication_WriteMemory_For_SettingODO Cmd OK. Write Value : {0}", wmVal);
                    }
                    else
                    {
                        myDebug.WriteLine("Communication_WriteMemory_For_SettingODO Cmd Failed. ");
                    }
                    break;
                }

            // Clears the trip value by writing 0 to address 0xCC.
            case StateMachineStatus.Communication_WriteMemory_For_ClearTrip:
                {
                    Status = StateMachineStatus.Communication_WriteMemory_For_ClearTrip;
                    writeMemoryKeyValues.Clear();

                    int wmVal = 0;
                    writeMemoryKeyValues.Add(0xCC, wmVal);

                    BLEComModel.SettingCmd(VdiCommand.SettingWriteMemoryCommand(writeMemoryKeyValues));

                    if (BLEComModel.ComProcess(CommMode.COMMUNICATION_READ_WRITE_MEMORY) > 0)
                    {
                        myDebug.WriteLine("Communication_WriteMemory_For_ClearTrip Cmd OK. Write Value : {0}", wmVal);
                    }
                    else
                    {
                        myDebug.WriteLine("Communication_WriteMemory_For_ClearTrip Cmd Failed. ");
                    }
                    break;
                }

            case StateMachineStatus.Communication_WriteMemory_For_SettingTrip:
                {
                    Status = StateMachineStatus.Communication_WriteMemory_For_SettingTrip;
                    writeMemoryKeyValues.Clear();

                    int wmVal = 0;
                    writeMemoryKeyValues.Add(0xCC, wmVal);

                    BLEComModel.SettingCmd(VdiCommand.SettingWriteMemoryCommand(writeMemoryKeyValues));

                    if (BLEComModel.ComProcess(CommMode.COMMUNICATION_READ_WRITE_MEMORY) > 0)
                    {
                        myDebug.WriteLine("Communication_WriteMemory_For_SettingTrip Cmd OK. Write Value : {0}", wmVal);
                    }
                    else
                    {
                        myDebug.WriteLine("Communication_WriteMemory_For_SettingTrip Cmd Failed. ");
                    }
                    break;
                }
            #endregion

            #region Remote Diagnostic Professional Data Monitor

            case StateMachineStatus.Communication_Remote_Diagnostic_Read:
                {
                    // stateCode counts remote-diagnostic rounds. Value 1 selects the init command
                    // in Start_Process, and MSG_DEVICE_READ_RECORD_MODE_OK resets it to 1.
                    stateCode++;
                    // The manager is a static field of the remote-diagnostic fragment. The
                    // producer and consumer belong to the fragment instance that UIModel holds.
                    AMQManager amqManager = DranoLix.RemoteDiagFragment.amqManager;
                    IMessageProducer messageProducer = UIModel.remoteDiagFragment.messageProducer;
                    IMessageConsumer messageConsumer = UIModel.remoteDiagFragment.messageConsumer;

                    // The buffer is the data model's last remote-diagnostic reply, taken once
                    // before the loop. The loop keeps sending that same array.
                    byte[] sendByteBuffer = DataModel.RemoteDiagRecvValues;

                    // This blocks the state-machine thread until the buffer is sent to the broker
                    // or remote diagnostics stops, polling every 100 ms. Any exception leaves the
                    // loop and still moves on to the write step.
                    while (true)
                    {
                        try
                        {
                            if (amqManager != null && amqManager.Enabled && sendByteBuffer != null && amqManager.SendMessage(messageProducer, sendByteBuffer))
                            {
                                var currentTime = DateTime.Now;
                                // Timestamps use the invariant culture with millisecond precision
                                // for the on-screen log.
                                string timeSeq = currentTime.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
                                string sendLog = string.Format("{0}\n{1}", timeSeq, BitConverter.ToString(sendByteBuffer));
                                UIModel.remoteDiagFragment.SetRemoteRecvTextViewCotent(sendLog);

                                break;
                            }

                            Thread.Sleep(100);
                            if (!DataModel.IsRemoteDiagnosticStart)
                            {
                                // Stopping remote diagnostics queues the exit command. The code
                                // below still queues the write step after it.
                                Enqueue(StateMachineStatus.MSG_DEVICE_READ_RECORD_MODE_OK);
                                break;
                            }
                        }
                        catch (Exception)
                        {
                            break;
                        }
                    }

                    Status = StateMachineStatus.Communication_Remote_Diagnostic_Write;
                    Enqueue(Status);
                    break;
                }
            // Waits for the next command from the broker and stores it as the BLE command for the
            // start step.
            case StateMachineStatus.Communication_Remote_Diagnostic_Write:
                {
                    AMQManager amqManager = DranoLix.RemoteDiagFragment.amqManager;
                    IMessageProducer messageProducer = UIModel.remoteDiagFragment.messageProducer;
                    IMessageConsumer messageConsumer = UIModel.remoteDiagFragment.messageConsumer;

                    byte[] recvByteBuffer = null;


                    while (true)
                    {
                        try
                        {
                            if (amqManager != null && amqManager.Enabled)
                            {
                                // This waits up to 500 ms for a broker message, then loops. The
                                // bytes received are forwarded unchanged as the next BLE command.
                                recvByteBuffer = amqManager.RecvBytesMessage(messageConsumer, 500);
                                if (recvByteBuffer != null)
                                {
                                    var currentTime = DateTime.Now;
                                    string timeSeq = currentTime.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
                                    string sendLog = string.Format("{0}\n{1}", timeSeq, BitConverter.ToString(recvByteBuffer));
                                    UIModel.remoteDiagFragment.SetRemoteSendTextViewCotent(sendLog);
                                    // The received array itself becomes the pending command. The
                                    // start step sends it unchanged when the broker relay is
                                    // enabled.
                                    BLEComModel.SettingCmd(recvByteBuffer);

                                    break;
                                }
                            }

                            if (!DataModel.IsRemoteDiagnosticStart)
                            {
                                break;
                            }
                        }
                        catch (Exception)
                        {
                            break;
                        }
                    }

                    // Without a received command (stopped, or the broker failed) the dongle gets
                    // the exit command instead of the last command again.
                    Status = recvByteBuffer != null ? StateMachineStatus.Communication_Remote_Diagnostic_Start_Process : StateMachineStatus.MSG_DEVICE_READ_RECORD_MODE_OK;
                    Enqueue(Status);
                    break;
                }
            // Sends the pending remote-diagnostic command in J1939 link mode. Success moves on to
            // reading the reply, and a lost link empties the queue.
            case StateMachineStatus.Communication_Remote_Diagnostic_Start_Process:
                {
                    Status = StateMachineStatus.Communication_Remote_Diagnostic_Start_Process;
                    BLEComModel.IsStartJ1939DataLinkProtocol = true;

                    // Without the broker relay, local fixed commands are sent instead. The first
                    // round uses the init command and later rounds use the live-data request. Byte
                    // 2 of these shared static arrays is overwritten on each send.
                    if (!DataModel.IsEnableAMQRemoteDiagnostic)
                    {
                        if (stateCode == 1)
                        {
                            VdiCommand.RemoteDiagnosticInit[2] = 0x09;
                            BLEComModel.SettingCmd(VdiCommand.RemoteDiagnosticInit);
                        }
                        else
                        {
                            VdiCommand.RemoteDiagnosticLvData[2] = 0x10;
                            BLEComModel.SettingCmd(VdiCommand.RemoteDiagnosticLvData);
                        }
                    }

                    int ret = BLEComModel.ComProcess(CommMode.COMMUNICATION_REMOTE_DIAGNOSTIC_WRITE);
                    if (ret > 0)
                    {
                        Status = StateMachineStatus.Communication_Remote_Diagnostic_Read_Process;
                        // J1939 mode is left on while the write keeps failing and is only cleared
                        // on success.
                        BLEComModel.IsStartJ1939DataLinkProtocol = false;
                        myDebug.WriteLine("Communication_Remote_Diagnostic_Write Cmd OK.");
                    }
                    else if (!BLEComModel.IsConnected)
                    {
                        this.RemoveAllMessage();
                        return;
                    }

                    // A stop request takes the place of a retry: the exit step is queued instead
                    // of this one.
                    if (!DataModel.IsRemoteDiagnosticStart)
                    {
                        Enqueue(StateMachineStatus.MSG_DEVICE_READ_RECORD_MODE_OK);
                        break;
                    }

                    if (ret == -100 && !BLEComModel.IsConnected)
                    {
                        break;
                    }

                    Enqueue(Status);
                    break;
                }
            // Reads the reply to the last command in J1939 link mode. The link mode is switched
            // off only after a successful read.
            case StateMachineStatus.Communication_Remote_Diagnostic_Read_Process:
                {
                    Status = StateMachineStatus.Communication_Remote_Diagnostic_Read_Process;
                    BLEComModel.IsStartJ1939DataLinkProtocol = true;

                    int ret = BLEComModel.ComProcess(CommMode.COMMUNICATION_REMOTE_DIAGNOSTIC_READ);
                    if (ret > 0)
                    {
                        // With the broker relay on, each reply goes back to the broker; without
                        // it, the loop sends the next local command.
                        if (DataModel.IsEnableAMQRemoteDiagnostic)
                        {
                            Status = StateMachineStatus.Communication_Remote_Diagnostic_Read;
                        }
                        else
                        {
                            Status = StateMachineStatus.Communication_Remote_Diagnostic_Start_Process;
                        }
                        BLEComModel.IsStartJ1939DataLinkProtocol = false;
                        myDebug.WriteLine("Communication_Remote_Diagnostic_Read Cmd OK.");
                        // Example without the broker: the first round sends the init command while
                        // stateCode is 1. This increment makes it 2, so later rounds send the
                        // live-data request.
                        stateCode++;
                    }
                    else if (!BLEComModel.IsConnected)
                    {
                        this.RemoveAllMessage();
                        return;
                    }

                    if (!DataModel.IsRemoteDiagnosticStart)
                    {
                        Enqueue(StateMachineStatus.MSG_DEVICE_READ_RECORD_MODE_OK);
                        break;
                    }

                    Enqueue(Status);
                    break;
                }
            // Sends the remote-diagnostic exit command once the device information is known, and
            // retries until SettingResultValue confirms it.
            case StateMachineStatus.MSG_DEVICE_READ_RECORD_MODE_OK:
                {
                    Status = StateMachineStatus.MSG_DEVICE_READ_RECORD_MODE_OK;
                    if (!IsReadOk)
                    {
                        Enqueue(Status);
                        break;
                    }

                    int ret = BLEComModel.ComProcess(CommMode.COMMUNICATION_REMOTE_DIAGNOSTIC_EXIT);
                    if (BLEComModel.SettingResultValue == true)
                    {
                        myDebug.WriteLine("Remote Diagnostic Exit Cmd OK.");
                        // After a confirmed exit, the round counter restarts so the next session
                        // begins with the init command again.
                        stateCode = 1;
                        break;
                    }

                    Enqueue(Status);
                    break;
                }
            #endregion

            #region Remote Diagnostic All Ecu Id

            // Asks the vehicle for its ECU id list with a write followed by a read. Success moves
            // on to the VIN request.
            case StateMachineStatus.Communication_AllEcuId_With_J1939_Protocol:
                {
                    Status = StateMachineStatus.Communication_AllEcuId_With_J1939_Protocol;
                    BLEComModel.IsStartJ1939DataLinkProtocol = true;

                    // These three request bytes are sent as given; their meaning is defined by the
                    // device protocol.
                    byte[] ecuIdsReqValues = { 0xF0, 0x0F, 0x44 };
                    BLEComModel.SettingCmd(ecuIdsReqValues);

                    int ret = BLEComModel.ComProcess(CommMode.COMMUNICATION_REMOTE_DIAGNOSTIC_WRITE);

                    if (ret > 0)
                    {
                        myDebug.WriteLine("Communication_AllEcuId_With_J1939_Protocol Write Cmd OK.");
                        ret = BLEComModel.ComProcess(CommMode.COMMUNICATION_REMOTE_DIAGNOSTIC_READ);
                        if (ret > 0)
                        {
                            myDebug.WriteLine("Communication_AllEcuId_With_J1939_Protocol Read Cmd OK.");
                            Status = StateMachineStatus.Communication_Remote_Vehicle_Information_VIN;
                            BLEComModel.IsStartJ1939DataLinkProtocol = false;
                        }
                        else if (!BLEComModel.IsConnected)
                        {
                            this.RemoveAllMessage();
                            return;
                        }
                    }
                    else
                    {


                        if (!BLEComModel.IsConnected)
                        {
                            this.RemoveAllMessage();
                            return;
                        }

                        // With remote diagnostics stopped, this case re-queues itself and keeps
                        // retrying.
                        if (!DataModel.IsRemoteDiagnosticStart)
                        {
                            Enqueue(Status);
                            break;
                        }
                    }

                    // A dropped link ends the step without re-queuing. Otherwise the step is
                    // queued again: the next state on success, or a retry of this one.
                    if (ret == -100 && !BLEComModel.IsConnected)
                    {
                        break;
                    }

                    Enqueue(Status);
                    break;
                }
            // The same write-then-read pattern as the ECU-id request, with its own three request
            // bytes. Success moves on to the model-code step.
            case StateMachineStatus.Communication_Remote_Vehicle_Information_VIN:
                {
                    Status = StateMachineStatus.Communication_Remote_Vehicle_Information_VIN;
                    BLEComModel.IsStartJ1939DataLinkProtocol = true;

                    byte[] vinReqValues = { 0xF0, 0x0F, 0x3F };

                    BLEComModel.SettingCmd(vinReqValues);

                    int ret = BLEComModel.ComProcess(CommMode.COMMUNICATION_REMOTE_DIAGNOSTIC_WRITE);

                    if (ret > 0)
                    {
                        myDebug.WriteLine("Communication_VIN_With_J1939_Protocol Write Cmd OK.");
                        ret = BLEComModel.ComProcess(CommMode.COMMUNICATION_REMOTE_DIAGNOSTIC_READ);
                        if (ret > 0)
                        {
                            myDebug.WriteLine("Communication_VIN_With_J1939_Protocol Read Cmd OK.");
                            Status = StateMachineStatus.MSG_SETTING_MODEL_CODE;
                            BLEComModel.IsStartJ1939DataLinkProtocol = false;
                        }
                        else if (!BLEComModel.IsConnected)
                        {
                            this.RemoveAllMessage();
                            return;
                        }
                    }
                    else
                    {


                        if (!BLEComModel.IsConnected)
                        {
                            this.RemoveAllMessage();
                            return;
                        }

                        if (!DataModel.IsRemoteDiagnosticStart)
                        {
                            Enqueue(Status);
                            break;
                        }
                    }

                    if (ret == -100 && !BLEComModel.IsConnected)
                    {
                        break;
                    }

                    Enqueue(Status);
                    break;
                }
            #endregion
            #region Remote Diagnostic See ECU Informations ( For Vehicle Informations page )

            // Reads every ECU-information item configured for the chosen ECUs, one write and one
            // read per item, and stores each reply in its item. It then shows the chosen ECU's
            // rows on the vehicle-information page.
            case StateMachineStatus.Communication_Remote_See_ECU_Informations:
                {
                    dialogMessage = mContext.GetString(Resource.String.get_ecu_info);
                    UIModel.SetProgerssDialogMessage(dialogMessage);
                    // The dialog is shown only if it is not already visible. Its text is updated
                    // either way.
                    if (!UIModel.IsProgressDialogShow)
                    {
                        UIModel.ShowProgressDialog();
                    }

                    Status = StateMachineStatus.Communication_Remote_See_ECU_Informations;
                    BLEComModel.IsStartJ1939DataLinkProtocol = true;
                    List<uint> choiceEcuIds = DataModel.EcuIdList;
                    Dictionary<uint, EcuInfoData> ecuInfoDatasCollection = null;

                    byte[] ecuInfoCmd = { 0xF0, 0, 0 };
                    var ecuInfoCmdCombinations = new List<byte[]>();
                    var motorVinData = DataModel.VinIcmUnpacker.MotorVinData;
                  

                    // Each key of this dictionary becomes one request command below, and each
                    // reply is stored back under the same key.
                    ecuInfoDatasCollection = DataModel.EcuInfoIcmDBHelper.AllEcuInfosByEcuIds(choiceEcuIds);

                    ecuInfoCmdCombinations.Clear();
                    foreach (uint ecuId in ecuInfoDatasCollection.Keys)
                    {
                        // The 16-bit ECU id goes into bytes 1 and 2, high byte first. For example,
                        // id 300 (0x012C) gives F0 01 2C. Only the low 16 bits of the id are kept.
                        ecuInfoCmd[1] = (byte)(ecuId >> 8);
                        ecuInfoCmd[2] = (byte)(ecuId);

                        if (!ecuInfoCmdCombinations.Contains(ecuInfoCmd))
                        {
                            // A clone is stored because ecuInfoCmd is reused and overwritten on
                            // every iteration. Storing the same array would leave every entry
                            // equal to the last id.
                            ecuInfoCmdCombinations.Add((byte[])ecuInfoCmd.Clone());
                        }
                    }

                    int ret = -1;

                    // Each command is a write followed by a read. The index moves on after a
                    // successful read, and also after a failed read while the link is still up.
                    for (int i = 0; i < ecuInfoCmdCombinations.Count; ++i)
                    {
                        BLEComModel.SettingCmd(ecuInfoCmdCombinations[i]);
                        ret = BLEComModel.ComProcess(CommMode.COMMUNICATION_REMOTE_DIAGNOSTIC_WRITE);

                        if (ret > 0)
                        {
                            myDebug.WriteLine("Communication_EcuInfos_With_J1939DataLink_Protocol Write Cmd OK.");
                            ret = BLEComModel.ComProcess(CommMode.COMMUNICATION_REMOTE_DIAGNOSTIC_READ);

                            if (ret > 0)
                            {
                                myDebug.WriteLine("Communication_EcuInfos_With_J1939DataLink_Protocol Read Cmd OK.");
                                // The ECU id is rebuilt from the two command bytes, high byte
                                // first. For example, bytes 0x01 0x2C give 300. This must match
                                // how the ids were split into ecuInfoCmd above.
                                int readEcuId = (ecuInfoCmdCombinations[i][1] << 8) + ecuInfoCmdCombinations[i][2];

                                if (!ecuInfoDatasCollection.ContainsKey((uint)readEcuId))
                                {
                                    continue;
                                }

                                // The reply is copied before it is sliced, so the stored bytes do
                                // not depend on the data model's buffer.
                                var recvValues = (byte[])DataModel.RemoteDiagRecvValues.Clone();
                                // The first byte of every remote-diagnostic reply is dropped
                                // before it is stored as RawValues. An empty reply would make the
                                // length -1 and throw.
                                ArraySegment<byte> recvBytes = new ArraySegment<byte>(recvValues, 1, recvValues.Length - 1);
                                // Example: a 5-byte reply is stored as its last 4 bytes.
                                ecuInfoDatasCollection[(uint)readEcuId].RawValues = recvBytes.ToArray();
                                continue;
                            }
                            else if (!BLEComModel.IsConnected)
                            {
                                this.RemoveAllMessage();
                                break;
                            }
                        }
                        else
                        {
                            if (!BLEComModel.IsConnected)
                            {
                                this.RemoveAllMessage();
                                break;
                            }

                            if (!DataModel.IsRemoteDiagnosticStart)
                            {
                                Enqueue(Status);
                                break;
                            }
                            else
                            {
                                // A failed write retries the same index: i-- cancels the loop's
                                // ++i. The loop therefore keeps spinning while the link is up and
                                // remote diagnostics are still started.
                                i--;
                                if (i < 0)
                                {
                                    i = 0;
                                }
                            }
                        }
                    }

                    uint choiceEcuId = DataModel.EcuID;
                    List<uint> currentValidEcuIds = DataModel.EcuIdList;
                    // When no ECU is chosen yet, the first valid id is shown instead. An empty or
                    // null list leaves choiceEcuId at 0.
                    if (choiceEcuId <= 0 && currentValidEcuIds != null && currentValidEcuIds.Count > 0)
                    {
                        choiceEcuId = currentValidEcuIds[0];
                    }

                    Dictionary<uint, EcuInfoData>.ValueCollection ecuInfoDatas = DataModel.EcuInfoDict.Values;
                    List<EcuInfoData> result = new List<EcuInfoData>();
                    var whereResult = ecuInfoDatas.Where(x => x.EcuID == choiceEcuId);
                    // Results are sorted by DisplayOrder only when some match, so the fragment
                    // gets rows in configured order or an empty list.
                    if (whereResult.Count() > 0)
                    {
                        whereResult = whereResult.OrderBy(x => x.DisplayOrder);
                    }

                    result.AddRange(whereResult);

                    // The refresh is posted to the UI thread, because the fragment's views are
                    // updated there.
                    mActivity.RunOnUiThread(() =>
                    {
                        UIModel.ecuInfoFragment.Refresh(result);
                    });

                    if (UIModel.IsProgressDialogShow)
                    {
                        UIModel.CloseProgressDialog();
                    }
                    Status = StateMachineStatus.MSG_UI_CloseAlertDialog;
                    BLEComModel.IsStartJ1939DataLinkProtocol = false;

                    // When the link dropped during the last command, the case returns without
                    // re-queuing and without marking the ECU info as read.
                    if (ret == -100 && !BLEComModel.IsConnected)
                    {
                        break;
                    }

                    // Only this path marks the ECU information as read, after the rows have been
                    // shown.
                    isAlreadyGetEcuInfo = true;
                    Enqueue(Status);
                    break;
                }
            #endregion

            #region Remote Diagnostic Vehicle Informations ( For Vehicle Informations page )

            // Reads the vehicle's ECU id list and model code, chooses the working ECU from them,
            // unpacks the vehicle data, shows the logo and VIN, and hands over to the
            // database-ready step.
            case StateMachineStatus.Communication_Remote_Vehicle_Informations:
                {
                    Status = StateMachineStatus.Communication_Remote_Vehicle_Informations;
                    BLEComModel.IsStartJ1939DataLinkProtocol = true;

                    Dictionary<uint, EcuInfoData> vehicleInfoDatasCollection = null;
                    // The collection was just set to null, so this block always runs. It seeds the
                    // two fixed requests, the ECU id list and the model code, that are read in the
                    // loop below.
                    if (vehicleInfoDatasCollection == null || 
                        !vehicleInfoDatasCollection.Keys.Contains((uint) VdiCommand.GetEcuIdCmdID )||
                        !vehicleInfoDatasCollection.Keys.Contains((uint)VdiCommand.GetModelCodeCmdID))
                    {
                        if (vehicleInfoDatasCollection == null)
                        {
                            vehicleInfoDatasCollection = new Dictionary<uint, EcuInfoData>();
                        }

                        ushort getEcuIdCmdID = 0;
                        EcuInfoData allEcuIdECUInfoData = new EcuInfoData();
                        getEcuIdCmdID = (VdiCommand.GetEcuIdCmdID);
                        allEcuIdECUInfoData.Name = "All Ecu ID";

                        ushort GetModelCodeCmdID = VdiCommand.GetModelCodeCmdID;
                        EcuInfoData ModelCodeECUInfoData = new EcuInfoData();
                        // Only the model-code item is marked as ASCII. The id-list item keeps the
                        // default EcuInfoData type.
                        ModelCodeECUInfoData.IcmDataType = IcmDataType.ASCII;
                        ModelCodeECUInfoData.Name = "Model Code";


                        vehicleInfoDatasCollection.Add(getEcuIdCmdID, allEcuIdECUInfoData);
                        vehicleInfoDatasCollection.Add(GetModelCodeCmdID, ModelCodeECUInfoData);
                    }
                    byte[] vehicleInfoCmd = { 0xF0, 0, 0 };
                    var vehicleInfoCmdCombinations = new List<byte[]>();

                    // Each key becomes F0 followed by its two id bytes, high byte first, in the
                    // same way as in the ECU-information step.
                    foreach (uint vehicleId in vehicleInfoDatasCollection.Keys)
                    {
                        vehicleInfoCmd[1] = (byte)(vehicleId >> 8);
                        vehicleInfoCmd[2] = (byte)(vehicleId);

                        if (!vehicleInfoCmdCombinations.Contains(vehicleInfoCmd))
                        {
                            vehicleInfoCmdCombinations.Add((byte[])vehicleInfoCmd.Clone());
                        }
                    }

                    int ret = -1;

                    for (int i = 0; i < vehicleInfoCmdCombinations.Count; ++i)
                    {
                        BLEComModel.SettingCmd(vehicleInfoCmdCombinations[i]);
                        ret = BLEComModel.ComProcess(CommMode.COMMUNICATION_REMOTE_DIAGNOSTIC_WRITE);

                        if (ret > 0)
                        {
                            myDebug.WriteLine("Communication_VehicleInfos_With_J1939_Protocol Write Cmd OK.");
                            ret = BLEComModel.ComProcess(CommMode.COMMUNICATION_REMOTE_DIAGNOSTIC_READ);

                            if (ret > 0)
                            {
                                myDebug.WriteLine("Communication_VehicleInfos_With_J1939_Protocol Read Cmd OK.");
                                int readEcuId = (vehicleInfoCmdCombinations[i][1] << 8) + vehicleInfoCmdCombinations[i][2];

                                if (!vehicleInfoDatasCollection.ContainsKey((uint)readEcuId))
                                {
                                    continue;
                                }

                                var recvValues = (byte[])DataModel.RemoteDiagRecvValues.Clone();
                                ArraySegment<byte> recvBytes = new ArraySegment<byte>(recvValues, 1, recvValues.Length - 1);
                                vehicleInfoDatasCollection[(uint)readEcuId].RawValues = recvBytes.ToArray();
                                continue;
                            }
                            else if (!BLEComModel.IsConnected)
                            {
                                this.RemoveAllMessage();
                                break;
                            }
                        }
                        else
                        {
                            if (!BLEComModel.IsConnected)
                            {
                                this.RemoveAllMessage();
                                break;
                            }

                            if (!DataModel.IsRemoteDiagnosticStart)
                            {
                                Enqueue(Status);
                                break;
                            }
                            else
                            {
                                i--;
                                if (i < 0)
                                {
                                    i = 0;
                                }
                            }
                        }
                    }

                    // choiceEcuIds is the data model's own list, so clearing and refilling it
                    // below changes DataModel.EcuIdList directly.
                    List<uint> choiceEcuIds = DataModel.EcuIdList;
                    if (vehicleInfoDatasCollection.ContainsKey((uint)VdiCommand.GetEcuIdCmdID))
                    {
                        byte[] dtcFaultCountBytes = vehicleInfoDatasCollection[(uint)VdiCommand.GetEcuIdCmdID].RawValues;
                        // Each ECU id is two bytes, so a 7-byte reply gives three ids and the odd
                        // last byte is ignored. A null RawValues gives a count of zero.
                        int ecuCount = (dtcFaultCountBytes?.Count() ?? 0) / 2;

                        choiceEcuIds.Clear();
                        // Any read failure ends the loop quietly and keeps the ids parsed so far.
                        // choiceEcuIds has already been cleared, so a failed read can leave the
                        // list shorter than before.
                        using (IcmBinaryReader br = new IcmBinaryReader(dtcFaultCountBytes))
                        {
                            try
                            {
                                for (int i = 0; i < ecuCount; i++)
                                {
                                    ushort ecuId = br.ReadUInt16();
                                    choiceEcuIds.Add(ecuId);
                                }
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }


                    // The first id is the default choice before the group check below.
                    if (choiceEcuIds.Count > 0)
                    {
                        DataModel.EcuID = choiceEcuIds[0];
                    }


                    Dictionary<uint, EcuGroupData> ecuGroupDatasCollection = DataModel.EcuGroupsDict;
                    // Every id whose group is "EMS" or starts with "ENGINE" overwrites the
                    // previous choice, so the last engine group in list order wins over the first
                    // id picked above.
                    foreach (uint ecuId in choiceEcuIds)
                    {
                        // Ids without a group entry are skipped. "EMS" has to match exactly, while
                        // "ENGINE" is compared after upper-casing, so "Engine 1" also qualifies.
                        if (ecuGroupDatasCollection.ContainsKey(ecuId))
                        {
                            if (ecuGroupDatasCollection[ecuId].GroupName.Equals("EMS") ||
                                ecuGroupDatasCollection[ecuId].GroupName.ToUpper().StartsWith("ENGINE"))
                            {
                                DataModel.EcuID = ecuId;
                                DataModel.DtcUnpacker.EcuID = ecuId;
                            }
                        }
                    }

                    #region Get Veh. Model Code
                    // This lookup needs the model-code key, which the seeding block above always
                    // adds.
                    byte[] modelCodeBytes = vehicleInfoDatasCollection[(uint)VdiCommand.GetModelCodeCmdID].RawValues;
                    // The model code arrives most-significant byte first. Reversing it lets
                    // BitConverter read it on a little-endian device, so bytes 00 00 01 2C become
                    // 300. This needs at least four bytes, or ToUInt32 throws.
                    Array.Reverse(modelCodeBytes);
                    uint modelCode = BitConverter.ToUInt32(modelCodeBytes, 0);
                    // The number is turned into decimal text for the unpacker; for example, 300
                    // becomes "300".
                    string choiceModelCode = modelCode.ToString();

                    uint choiceEcuId = 0;
                    if (choiceEcuIds != null && choiceEcuIds.Count > 0)
                    {
                        // The unpacker gets the first listed id, not the engine ECU picked above.
                        choiceEcuId = choiceEcuIds[0];
                    }

                    // The customer comes from the data model's customer manager, and its ToString
                    // value is the third argument to Unpack.
                    IcmCustomer newCustomer = DataModel.CustomerManager.IcmCustomer;
                    mDataModel.VinIcmUnpacker.Unpack(choiceEcuId, choiceModelCode, newCustomer.ToString());
                    var motorVinData = DataModel.VinIcmUnpacker.MotorVinData;


                    if (motorVinData != null)
                    {
                        if (motorVinData.ExternalImgAbsolutePath != null && !motorVinData.ExternalImgAbsolutePath.Equals(""))
                        {
                            string fileFullPath = DataModel.SDCard.AbsolutePath + motorVinData.ExternalImgAbsolutePath;
                            if (File.Exists(fileFullPath))
                            {
                                UIModel?.homeFragment?.SetLogoByExternalImage(fileFullPath);
                            }
                        }
                        else
                        {

                            String str = motorVinData.ImgName;
                            if (str != null)
                            {
                                UIModel?.homeFragment?.SetBitmapByDrawableID(str);
                            }
                        }
                    }

                    String choiceModuleCode = motorVinData?.ModuleCode;

                    #endregion
                    #region Get Veh. VIN
                    // A missing CmdHexValue falls back to 0, so the lookup below then searches for
                    // key 0.
                    uint? vinId = motorVinData?.CmdHexValue ?? default(uint);
                    var VIN = (uint)vinId;

                    if (motorVinData?.CmdByteValue != null)
                    {

                        String choiceVIN = null;
                        // A VIN already read with the batch above is reused. Otherwise one extra
                        // write/read round trip fetches it with the command bytes taken from the
                        // unpacked vehicle data.
                        if (vehicleInfoDatasCollection.ContainsKey(VIN))
                        {
                            // A VIN already in the batch is decoded from its stored bytes, which
                            // lost their first byte when they were stored.
                            choiceVIN = Encoding.Default.GetString(vehicleInfoDatasCollection[VIN].RawValues);
                        }
                        else
                        {
                            byte[] VinCmd = motorVinData.CmdByteValue;
                            BLEComModel.SettingCmd(VinCmd);
                            ret = BLEComModel.ComProcess(CommMode.COMMUNICATION_REMOTE_DIAGNOSTIC_WRITE);

                            if (ret > 0)
                            {
                                myDebug.WriteLine("Communication_VehicleInfos_With_J1939_Protocol Write Cmd OK.");
                                ret = BLEComModel.ComProcess(CommMode.COMMUNICATION_REMOTE_DIAGNOSTIC_READ);

                                if (ret > 0)
                                {
                                    myDebug.WriteLine("Communication_VehicleInfos_With_J1939_Protocol Read Cmd OK.");
                                    var recvValues = (byte[])DataModel.RemoteDiagRecvValues.Clone();
                                    ArraySegment<byte> recvBytes = new ArraySegment<byte>(recvValues, 1, recvValues.Length - 1);
                                    // The first reply byte is skipped, as with every other
                                    // remote-diagnostic reply here, so only the payload is decoded
                                    // as text.
                                    choiceVIN = Encoding.Default.GetString(recvBytes.ToArray());
                                }
                                else if (!BLEComModel.IsConnected)
                                {
                                    this.RemoveAllMessage();
                                    // A lost link empties the queue and ends the case here, before
                                    // the dialog text and the next state are set.
                                    break;
                                }
                            }
                            else
                            {
                                if (!BLEComModel.IsConnected)
                                {
                                    this.RemoveAllMessage();
                                    break;
                                }

                            }
                        }

                        if (choiceVIN != null)
                        {
                            // The VIN replaces the module code on both the vehicle data and the
                            // unpacker. The home fragment shows it only if it is initialised.
                            motorVinData.ModuleCode = choiceVIN;
                            DataModel.VinIcmUnpacker.ModuleCode = choiceVIN;
                            mActivity.RunOnUiThread(() =>
                            {
                                if (UIModel.homeFragment.IsInited)
                                {
                                    UIModel.homeFragment.tvVIN.Text = motorVinData.ModuleCode;
                                }
                            });

                        }
                    }
                    #endregion

                    this.SetStateMachineDialogMessage(Resource.String.MSG_DEVICE_READING_VINS);
                    // The database-ready step follows whether or not a VIN was found.
                    Status = StateMachineStatus.MSG_SETTING_ECU_INFO_AND_DATABASE_OK;
                    BLEComModel.IsStartJ1939DataLinkProtocol = false;
                  
                    if (ret == -100 && !BLEComModel.IsConnected)
                    {
                        break;
                    }


                    Enqueue(Status);
                    break;
                }
            #endregion

            #region Remote Diagnostic Read DTC ( For DTC page )
            // Reads DTCs for the current ECU in J1939 link mode. On the DTC page a finished or
            // failed read queues the next read, which gives a refresh loop. On other pages pending
            // reads are removed, and after a successful read or an exception the dialog-close step
            // is queued.
            case StateMachineStatus.Communication_Remote_Read_DTC:
                {
                    try
                    {
                        Status = StateMachineStatus.Communication_Remote_Read_DTC;
                        BLEComModel.IsStartJ1939DataLinkProtocol = true;

                        Dictionary<uint, List<DtcCmdInfo>> dtcCmdsDictCollection = DataModel.DtcCmdsDict;
                        uint ecuId = DataModel.EcuID;

                        // An ECU without DTC commands ends the read. The DTC page keeps polling,
                        // and other pages drop every pending read.
                        if (!dtcCmdsDictCollection.ContainsKey(ecuId))
                        {
                            BLEComModel.IsStartJ1939DataLinkProtocol = false;
                            if (UIModel.CurrentPage == Page.DtcPage)
                            {
                                Enqueue(StateMachineStatus.Communication_Remote_Read_DTC);
                            }
                            else
                            {
                                this.RemoveAllSpecificMessage(StateMachineStatus.Communication_Remote_Read_DTC);
                            }
                           
                            break;
                        }

                        // The command bytes come from DataModel.CurrentDtcCmd unchanged.
                        byte[] dtcCmd = DataModel.CurrentDtcCmd;
                        BLEComModel.SettingCmd(dtcCmd);
                        int ret = BLEComModel.ComProcess(CommMode.COMMUNICATION_REMOTE_DIAGNOSTIC_WRITE);

                        if (ret > 0)
                        {
                            myDebug.WriteLine("Communication_DTC_With_J1939DataLink_Protocol Write Cmd OK.");
                            ret = BLEComModel.ComProcess(CommMode.COMMUNICATION_REMOTE_DIAGNOSTIC_READ);

                            if (ret > 0)
                            {
                                myDebug.WriteLine("Communication_DTC_With_J1939DataLink_Protocol Read Cmd OK.");
                                byte[] recvValues = null;

                                int unpackPerBytes = 2;
                                // Only the first command configured for the ECU decides the decode
                                // type and the bytes per DTC.
                                var decodeType = dtcCmdsDictCollection[ecuId][0].DtcDecodeType;
                                if (decodeType == DtcDecodeType.DTC_NEW_PLATFORM)
                                {
                                    recvValues = (byte[])DataModel.RemoteDiagRecvValues.Clone();
                                    // New-platform replies are reformatted before unpacking and
                                    // use 2 bytes per DTC.
                                    recvValues = DTCFragment.ConvertDtcRawDataToByteBitPosFormat(recvValues).Clone() as byte[];
                                    unpackPerBytes = 2;
                                }
                                else
                                {
                                    recvValues = (byte[])DataModel.RemoteDiagRecvValues.Clone();
                                    unpackPerBytes = dtcCmdsDictCollection[ecuId][0].UnpackPerBytes;
                                }

                                // A null reply, a non-zero second byte, or a single byte of 238
                                // means there is no usable DTC data. The read is retried only
                                // while the DTC page is showing; otherwise every pending read is
                                // dropped.
                                if (recvValues == null || (recvValues.Count() >= 2
                                    && recvValues[1] != 0) || (recvValues.Count() == 1
                                    && recvValues[0] == 238))
                                {
                                    BLEComModel.IsStartJ1939DataLinkProtocol = false;
                                    if (UIModel.CurrentPage == Page.DtcPage)
                                    {
                                        Enqueue(StateMachineStatus.Communication_Remote_Read_DTC);
                                    }
                                    else
                                    {
                                        this.RemoveAllSpecificMessage(StateMachineStatus.Communication_Remote_Read_DTC);
                                    }
                                  
                                    break;
                                }

                                // The decoded values are then read back from
                                // DataModel.DtcValuesMap for this ECU.
                                DataModel.UnpackJ1939DtcValues(recvValues, ecuId, unpackPerBytes);

                                // A clear request queued while this read was running takes
                                // priority. The queue is reduced to that clear alone so that no
                                // other queued read runs before it.
                                if (msgQueue.Contains(StateMachineStatus.Communication_Remote_Clear_DTC))
                                {
                                    msgQueue.Clear();
                                    msgQueue.Add(StateMachineStatus.Communication_Remote_Clear_DTC);
                                    BLEComModel.IsStartJ1939DataLinkProtocol = false;
                                    break;
                                }

                                dtcList.Clear();
                                // The two-byte reply F1 00 means the ECU reported no faults, so
                                // the placeholder "no DTC" row is shown instead of an empty list.
                                if (recvValues != null && recvValues.Length == 2 && recvValues[0] == 0xf1 && recvValues[1] == 0x00)
                                {
                                    dtcList.Add(DataModel.NoDtcData);
                                }
                                else
                                {
                                    ConcurrentDictionary<int, DtcData> dtcValuesMap;
                                    // An ECU with no entry in the map also gets the placeholder
                                    // row.
                                    if (DataModel.DtcValuesMap.TryGetValue(ecuId, out dtcValuesMap))
                                    {
                                        foreach (DtcData item in dtcValuesMap.Values)
                                        {
                                            dtcList.Add(item);
                                        }
                                    }
                                    else
                                    {
                                        dtcList.Add(DataModel.NoDtcData);
                                    }
                                }

                                // Sorting by display code, then by name, keeps the order of the
                                // list stable between refreshes.
                                dtcList = dtcList.OrderBy(x => x.DtcCodeForDisplay).ThenBy(x => x.DtcName).ToList();
                                // A missing dtcFragment key throws here, and the catch below
                                // handles that like any other failure.
                                DTCFragment dtcFragment = (DTCFragment)UIModel.FragmentTable["dtcFragment"];
                                if (dtcFragment != null)
                                {
                                    dtcFragment.Refresh(dtcList);
                                }

                                // On the DTC page the read repeats, so faults refresh live. On
                                // other pages it stops so that later button actions can reach the
                                // queue.
                                if (UIModel.CurrentPage == Page.DtcPage)
                                {
                                    Status = StateMachineStatus.Communication_Remote_Read_DTC;
                                }
                                else
                                {
                                    this.RemoveAllSpecificMessage(StateMachineStatus.Communication_Remote_Read_DTC);
                                    // 安全，為了使其他Button可接續執行動作
                                    Status = StateMachineStatus.MSG_UI_CloseAlertDialog;
                                }
                                BLEComModel.IsStartJ1939DataLinkProtocol = false;
                            }
                            else if (!BLEComModel.IsConnected)
                            {
                                this.RemoveAllMessage();
                                break;
                            }
                        }
                        else
                        {
                            if (!BLEComModel.IsConnected)
                            {
                                this.RemoveAllMessage();
                                break;
                            }

                            if (!DataModel.IsRemoteDiagnosticStart)
                            {
                                Enqueue(Status);
                                break;
                            }
                        }

                        if (ret == -100 && !BLEComModel.IsConnected)
                        {
                            break;
                        }

                        Enqueue(Status);
                    }
                    catch(Exception)
                    {
                        if (UIModel.CurrentPage == Page.DtcPage)
                        {
                            Status = StateMachineStatus.Communication_Remote_Read_DTC;
                        }
                        else
                        {
                            this.RemoveAllSpecificMessage(StateMachineStatus.Communication_Remote_Read_DTC);
                            // 安全，為了使其他Button可接續執行動作
                            Status = StateMachineStatus.MSG_UI_CloseAlertDialog;
                        }
                        BLEComModel.IsStartJ1939DataLinkProtocol = false;
                        Enqueue(Status);
                    }
                    break;
                }
            #endregion

            #region Remote Diagnostic Clear DTC ( For DTC page )
            // Clears DTCs for the current ECU in J1939 link mode using its first configured clear
            // command, then reads the list again when the DTC page is showing.
            case StateMachineStatus.Communication_Remote_Clear_DTC:
                {
                    Status = StateMachineStatus.Communication_Remote_Clear_DTC;
                    BLEComModel.IsStartJ1939DataLinkProtocol = true;

                    Dictionary<uint, List<DtcCmdInfo>> clearDtcCmdsDictCollection = DataModel.ClearDtcCmdsDict;
                    uint ecuId = DataModel.EcuID;

                    // With no clear command for the ECU nothing is sent. The DTC page reads again,
                    // and other pages only close the dialogs.
                    if (!clearDtcCmdsDictCollection.ContainsKey(ecuId))
                    {
                        BLEComModel.IsStartJ1939DataLinkProtocol = false;
                        if (UIModel.CurrentPage == Page.DtcPage)
                        {
                            Enqueue(StateMachineStatus.Communication_Remote_Read_DTC);
                        }
                        else
                        {
                            Enqueue(StateMachineStatus.MSG_UI_CloseAlertDialog);
                        }
                    }
                    else
                    {
                        // Only the first clear command configured for the ECU is sent.
                        uint dtcCmdId = clearDtcCmdsDictCollection[ecuId][0].DtcCmd;
                        // The command id is stored on the data model before CurrentClearDtcCmd is
                        // read from it.
                        DataModel.CurrentClearDtcCmdId = dtcCmdId;
                        byte[] dtcClearCmd = DataModel.CurrentClearDtcCmd;
                        BLEComModel.SettingCmd(dtcClearCmd);
                        int ret = BLEComModel.ComProcess(CommMode.COMMUNICATION_REMOTE_DIAGNOSTIC_WRITE);

                        if (ret > 0)
                        {
                            myDebug.WriteLine("Communication_Clear_DTC_With_J1939DataLink_Protocol Write Cmd OK.");
                            ret = BLEComModel.ComProcess(CommMode.COMMUNICATION_REMOTE_DIAGNOSTIC_READ);

                            if (ret > 0)
                            {
                                myDebug.WriteLine("Communication_Clear_DTC_With_J1939DataLink_Protocol Read Cmd OK.");
                            }
                            else if (!BLEComModel.IsConnected)
                            {
                                this.RemoveAllMessage();
                                break;
                            }
                        }
                        else
                        {
                            if (!BLEComModel.IsConnected)
                            {
                                this.RemoveAllMessage();
                                break;
                            }
                        }

                        // Duplicate clear requests queued meanwhile are dropped, so one tap clears
                        // the faults only once.
                        if (msgQueue.Contains(StateMachineStatus.Communication_Remote_Clear_DTC))
                        {
                            this.RemoveAllSpecificMessage(StateMachineStatus.Communication_Remote_Clear_DTC);
                        }

                        // After a clear, the DTC page reads the faults again so the list reflects
                        // the clear.
                        if (UIModel.CurrentPage == Page.DtcPage)
                        {
                            Status = StateMachineStatus.Communication_Remote_Read_DTC;
                        }
                        else
                        {
                            Status = StateMachineStatus.MSG_UI_CloseAlertDialog;
                        }
                        Enqueue(Status);
                    }
                    break;
                }

            #endregion

            #region Remote Diagnostic Set Record Mode Time ( For Data Monitor or Professional page )
            // Sets the device clock for record mode, then moves on to the record-mode switch.
            // Failures retry unless the link is lost.
            case StateMachineStatus.Communication_Set_Record_Mode_Time:
                {
                    Status = StateMachineStatus.Communication_Set_Record_Mode_Time;
                    BLEComModel.IsStartJ1939DataLinkProtocol = true;

                    // Bytes 2 to 8 are all overwritten below, so only the first two bytes of this
                    // template are sent as written.
                    byte[] RecordModeTimeSettingCmd = { 0xF5, 0x57, 0x00, 0x00, 0x11, 0x22, 0x33, 0x44, 0x55 };

                    // The device clock is set in UTC. The year takes two bytes, high byte first:
                    // 2024 (0x07E8) gives 07 E8. Month, day, hour, minute and second take one byte
                    // each.
                    DateTime now = DateTime.UtcNow;
                    // Each field is cast to a byte; month 12 gives 0C and second 59 gives 3B.
                    RecordModeTimeSettingCmd[2] = (byte)(now.Year >> 8);
                    RecordModeTimeSettingCmd[3] = (byte)(now.Year);
                    RecordModeTimeSettingCmd[4] = (byte)(now.Month);
                    RecordModeTimeSettingCmd[5] = (byte)(now.Day);
                    RecordModeTimeSettingCmd[6] = (byte)(now.Hour);
                    RecordModeTimeSettingCmd[7] = (byte)(now.Minute);
                    RecordModeTimeSettingCmd[8] = (byte)(now.Second);

                    BLEComModel.SettingCmd(RecordModeTimeSettingCmd);
                    int ret = BLEComModel.ComProcess(CommMode.COMMUNICATION_REMOTE_DIAGNOSTIC_WRITE);

                    if (ret > 0)
                    {
                        myDebug.WriteLine("Communication_Set_Record_Mode_Time_With_J1939DataLink_Protocol Write Cmd OK.");
                        ret = BLEComModel.ComProcess(CommMode.COMMUNICATION_REMOTE_DIAGNOSTIC_READ);

                        if (ret > 0)
                        {
                            myDebug.WriteLine("Communication_Set_Record_Mode_Time_With_J1939DataLink_Protocol Read Cmd OK.");
                            Status = StateMachineStatus.MSG_DEVICE_READ_RECORD_MODE;
                            BLEComModel.IsStartJ1939DataLinkProtocol = false;
                        }
                        else if (!BLEComModel.IsConnected)
                        {
                            this.RemoveAllMessage();
                            break;
                        }
                    }
                    else
                    {
                        if (!BLEComModel.IsConnected)
                        {
                            this.RemoveAllMessage();
                            break;
                        }
                        else if (!DataModel.IsRemoteDiagnosticStart)
                        {
                            Enqueue(Status);
                            break;
                        }
                    }

                    if(ret == -100 && !BLEComModel.IsConnected)
                    {
                        break;
                    }

                    Enqueue(Status);
                    break;
                }
            #endregion
        }
    }
    #endregion

    /// <summary>
    /// 使用手機連線藍芽後要進行操作前，所有要先進行的狀態操作寫此。
    /// </summary>
    public override void SettingPreCondition()
    {
        // Blocks the calling thread in a 1 ms polling loop until Bluetooth is switched on, then
        // waits 3 s more before going on.
        if (!BLEComModel.IsBtEnabled)
        {
            UIModel.SetProgerssDialogMessage(mContext.Resources.GetString(Resource.String.MSG_CHECK_BT_SWITCH));
            UIModel.ShowCheckBTSwitchAlertDialog();
            while (!BLEComModel.IsBtEnabled) Thread.Sleep(1); // Block

            Thread.Sleep(3000);
            string dialogMessage = (mContext.Resources.GetString(Resource.String.MSG_BLEDEVIVE_CONNECTION_STATUS)) + StoredBleDeviceName + "...";
            UIModel.SetProgerssDialogMessage(dialogMessage);
        }

        // 顯示AlertDialog的處理
        if (this.IsUsingChoiceMultipleDeviceMode)
        {
            if (StoredBleDeviceName.Equals(""))
            {
                // With no stored name, the scan only fills the device list dialog. This method
                // queues no state in that case.
                BLEComModel.StartScan();
            }
            else if (UseCommunicationMode)
            {
                UIModel.ShowProgressDialog();
            }
        }
        else if (UseCommunicationMode)
        {
            UIModel.ShowProgressDialog();
        }

        // A scan starts here only when a device name is already stored. Otherwise the device list
        // dialog supplies the choice first.
        if (this.IsUsingChoiceMultipleDeviceMode)
        {
            if (!StoredBleDeviceName.Equals(""))
            {
                // The stored name is bound to the communication model before the scan state is
                // queued.
                BLEComModel.BindDeviceName(StoredBleDeviceName);
                string dialogMessage = (mContext.Resources.GetString(Resource.String.MSG_BLEDEVIVE_CONNECTION_STATUS)) + StoredBleDeviceName + "...";
                UIModel.SetProgerssDialogMessage(dialogMessage);
                Status = StateMachineStatus.MSG_DEVICE_SCAN;
                this.Enqueue(Status);
            }
        }
        else
        {
            // Without device-choice mode, the scan state is queued whether or not a name is
            // stored.
            string dialogMessage = (mContext.Resources.GetString(Resource.String.MSG_BLEDEVIVE_CONNECTION_STATUS)) + StoredBleDeviceName + "...";
            UIModel.SetProgerssDialogMessage(dialogMessage);
            Status = StateMachineStatus.MSG_DEVICE_SCAN;
            this.Enqueue(Status);
        }
    }

    /// <summary>
    /// 主要狀態機STATE DIAGRAM的流程實現。
    /// </summary>
    public override void DoSomething()
    {
        try
        {
            // One queued state runs per call. The device-information reads below run after it in
            // the same call.
            if (this.UseCommunicationMode)
            {
                this.StateMachineProcess();
            }

            // 判斷是否讀到有效的BLE_SN, FIRMWARE_REVISION, SOFTWARE_REVISION
            if (mDataModel != null && this.UseCommunicationMode && !IsReadOk && IsInitedIcmDB)
            {
                // Each missing value is requested again on every call until all three are present.
                if (mDataModel.DeviceInfo_SerialNumber == null && BLEComModel != null)
                {
                    BLEComModel.ReadSerialNumber();
                }

                if (mDataModel.DeviceInfo_FirmwareRevistion == null && BLEComModel != null)
                {
                    BLEComModel.ReadFirmwareRevision();
                }

                if (mDataModel.DeviceInfo_SoftwareRevision == null && BLEComModel != null)
                {
                    BLEComModel.ReadSoftwareRevision();
                }

                if (mDataModel.DeviceInfo_SerialNumber != null && mDataModel.DeviceInfo_FirmwareRevistion != null
                    && DataModel.DeviceInfo_SoftwareRevision != null)
                {
                    IsReadOk = true;
                }
            }
        }
        catch (Exception ex)
        {
            myDebug.WriteLine("StateMachine Crash.");
            myDebug.WriteLine(ex.StackTrace);
        }
    }

    /// <summary>
    /// Logs a Java thread's id and name through the debug helper.
    /// </summary>
    private void ShowThreadInfo(Java.Lang.Thread t)
    {
        myDebug.WriteLine("Thread id = {0} , name = {1}", t.Id, t.Name);
    }

    /// <summary>
    /// Counts the Java threads whose state is RUNNABLE by walking the keys of AllStackTraces.
    /// </summary>
    private int ThreadCounts
    {
        get
        {
            ICollection<Java.Lang.Thread> threads = Java.Lang.Thread.AllStackTraces.Keys;
            int count = 0;
            foreach (Java.Lang.Thread thread in threads)
            {
                if (thread.GetState() == Java.Lang.Thread.State.Runnable)
                {
                    count++;
                }
            }

            return count;
        }
    }

    /// <summary>
    /// The position is the page's index in pages. A page not in the list, or no UIModel, maps to 0.
    /// </summary>
    private int GetCurrentPagePos()
    {
        // Example: GearShiftPage is at index 6 of pages, so this returns 6.
        if (UIModel == null)
        {
            return 0;
        }

        int pos = 0;
        Page currentPage = UIModel.CurrentPage;
        foreach (Page page in pages)
        {
            if (page.Equals(currentPage))
            {
                return pos;
            }
            pos++;
        }
        return 0;
    }

    private void UseGesture2ChangePage()
    {
        // The current gesture is taken from the data model on each call.
        currentGesturePos = mDataModel.GestureValue;

        if (prevGesturePos != currentGesturePos)
        {
            prevGesturePos = currentGesturePos;
            pagePos = GetCurrentPagePos();

            // LEFT moves one page back and RIGHT one page forward. NONE and other values keep the
            // position, and the page is still switched below.
            switch (currentGesturePos)
            {
                case GesturePos.LEFT:
                    pagePos--;
                    break;
                case GesturePos.RIGHT:
                    pagePos++;
                    break;
                case GesturePos.NONE:
                    break;
                default:
                    break;
            }

            // pagePos is clamped to 0..pageMaxPos, and pageMaxPos then wraps to 0. Moving back
            // from the first page therefore stays at 0, and moving forward past the last page
            // returns to the home page.
            if (pagePos <= 0)
            {
                pagePos = 0;
            }
            else if (pagePos >= pageMaxPos)
            {
                pagePos = pageMaxPos;
            }

            if (pagePos >= pageMaxPos)
            {
                pagePos = 0;
            }

            // Positions 5 to 7 (DtcPage, GearShiftPage, ValvePage) slide the page strip to its
            // end, position 0 slides it to its start, and positions 1 to 4 leave it where it is.
            if (pagePos <= 0)
            {
                UIModel.SlideScrollView2Start();
            }
            else if (pagePos >= pageMaxPos - 3)
            {
                UIModel.SlideScrollView2End();
            }
            mPage = pages[pagePos];
            // The fragment switch runs on the UI thread. The messages it queues go through
            // Instance.
            mActivity.RunOnUiThread(() =>
            {
                switch (mPage)
                {
                    case Page.HomePage:
                        UIModel.CurrentPage = Page.HomePage;
                        UIModel.SwitchFragment(UIModel.FragmentTable["homeFragment"], "homeFragment");
                        break;
                    case Page.LogPage:
                        UIModel.CurrentPage = Page.LogPage;
                        UIModel.SwitchFragment(UIModel.FragmentTable["logFragment"], "logFragment");
                        break;
                    case Page.LiveDataPage:
                        UIModel.CurrentPage = Page.LiveDataPage;
                        UIModel.SwitchFragment(UIModel.FragmentTable["liveDataFragment"], "liveDataFragment");
                        // Live data queues a value read first and then a fresh id request.
                        Instance.SendMessage(StateMachineStatus.MSG_SETTING_MONITTOR_DATA);
                        Instance.SendMessage(StateMachineStatus.MSG_SETTING_MONITTOR_DATA_ID);
                        break;
                    case Page.DtcPage:
                        UIModel.CurrentPage = Page.DtcPage;
                        UIModel.SwitchFragment(UIModel.FragmentTable["dtcFragment"], "dtcFragment");
                        DataModel.ClearDtcValues();
                        // The DTC page clears the stored DTCs and empties the queue so that its
                        // read runs next.
                        Instance.RemoveAllMessage();
                        Instance.SendMessage(StateMachineStatus.MSG_SETTING_READ_DTC);
                        break;
                    case Page.GearShiftPage:
                        UIModel.CurrentPage = Page.GearShiftPage;
                        UIModel.SwitchFragment(UIModel.FragmentTable["shiftFragment"], "shiftFragment");
                        Instance.SendMessage(StateMachineStatus.MSG_SETTING_MONITTOR_DATA);
                        Instance.SendMessage(StateMachineStatus.MSG_SETTING_MONITTOR_DATA_ID);
                        break;
                    case Page.ValvePage:
                        UIModel.CurrentPage = Page.ValvePage;
                        UIModel.SwitchFragment(UIModel.FragmentTable["valveFragment"], "valveFragment");
                        // Switching to the valve page queues nothing.
                        break;
                    case Page.ZeroHundredPage:
                        UIModel.CurrentPage = Page.ZeroHundredPage;
                        UIModel.SwitchFragment(UIModel.FragmentTable["zero2HundredFragment"], "zero2HundredFragment");
                        Instance.SendMessage(StateMachineStatus.MSG_SETTING_MONITTOR_DATA);
                        break;
                    case Page.ZeroHundredFourtyPage:
                        UIModel.CurrentPage = Page.ZeroHundredFourtyPage;
                        UIModel.SwitchFragment(UIModel.FragmentTable["zero24HundredFragment"], "zero24HundredFragment");
                        Instance.SendMessage(StateMachineStatus.MSG_SETTING_MONITTOR_DATA);
                        break;
                    case Page.LvIconPage:
                        UIModel.CurrentPage = Page.LvIconPage;
                        UIModel.SwitchFragment(UIModel.FragmentTable["lVIconFragment"], "lVIconFragment");
                        Instance.SendMessage(StateMachineStatus.MSG_SETTING_MONITTOR_DATA);
                        break;
                    case Page.TestFuncPage:
                        UIModel.CurrentPage = Page.TestFuncPage;
                        UIModel.SwitchFragment(UIModel.FragmentTable["testFuncFragment"], "testFuncFragment");
                        DataModel.ClearDtcValues();
                        Instance.RemoveAllMessage();
                        Instance.SendMessage(StateMachineStatus.MSG_SETTING_READ_DTC);
                        break;
                    default:
                        break;
                }

            });
        }
    }

    /// <summary>
    /// Slides the page strip to its end if it is not already there, and logs when the slide reports
    /// success.
    /// </summary>
    private void Test()
    {
        if (!UIModel.IsScrollInEndPos)
        {
            if (UIModel.SlideScrollView2End())
            {
                myDebug.WriteLine("SLIDE TO END.");
            }
        }
    }

    /// <summary>
    /// Accepts only ASCII letters and digits, at least one of them; an empty string is rejected.
    /// The regex is built once on first use.
    /// </summary>
    public bool IsNatural_Number(string str)
    {
        if (reg1 == null)
        {
            reg1 = new Regex("^[A-Za-z0-9]+$");
        }
        // Example: ABC123 matches, while AB-12 does not.
        return reg1.IsMatch(str);
    }

    #region Communication_ReadMemory_For_Setting
    /// <summary>
    /// 實現一次可以Read所有儀表的設定資訊
    /// </summary>
    /// <returns></returns>
    private bool Communication_ReadMemory_For_Setting_Method()
    {

        // Twelve reads run in a fixed order. The first failure returns false at once, and the
        // values read before it have already been posted to the settings screen.
        Status = StateMachineStatus.Communication_ReadMemory_For_Setting;
        #region ReadMemory_SunModeBrightness
        BLEComModel.SettingCmd(VdiCommand.ReadMemory_SunModeBrightness);
        if (BLEComModel.ComProcess(CommMode.COMMUNICATION_READ_WRITE_MEMORY) > 0)
        {
            // The value is copied to a local before posting, so the UI action shows what this read
            // returned.
            int st_rwmVals = mDataModel.ReadMemory_SunModeBrightnessValue;
            mActivity.RunOnUiThread(() =>
            {
                ((SettingFragment)mFragmentTable["settingFragment"]).SetSunModeSeekbarValue(st_rwmVals);
            });
            myDebug.WriteLine("ReadMemory_SunModeBrightness Cmd OK. , ReadValue: {0}", st_rwmVals);
        }
        else
        {
            return false;
        }
        #endregion
        #region ReadMemory_NightModeBrightness
        BLEComModel.SettingCmd(VdiCommand.ReadMemory_NightModeBrightness);
        if (BLEComModel.ComProcess(CommMode.COMMUNICATION_READ_WRITE_MEMORY) > 0)
        {
            int st_rwmVals = mDataModel.ReadMemory_NightModeBrightnessValue;
            mActivity.RunOnUiThread(() =>
            {
                ((SettingFragment)mFragmentTable["settingFragment"]).SetNightModeSeekbarValue(st_rwmVals);
            });
            myDebug.WriteLine("ReadMemory_NightModeBrightnessValue Cmd OK. , ReadValue: {0}", st_rwmVals);
        }
        else
        {
            return false;
        }
        #endregion
        #region ReadMemory_ValveMode
        BLEComModel.SettingCmd(VdiCommand.ReadMemory_ValveMode);
        if (BLEComModel.ComProcess(CommMode.COMMUNICATION_READ_WRITE_MEMORY) > 0)
        {
            int readValue = mDataModel.ReadMemory_ValveNormalOpenCloseMode;

            /* int 0 == OFF , 1 = ON
             */
            bool isChecked = readValue > 0 ? true : false;

            mActivity.RunOnUiThread(() =>
            {
                ((SettingFragment)mFragmentTable["settingFragment"]).SetValveSwitchChecked(isChecked);
            });
            myDebug.WriteLine("ReadMemory_ValveModeValue Cmd OK. , ReadValue: {0}", readValue);
        }
        else
        {
            return false;
        }
        #endregion
        #region ReadMemory_Auto_Mode_1_Rpm
        BLEComModel.SettingCmd(VdiCommand.ReadMemory_AutoMode1RPM);
        if (BLEComModel.ComProcess(CommMode.COMMUNICATION_READ_WRITE_MEMORY) > 0)
        {
            int st_rwmVals = mDataModel.ReadMemory_ValveAutoMode1RpmValue;
            mActivity.RunOnUiThread(() =>
            {
                ((SettingFragment)mFragmentTable["settingFragment"]).SetAutoMode1RpmText(st_rwmVals);
            });
            myDebug.WriteLine("ReadMemory_ValveAutoMode1RpmValue Cmd OK. , ReadValue: {0} rpm", st_rwmVals);
        }
        else
        {
            return false;
        }
        #endregion
        #region ReadMemory_Auto_Mode_1_Tps
        BLEComModel.SettingCmd(VdiCommand.ReadMemory_AutoMode1TPS);
        if (BLEComModel.ComProcess(CommMode.COMMUNICATION_READ_WRITE_MEMORY) > 0)
        {
            float st_rwmVals = mDataModel.ReadMemory_ValveAutoMode1TpsValue;
            mActivity.RunOnUiThread(() =>
            {
                ((SettingFragment)mFragmentTable["settingFragment"]).SetAutoMode1TpsText(st_rwmVals);
            });

            myDebug.WriteLine("ReadMemory_ValveAutoMode1TpsValue Cmd OK. , ReadValue: {0} %", st_rwmVals);
        }
        else
        {
            return false;
        }
        #endregion
        #region ReadMemory_Auto_Mode_1_DelayTime
        BLEComModel.SettingCmd(VdiCommand.ReadMemory_AutoMode1DelayTime);
        if (BLEComModel.ComProcess(CommMode.COMMUNICATION_READ_WRITE_MEMORY) > 0)
        {
            int st_rwmVals = mDataModel.ReadMemory_ValveAutoMode1DelayTime;
            mActivity.RunOnUiThread(() =>
            {
                ((SettingFragment)mFragmentTable["settingFragment"]).SetAutoMode1DelayTimeText(st_rwmVals);
            });
            myDebug.WriteLine("ReadMemory_ValveAutoMode1DelayTime Cmd OK. , ReadValue: {0} ms", st_rwmVals);
        }
        else
        {
            return false;
        }
        #endregion
        #region ReadMemory_Auto_Mode_2_Rpm
        BLEComModel.SettingCmd(VdiCommand.ReadMemory_AutoMode2RPM);
        if (BLEComModel.ComProcess(CommMode.COMMUNICATION_READ_WRITE_MEMORY) > 0)
        {
            int st_rwmVals = mDataModel.ReadMemory_ValveAutoMode2RpmValue;
            mActivity.RunOnUiThread(() =>
            {
                ((SettingFragment)mFragmentTable["settingFragment"]).SetAutoMode2RpmText(st_rwmVals);
            });
            myDebug.WriteLine("ReadMemory_ValveAutoMode2RpmValue Cmd OK. , ReadValue: {0} rpm", st_rwmVals);
        }
        else
        {
            return false;
        }
        #endregion
        #region ReadMemory_Auto_Mode_2_TPS
        BLEComModel.SettingCmd(VdiCommand.ReadMemory_AutoMode2TPS);
        if (BLEComModel.ComProcess(CommMode.COMMUNICATION_READ_WRITE_MEMORY) > 0)
        {
            float st_rwmVals = mDataModel.ReadMemory_ValveAutoMode2TpsValue;
            mActivity.RunOnUiThread(() =>
            {
                ((SettingFragment)mFragmentTable["settingFragment"]).SetAutoMode2TpsText(st_rwmVals);
            });

            myDebug.WriteLine("ReadMemory_ValveAutoMode2TpsValue Cmd OK. , ReadValue: {0} %", st_rwmVals);
        }
        else
        {
            return false;
        }
        #endregion
        #region ReadMemory_Auto_Mode_2_DelayTime
        BLEComModel.SettingCmd(VdiCommand.ReadMemory_AutoMode2DelayTime);
        if (BLEComModel.ComProcess(CommMode.COMMUNICATION_READ_WRITE_MEMORY) > 0)
        {
            int st_rwmVals = mDataModel.ReadMemory_ValveAutoMode2DelayTime;
            mActivity.RunOnUiThread(() =>
            {
                ((SettingFragment)mFragmentTable["settingFragment"]).SetAutoMode2DelayTimeText(st_rwmVals);
            });
            myDebug.WriteLine("ReadMemory_ValveAutoMode2DelayTime Cmd OK. , ReadValue: {0} ms", st_rwmVals);
        }
        else
        {
            return false;
        }
        #endregion
        #region ReadMemory_Auto_Mode_3_Rpm
        BLEComModel.SettingCmd(VdiCommand.ReadMemory_AutoMode3RPM);
        if (BLEComModel.ComProcess(CommMode.COMMUNICATION_READ_WRITE_MEMORY) > 0)
        {
            int st_rwmVals = mDataModel.ReadMemory_ValveAutoMode3RpmValue;
            mActivity.RunOnUiThread(() =>
            {
                ((SettingFragment)mFragmentTable["settingFragment"]).SetAutoMode3RpmText(st_rwmVals);
            });
            myDebug.WriteLine("ReadMemory_ValveAutoMode3RpmValue Cmd OK. , ReadValue: {0} rpm", st_rwmVals);
        }
        else
        {
            return false;
        }
        #endregion
        #region ReadMemory_Auto_Mode_3_TPS
        BLEComModel.SettingCmd(VdiCommand.ReadMemory_AutoMode3TPS);
        if (BLEComModel.ComProcess(CommMode.COMMUNICATION_READ_WRITE_MEMORY) > 0)
        {
            float st_rwmVals = mDataModel.ReadMemory_ValveAutoMode3TpsValue;
            mActivity.RunOnUiThread(() =>
            {
                ((SettingFragment)mFragmentTable["settingFragment"]).SetAutoMode3TpsText(st_rwmVals);
            });

            myDebug.WriteLine("ReadMemory_ValveAutoMode3TpsValue Cmd OK. , ReadValue: {0} %", st_rwmVals);
        }
        else
        {
            return false;
        }
        #endregion
        #region ReadMemory_Auto_Mode_3_DelayTime
        BLEComModel.SettingCmd(VdiCommand.ReadMemory_AutoMode3DelayTime);
        if (BLEComModel.ComProcess(CommMode.COMMUNICATION_READ_WRITE_MEMORY) > 0)
        {
            int st_rwmVals = mDataModel.ReadMemory_ValveAutoMode3DelayTime;
            mActivity.RunOnUiThread(() =>
            {
                ((SettingFragment)mFragmentTable["settingFragment"]).SetAutoMode3DelayTimeText(st_rwmVals);
            });
            myDebug.WriteLine("ReadMemory_ValveAutoMode3DelayTime Cmd OK. , ReadValue: {0} ms", st_rwmVals);
        }
        else
        {
            return false;
        }
        #endregion
        return true;
    }

    #endregion

    /// <summary>
    /// 停滯操作過程時續做操作
    /// </summary>
    public void AccordingPageContinueOperation()
    {
        // Queues the work the current page needs once the link and the id list are ready. Pages
        // without a case queue nothing.
        switch (UIModel.CurrentPage)
        {
            default:
                break;
            case Page.LogPage:
                Instance.SendMessage(StateMachineStatus.MSG_SETTING_FUEL_CONSUMPTION);
                break;
            case Page.LiveDataPage:
            case Page.DataMonitorMode:
                Instance.SendMessage(StateMachineStatus.MSG_SETTING_MONITTOR_DATA_ID);
                break;
            // When this is called from the database-ready step, that step queues its own DTC read
            // after this returns, so the RemoveAllMessage calls here cannot remove it.
            case Page.DtcPage:
                DataModel.ClearDtcValues();
                Instance.RemoveAllMessage();
                Instance.SendMessage(StateMachineStatus.Communication_Remote_Read_DTC);
                break;
            case Page.ValvePage:
                Instance.SendMessage(StateMachineStatus.MSG_SETTING_MONITTOR_DATA_ID);
                break;
            case Page.GearShiftPage:
                Instance.SendMessage(StateMachineStatus.MSG_SETTING_MONITTOR_DATA_ID);
                break;
            // The test page empties the queue, then queues a DTC read before its live-data id
            // request.
            case Page.TestFuncPage:
                DataModel.ClearDtcValues();
                Instance.RemoveAllMessage();
                Instance.SendMessage(StateMachineStatus.MSG_SETTING_READ_DTC);
                Instance.SendMessage(StateMachineStatus.MSG_SETTING_MONITTOR_DATA_ID);
                break;
            // The vehicle-information page starts the ECU-information read.
            case Page.VehicleInfoPage:
                Instance.SendMessage(StateMachineStatus.Communication_Remote_See_ECU_Informations);
                break;
        }
    }


    /// <summary>
    /// 關閉App。
    /// </summary>
    public void CloseApp()
    {
        // Kills the process right away; the Exit call after it runs only if the kill has not yet
        // taken effect.
        Android.OS.Process.KillProcess(Android.OS.Process.MyPid());
        Java.Lang.JavaSystem.Exit(10);
    }

    /// <summary>
    /// 創建預設資料夾
    /// </summary>
    public void CreateDIR()
    {
        // The folder sits directly under external storage, and WriteLogBin writes into it.
        Java.IO.File root = new Java.IO.File(Android.OS.Environment.ExternalStorageDirectory.AbsolutePath + "/IPE_DB/");
        if (!root.Exists())
        {
            root.Mkdirs();
        }
    }

    /// <summary>
    /// arg0:S0_100.bin/S0_400.bin filename
    /// </summary>
    /// <param name="fileName"></param>
    /// <param name="RawValues"></param>
    public void WriteLogBin(string fileName, byte[] RawValues)
    {
        // OpenWrite does not truncate an existing file. SetLength(0) removes old bytes that a
        // shorter log would otherwise leave at the end.
        using (Stream Os = System.IO.File.OpenWrite(Android.OS.Environment.ExternalStorageDirectory.AbsolutePath + "/IPE_DB/" + fileName))
        {
            Os.SetLength(0);
            // A null RawValues throws here, after SetLength has already emptied the file.
            Os.Write(RawValues, 0, RawValues.Length);
            Os.Close();
        }
    }

    public Dictionary<int, DmData> GetDmValues()
    {
        // Returns the helper's dictionary itself, so callers see its later changes.
        return DataModel.DmIcmDBHelper.DmValues;
    }

    /// <summary>
    /// 設定進度Dialog的文字隨著進度不同而不同
    /// </summary>
    /// <param name="strResId"></param>
    public void SetStateMachineDialogMessage(int strResId)
    {
        // The resource id is looked up with the stored context before the string overload runs.
        // That overload does nothing while UIModel is null.
        string message = mContext.Resources.GetString(strResId);
        SetStateMachineDialogMessage(message);
    }

    /// <summary>
    ///  設定進度Dialog的文字隨著進度不同而不同
    /// </summary>
    /// <param name="message"></param>
    public void SetStateMachineDialogMessage(string message)
    {
        if (UIModel == null)
        {
            return;
        }

        UIModel.SetProgerssDialogMessage(message);
    }
    #endregion
}
