/*
 * Runs the main screen. It finds the tab buttons and header views in the activity layout, creates
 * every page fragment once and registers each under a string tag, and builds the alert, progress
 * and device-list dialogs in advance. A tab click calls SwitchFragment, which hides every
 * registered fragment, shows the target, records it as current and re-highlights the matching tab;
 * most clicks also queue StateMachine messages and set CurrentPage. DoSomething reads CurrentPage
 * and runs that page's update delegate. SettingFragmentUIEvent attaches those delegates, and they
 * copy live values from the DataModel into the page views. The Show and Close methods post dialog
 * work to the UI thread, so other threads can call them.
 */
using CommonLib.CaldaRel.Utilities;
using System;
using System.Linq;
using System.Threading;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Graphics.Drawables;
using tw.icm.com.AndroidOS.UI;
using tw.com.kc.data.cmd;
using CommonLib.CaldaRel.Database;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Text;
using Android.Gms.Maps.Model;
using DranoLix.SRC.UI.fragments;
using System.Runtime.CompilerServices;
using SyviTec.Utils.AndroidOS;

namespace DranoLix.SRC
{
    /// <summary>
    /// UIModel is a MonitorModel built from an Activity. The constructor stores the new object in
    /// the static Instance, so UIModel.Instance always points at the most recently constructed one.
    /// The code here also reaches itself through StateMachine.UIModel, which makes those paths act
    /// on whatever object the state machine holds.
    /// </summary>
    public class UIModel : MonitorModel
     {
        /// <summary>
        /// Activity used to find views, build dialogs and post work with RunOnUiThread. Most Init,
        /// Show and Close methods do nothing when it is null, so a dialog is never built without an
        /// activity.
        /// </summary>
        private Activity mActivity;
        /// <summary>
        /// Application context taken from mActivity. It supplies most resource strings and the
        /// gesture toast. The dialogs themselves are built from the activity, not from this
        /// context.
        /// </summary>
        private Context mContext;

        /// <summary>
        /// Unlike the other tabs, this is an AutoFitButton. Its click handler is empty, and only
        /// the bAmq flag, read in InitComponent, decides whether it is visible.
        /// </summary>
        AutoFitButton btnAmq;
        LinearLayout llTitle;
        LinearLayout llHeader;
        ImageButton btnHome;
        ImageButton btnLog;
        ImageButton btn0_100;
        ImageButton btn0_400;
        ImageButton btnLiveData;
        ImageButton btnDTC;
        ImageButton btnShift;
        ImageButton btnValve;
        ImageButton btnSettings;
        ImageButton btnMaintenance;
        ImageButton btnLVIcon;
        ImageButton btnTestFunc;
        ImageButton btnMap;
        ImageButton btnLvCloud;
        ImageButton btnRemoteDiag;
        ImageButton btnEcuInfo;
        ImageButton btnFlashEcu;
        ImageButton btnActuator;

        /// <summary>
        /// Tab buttons in the order InitComponent adds them. SwitchButtonBackGround, EnableIconTabs
        /// and DisableIconTabs walk only this list, so a tab missing from it is never highlighted,
        /// enabled or disabled with the rest.
        /// </summary>
        private IList<ImageButton> buttonList = new List<ImageButton>();

        /// <summary>
        /// InitComponent reads these flags while the constructor runs; a false value sets the
        /// matching button to Gone. Changing a flag afterwards does not touch the button by itself,
        /// so later visibility changes go through SetFunctionButtonStatus or direct Visibility
        /// writes.
        /// </summary>
        public bool bHome = true;
        public bool bLog = false;
        public bool b0_100 = false;
        public bool b0_400 = false;
        public bool bLiveData = false;
        public bool bDTC = true;
        public bool bShift = false;
        public bool bValve = false;
        public bool bSettings = true;
        public bool bLVIcon = false;
        public bool bMaintenance = false;
        public bool bTestFunc = false;
        public bool bMap = true;
        public bool bLvCloud = true;
        public bool bRemoteDiag = false;
        public bool bEcuInfo = true;
        public bool bAmq = false;
        public bool bFlashEcu = false;
        /// <summary>
        /// bActiveTest controls the visibility of btnActuator; no button carries its own name.
        /// </summary>
        public bool bActiveTest = false;
        /// <summary>
        /// Compared with times that have already been divided by 1000, so it works as a 30-second
        /// cap on the time shown and saved by both timed pages.
        /// </summary>
        private const float maxTimeMillisec = 30.0f;

        /// <summary>
        /// Each fragment field is created in InitFragments and registered in fragmentTable under a
        /// string key. The public fields are used from other code, and from this file, through
        /// StateMachine.UIModel.
        /// </summary>
        public HomeFragment homeFragment;
        private LogFragment logFragment;
        private Zero2HundredFragment zero2HundredFragment;
        private Zero24HundredFragment zero24HundredFragment;
        private LiveDataFragment liveDataFragment;
        private DTCFragment dtcFragment;
        private ShiftFragment shiftFragment;
        private ValveFragment valveFragment;
        private Zero2HundredSubFragment zero2HundredSubFragment;
        private Zero24HundredSubFragment zero24HundredSubFragment;
        private SettingFragment settingFragment;
        public MaintenanceFragment maintenanceFragment;
        private LVIconFragment lVIconFragment;
        public TestFuncFragment testFuncFragment;
        public LvCloudFragmentt lvCloudFragment;
        /// <summary>
        /// Created through NewInstance instead of a constructor. The professional-mode exit, the
        /// Wi-Fi confirm dialog and the permission dialog all send their commands through this
        /// fragment, and FindCurrentBtnName maps its tag to the btnLvCloud tab.
        /// </summary>
        public Icm.AndroidOS.UI.Fragments.DataMonitorFragment DMFragment;
        public RemoteDiagFragment remoteDiagFragment;
        public EcuInfoFragment ecuInfoFragment;
        public FlashEcuFragment FlashEcuFragment;
        public ActiveTestFragment ActiveTestFragment;
        public ActuatorButtonFragment ActuatorButtonFragment;
        public ActuatorInputFragment ActuatorInputFragment;
        public ActuatorWheelFragment ActuatorWheelFragment;
        public ActiveTestMenuFragment ActiveTestMenuFragment;
        public ActuatorMenuFragment ActuatorMenuFragment;

        /// <summary>
        /// Returns the same dictionary instance that SwitchFragment walks, not a copy. Anything a
        /// caller adds to it is then hidden on every later switch.
        /// </summary>
        public Dictionary<String, Android.App.Fragment> FragmentTable
        {
            get
            {
                return fragmentTable;
            }
        }

        /// <summary>
        /// Scroll container holding the tab bar. SlideScrollView2End and SlideScrollView2Start move
        /// it one step and record the side last reached in IsSlideToEnd.
        /// </summary>
        private HorizontalScrollView hScrollView;
        /// <summary>
        /// Built in InitComponent from StateMachine.BLEComModel.mBLECentral, so the BLE model has
        /// to exist before this class is constructed.
        /// </summary>
        private BleDeviceListDialog bleDeviceListDialog;
        /// <summary>
        /// Shown with value 0 when a 0-100 or 0-400 run ends, and driven directly by the public
        /// circle progress methods at the end of the class.
        /// </summary>
        private CircleProgressBarDialog circleProgressBarDialog;
        /// <summary>
        /// Preference store for the BLE device name, the remind-trip setting and both best-time
        /// records. It is created in the constructor before any handler that reads it.
        /// </summary>
        private IPESharedPreferencesExtractor spf;

        public ProfessionalFragment ProfessionalFragment;
        public TakePhotoFragment TakePhotoFragment;

        /// <summary>
        /// Maps the string tags used by SwitchFragment and FindCurrentBtnName to fragment
        /// instances. SwitchFragment hides every value in it on each real switch.
        /// </summary>
        private Dictionary<String, Android.App.Fragment> fragmentTable = new Dictionary<String, Android.App.Fragment>();
        /// <summary>
        /// Last valve mode applied to the radio buttons. It starts at the enum's zero value, so a
        /// first reading of 0 for key 30 matches it and changes nothing.
        /// </summary>
        private ValveMode valveMode;
        /// <summary>
        /// Fragment last shown by SwitchFragment. It must be non-null before SwitchFragment first
        /// runs, because that method calls Equals on it immediately.
        /// </summary>
        private Android.App.Fragment mCurrentFragment;

        /// <summary>
        /// Chooses which delegate DoSomething runs. The setter does no checking and SwitchFragment
        /// never sets it, so any code that switches fragments must set it as well, as the click
        /// handlers do.
        /// </summary>
        public Page CurrentPage
        {
            get { return mCurrentPage;  }
            set { mCurrentPage = value; }
        }
        private Page mCurrentPage;
        public static UIModel Instance;
        private DataModel mDataModel;

        /// <summary>
        /// Demo data is fetched from demoBinUnpacker on the first demo tick and kept.
        /// currentLvDataIndex and accumulation walk this list back and forth, one step per tick.
        /// </summary>
        private List<DemoBinUnpacker.DmDataGroup> mDmDataList;
        private int currentLvDataIndex;
        private int accumulation = 1;

        //==================================
        //              AlertDialog
        //==================================
        private AlertDialog reconnectAlertDialog;
        /// <summary>
        /// Each dialog is built once in InitDialog and reused. An Init method skips building when
        /// the field is already set or mActivity is null, and the matching Show method then returns
        /// without showing anything.
        /// </summary>
        private AlertDialog checkBTSwitchAlertDialog;
        private AlertDialog rescanAlertDialog;
        private ProgressDialog progressDialog;
        private AlertDialog doActAlertDialog;
        private AlertDialog forgotDeviceNameDialog;
        private AlertDialog connectOverTimeAlertDialog;
        private AlertDialog professionalPermissionRequestAlertDialog;
        /// <summary>
        /// Built once in the constructor and replaced by ShowGestureRightPosToast only while it is
        /// on screen.
        /// </summary>
        private Toast rightGestureShowToast;
        private AlertDialog ExitAPPDialog;
        private AlertDialog exitProfessionalDialog;
        private AlertDialog amqWifiConsumeDialog;

        /// <summary>
        /// page is passed by ref, but only its value is read. Later changes to CurrentPage are not
        /// written back to the caller's variable.
        /// </summary>
        public UIModel(Activity activity, DataModel dataModel, ref Page page) : base(activity)
        {
            // Instance is assigned before any Init method runs, so code reached from the Init
            // calls can already find this object through UIModel.Instance.
            Instance = this;
            this.CurrentPage = page;

            mActivity = activity;
            mContext = mActivity.ApplicationContext;
            mDataModel = dataModel;

            // spf is created before the Init calls, so handlers attached later can use it.
            // ForgotTheBleDevice still checks it for null.
            spf = new IPESharedPreferencesExtractor(mActivity);

            // The order matters. InitComponent must run before SetComponentListener, which
            // attaches handlers to the buttons it finds. InitFragments must run before
            // SettingFragmentUIEvent, which attaches delegates to the fragments it creates.
            InitComponent();
            InitFragments();
            InitDialog();
            SetComponentListener();
            SettingFragmentUIEvent();
            // mCurrentFragment must be set before the first SwitchFragment, which dereferences it;
            // pointing it at homeFragment makes that call only add the home page.
            mCurrentFragment = homeFragment;
            SwitchFragment(homeFragment, "homeFragment");
            // Lights the home tab and darkens every other tab in buttonList.
            SwitchButtonBackGround("btnHome");

            rightGestureShowToast = Toast.MakeText(mContext, "GET RIGHT POS.", ToastLength.Short);

            // Customer-specific button visibility is applied last, so it overrides the defaults
            // set by the b-flags in InitComponent.
            IcmCustomerManager icmCustomerManager = DataModel.CustomerManager;
            // With no customer manager, only the b-flag defaults from InitComponent apply.
            if (icmCustomerManager != null)
            {
                SetAppFunctionsUI(icmCustomerManager.IcmCustomer);
            }
        }

        private GoogleMapFragment mapFragment;
        /// <summary>
        /// Called from other code to flash a short position hint. If the toast's view is still on
        /// screen, it is cancelled and a fresh toast is built, so Show starts a new display instead
        /// of reusing one that is already showing.
        /// </summary>
        public void ShowGestureRightPosToast()
        {
            // Runs on the UI thread because callers may be on the communication thread.
            mActivity.RunOnUiThread(() => {
                if (rightGestureShowToast.View.IsShown)
                {
                    rightGestureShowToast.Cancel();
                    rightGestureShowToast = Toast.MakeText(mContext, "GET RIGHT POS.", ToastLength.Short);
                }
                rightGestureShowToast.Show();
            });
        }


        /// <summary>
        /// Builds every dialog up front. The reconnect, rescan and Bluetooth dialogs use
        /// progressDialog only inside their button handlers, so it is enough that
        /// InitProgressDialog runs before any button can be clicked.
        /// </summary>
        private void InitDialog()
        {
            InitReconnectAlertDialog();
            InitCheckBTSwitchAlertDialog();
            InitRescanAlertDialog();
            InitDoActAlertDialog();
            InitProgressDialog();
            InitForgotDeviceNameDialog();
            InitConnectOverTimeAlertDialog();
            InitProfessionalPermissionRequestAlertDialog();
            InitExitAPPDialog();
            InitExitProfessionalDialog();
            InitAmqWifiConsumeDialog();
        }

        /// <summary>
        /// Yes resets the progress message, shows the progress dialog, and restarts BLE
        /// registration through the state machine. The second button clears the saved device and
        /// kills the process. Outside touches cannot dismiss the dialog.
        /// </summary>
        private void InitReconnectAlertDialog()
        {
            if (this.reconnectAlertDialog == null && mActivity != null)
            {
                this.reconnectAlertDialog = new AlertDialog.Builder(mActivity).Create();
                this.reconnectAlertDialog.SetTitle(Resource.String.AlertDialogTitle_CommunicationException);
                this.reconnectAlertDialog.SetMessage(this.mContext.Resources.GetString(Resource.String.EnterPageFailReason_Timeout));
                this.reconnectAlertDialog.SetIcon(Android.Resource.Drawable.IcDialogAlert);
                this.reconnectAlertDialog.SetCanceledOnTouchOutside(false);
                this.reconnectAlertDialog.SetButton(this.mContext.Resources.GetString(Resource.String.AlertDialogBtn_Yes), (s, arg) =>
                {
                    this.reconnectAlertDialog.Dismiss();
                    this.progressDialog.SetMessage(this.mContext.Resources.GetString(Resource.String.ProgressDialog_SearchComportList));
                    this.progressDialog.Show();
                    // All pending state-machine messages are removed before Ble_Registration is
                    // queued, so registration is not held behind earlier work.
                    StateMachine.Instance.RemoveAllMessage();
                    StateMachine.Instance.SendMessage(StateMachineStatus.Ble_Registration);
                });
                this.reconnectAlertDialog.SetButton2(this.mContext.Resources.GetString(Resource.String.AlertDialogBtn_Forgot), (s, arg) =>
                {
                    this.reconnectAlertDialog.Dismiss();
                    ForgotTheBleDevice();
                });
            }
        }

        public void ShowReconnectAlertDialog()
        {
            // Every Show and Close method checks IsShowing first, so repeated calls from the state
            // machine do not stack dialogs.
            if (this.reconnectAlertDialog == null || mActivity == null) return;

            if (!this.reconnectAlertDialog.IsShowing)
            {
                // Show is posted, so the dialog appears after this method returns, and IsShowing
                // can still be false right after the call.
                mActivity.RunOnUiThread(() =>
                {
                    this.reconnectAlertDialog.Show();
                });
            }
        }

        public void CloseReconnectAlertDialog()
        {
            if (this.reconnectAlertDialog == null || mActivity == null) return;

            if (this.reconnectAlertDialog.IsShowing)
            {
                mActivity.RunOnUiThread(() =>
                {
                    this.reconnectAlertDialog.Dismiss();
                });
            }
        }

        /// <summary>
        /// Returns false when the dialog was never built, which happens when mActivity was null
        /// during InitDialog.
        /// </summary>
        public bool IsReconnectAlertDialogShow()
        {
            if (this.reconnectAlertDialog == null) return false;
            return this.reconnectAlertDialog.IsShowing;
        }

        /// <summary>
        /// Same flow as the reconnect dialog, but the Yes button shows the rediscovery message.
        /// Here the No button is the one that forgets the device and kills the process.
        /// </summary>
        private void InitRescanAlertDialog()
        {
            if (this.rescanAlertDialog == null && mActivity != null)
            {
                this.rescanAlertDialog = new AlertDialog.Builder(mActivity).Create();
                this.rescanAlertDialog.SetTitle(Resource.String.AlertDialogTitle_ComportConnectionException);
                this.rescanAlertDialog.SetMessage(this.mContext.Resources.GetString(Resource.String.EnterPageFailReason_Timeout));
                this.rescanAlertDialog.SetIcon(Android.Resource.Drawable.IcDialogAlert);
                this.rescanAlertDialog.SetCanceledOnTouchOutside(false);
                this.rescanAlertDialog.SetButton(this.mContext.Resources.GetString(Resource.String.AlertDialogBtn_Yes), (s, arg) =>
                {
                    this.rescanAlertDialog.Dismiss();
                    this.progressDialog.SetMessage(this.mContext.Resources.GetString(Resource.String.ProgressDialog_RediscoveryDevices));
                    this.progressDialog.Show();
                    StateMachine.Instance.RemoveAllMessage();
                    StateMachine.Instance.SendMessage(StateMachineStatus.Ble_Registration);
                });
                this.rescanAlertDialog.SetButton2(this.mContext.Resources.GetString(Resource.String.AlertDialogBtn_No), (s, arg) =>
                {
                    this.rescanAlertDialog.Dismiss();
                    ForgotTheBleDevice();
                });
            }
        }

        public void ShowRescanAlertDialog()
        {
            if (this.rescanAlertDialog == null || mActivity == null) return;

            if (!this.rescanAlertDialog.IsShowing)
            {
                mActivity.RunOnUiThread(() =>
                {
                    this.rescanAlertDialog.Show();
                });
            }
        }

        public void CloseRescanAlertDialog()
        {
            if (this.rescanAlertDialog == null || mActivity == null) return;

            if (this.rescanAlertDialog.IsShowing)
            {
                mActivity.RunOnUiThread(() =>
                {
                    this.rescanAlertDialog.Dismiss();
                });
            }
        }


        /// <summary>
        /// Yes kills the process through CloseApp. No only dismisses. Outside touches do not close
        /// it.
        /// </summary>
        private void InitExitAPPDialog()
        {
            if (this.ExitAPPDialog == null && mActivity != null)
            {
                this.ExitAPPDialog = new AlertDialog.Builder(mActivity).Create();
                this.ExitAPPDialog.SetTitle(Resource.String.AlertDialogTitle_ExitAPP);
                this.ExitAPPDialog.SetMessage(this.mContext.Resources.GetString(Resource.String.AlertDialogMsg_ExitAPP));
                this.ExitAPPDialog.SetCanceledOnTouchOutside(false);
                this.ExitAPPDialog.SetButton(this.mContext.Resources.GetString(Resource.String.AlertDialogBtn_Yes), (s, arg) =>
                {
                    this.ExitAPPDialog.Dismiss();
                    CloseApp();
                });
                this.ExitAPPDialog.SetButton2(this.mContext.Resources.GetString(Resource.String.AlertDialogBtn_No), (s, arg) =>
                {
                    this.ExitAPPDialog.Dismiss();
                });
            }
        }

        /// <summary>
        /// Dismissed only by its own buttons. Nothing in this class posts a Dismiss for it.
        /// </summary>
        public void ShowExitAPPDialogDialog()
        {
            if (this.ExitAPPDialog == null || mActivity == null) return;

            if (!this.ExitAPPDialog.IsShowing)
            {
                mActivity.RunOnUiThread(() =>
                {
                    this.ExitAPPDialog.Show();
                });
            }
        }

        /// <summary>
        /// Yes runs ExitProfessionalModeProcess after the dialog is dismissed. No only dismisses,
        /// so the app stays in professional mode.
        /// </summary>
        private void InitExitProfessionalDialog()
        {
            if (this.exitProfessionalDialog == null && mActivity != null)
            {
                this.exitProfessionalDialog = new AlertDialog.Builder(mActivity).Create();
                this.exitProfessionalDialog.SetTitle(Resource.String.AlertDialogTitle_ExitAPP);
                this.exitProfessionalDialog.SetMessage(this.mContext.Resources.GetString(Resource.String.AlertDialogMsg_ExitProfessional_AMQ));
                this.exitProfessionalDialog.SetIcon(Android.Resource.Drawable.IcDialogAlert);

                this.exitProfessionalDialog.SetCanceledOnTouchOutside(false);
                this.exitProfessionalDialog.SetButton(this.mContext.Resources.GetString(Resource.String.AlertDialogBtn_Yes), (s, arg) =>
                {
                    this.exitProfessionalDialog.Dismiss();

                    this.ExitProfessionalModeProcess();

                });
                this.exitProfessionalDialog.SetButton2(this.mContext.Resources.GetString(Resource.String.AlertDialogBtn_No), (s, arg) =>
                {
                    this.exitProfessionalDialog.Dismiss();
                });
            }
        }


        /// <summary>
        /// Reaches everything through StateMachine.UIModel rather than this object, and posts the
        /// view changes through MainActivity.Instance instead of mActivity.
        /// </summary>
        public void ExitProfessionalModeProcess()
        {
            // Sends the SetEDIT command with value 1 before stopping communication, then returns
            // to the cloud page on the UI thread.
            StateMachine.UIModel.DMFragment.SendCmdToAmqCtrlCh<ushort>(CtrlCmdFunction.KcCtrlCmd_SetEDIT,
                                                               1, 0);
            StateMachine.UIModel.DMFragment.StopAmqCommunication();
            // Communication_LV_STOP is queued on the calling thread. Only the view changes below
            // are posted to the UI thread, so they run after this method returns.
            StateMachine.Instance.SendMessage(StateMachineStatus.Communication_LV_STOP);

            MainActivity.Instance.RunOnUiThread(() =>
            {
                // SetFullScreen(false) brings back the title and header that the permission dialog
                // hid on entering professional mode.
                StateMachine.UIModel.SetFullScreen(false);
                StateMachine.UIModel.SwitchFragment(StateMachine.UIModel.lvCloudFragment, "lvCloudFragment");
                // CurrentPage is set after the switch. DoSomething then runs the LV cloud
                // delegate, which does nothing.
                StateMachine.UIModel.CurrentPage = Page.LV_CLOUD;
            });
        }

        public void ShowExitProfessionalDialog()
        {
            if (this.exitProfessionalDialog == null || mActivity == null) return;

            if (!this.exitProfessionalDialog.IsShowing)
            {
                mActivity.RunOnUiThread(() =>
                {
                    this.exitProfessionalDialog.Show();
                });
            }
        }

        public void CloseExitProfessionalDialog()
        {
            if (this.exitProfessionalDialog == null || mActivity == null) return;

            if (this.exitProfessionalDialog.IsShowing)
            {
                mActivity.RunOnUiThread(() =>
                {
                    this.exitProfessionalDialog.Dismiss();
                });
            }
        }

        public bool IsExitProfessionalDialogShow()
        {
            if (this.exitProfessionalDialog == null) return false;
            return this.exitProfessionalDialog.IsShowing;
        }

        /// <summary>
        /// Yes calls SendLvByAmqAfterClickButton on DMFragment. No only dismisses, so nothing is
        /// sent.
        /// </summary>
        private void InitAmqWifiConsumeDialog()
        {
            if (this.amqWifiConsumeDialog == null && mActivity != null)
            {
                this.amqWifiConsumeDialog = new AlertDialog.Builder(mActivity).Create();
                this.amqWifiConsumeDialog.SetTitle(Resource.String.AlertDialogTitle_ExitAPP);
                this.amqWifiConsumeDialog.SetMessage(this.mContext.Resources.GetString(Resource.String.AlertDialogMsg_AmqWifiConsumeConfirm));
                this.amqWifiConsumeDialog.SetIcon(Android.Resource.Drawable.IcDialogAlert);

                this.amqWifiConsumeDialog.SetCanceledOnTouchOutside(false);
                this.amqWifiConsumeDialog.SetButton(this.mContext.Resources.GetString(Resource.String.AlertDialogBtn_Yes), (s, arg) =>
                {
                    this.amqWifiConsumeDialog.Dismiss();

                    StateMachine.UIModel.DMFragment.SendLvByAmqAfterClickButton();

                });
                this.amqWifiConsumeDialog.SetButton2(this.mContext.Resources.GetString(Resource.String.AlertDialogBtn_No), (s, arg) =>
                {
                    this.amqWifiConsumeDialog.Dismiss();
                });
            }
        }

        public void ShowAmqWifiConsumeDialog()
        {
            if (this.amqWifiConsumeDialog == null || mActivity == null) return;

            if (!this.amqWifiConsumeDialog.IsShowing)
            {
                mActivity.RunOnUiThread(() =>
                {
                    this.amqWifiConsumeDialog.Show();
                });
            }
        }

        public void CloseAmqWifiConsumeDialog()
        {
            if (this.amqWifiConsumeDialog == null || mActivity == null) return;

            if (this.amqWifiConsumeDialog.IsShowing)
            {
                mActivity.RunOnUiThread(() =>
                {
                    this.amqWifiConsumeDialog.Dismiss();
                });
            }
        }

        public bool IsAmqWifiConsumeDialogShow()
        {
            if (this.amqWifiConsumeDialog == null) return false;
            return this.amqWifiConsumeDialog.IsShowing;
        }

        /// <summary>
        /// Title, message and button texts are literal strings, not resources, so they do not
        /// follow the app language.
        /// </summary>
        private void InitDoActAlertDialog()
        {
            if (this.doActAlertDialog == null && mActivity != null)
            {
                this.doActAlertDialog = new AlertDialog.Builder(mActivity).Create();
                this.doActAlertDialog.SetTitle("Change Valve Mode");
                this.doActAlertDialog.SetMessage("Do you want to change valve mode ?\r\npress \"YES\" to continue , press \"NO\" to cacel it.");
                this.doActAlertDialog.SetIcon(Android.Resource.Drawable.IcDialogAlert);
                this.doActAlertDialog.SetCanceledOnTouchOutside(false);
                this.doActAlertDialog.SetButton("Yes", (s, arg) =>
                {
                    this.doActAlertDialog.Dismiss();
                    StateMachine.Instance.SendMessage(StateMachineStatus.Do_Act1);
                    // On Yes the current radio choice is copied into the previous one. On No,
                    // ReverseRadioButton runs instead and that copy is skipped. Both buttons check
                    // valveFragment for null first.
                    if (valveFragment != null)
                        valveFragment.PrevRadioGroupCheckedButtonID = valveFragment.CurrentRadioGroupCheckedButtonID;
                });
                this.doActAlertDialog.SetButton2("No", (s, arg) =>
                {
                    if (this.valveFragment != null)
                        valveFragment.ReverseRadioButton();
                    this.doActAlertDialog.Dismiss();
                });
            }
        }

        public void ShowDoActAlertDialog()
        {
            if (this.doActAlertDialog == null || mActivity == null) return;

            if (!this.doActAlertDialog.IsShowing)
            {
                mActivity.RunOnUiThread(() =>
                {
                    this.doActAlertDialog.Show();
                });
            }
        }

        public void CloseDoActAlertDialog()
        {
            if (this.doActAlertDialog == null || mActivity == null) return;

            if (this.doActAlertDialog.IsShowing)
            {
                mActivity.RunOnUiThread(() =>
                {
                    this.doActAlertDialog.Dismiss();
                });
            }
        }

        /// <summary>
        /// Returns false when the rescan dialog was never built.
        /// </summary>
        public bool IsRescanAlertDialogShow()
        {
            if (this.rescanAlertDialog == null) return false;
            return this.rescanAlertDialog.IsShowing;
        }

        /// <summary>
        /// Yes dismisses, shows the progress dialog with whatever message it last had, and asks the
        /// BLE model to enable Bluetooth. No kills the process at once.
        /// </summary>
        private void InitCheckBTSwitchAlertDialog()
        {
            if (this.checkBTSwitchAlertDialog == null && mActivity != null)
            {
                this.checkBTSwitchAlertDialog = new AlertDialog.Builder(mActivity).Create();
                this.checkBTSwitchAlertDialog.SetTitle(Resource.String.AlertDialogTitle_BluetoothCommunicationException);
                this.checkBTSwitchAlertDialog.SetMessage(this.mContext.Resources.GetString(Resource.String.AlertDialogMsg_BluetoothConnectionFail));
                this.checkBTSwitchAlertDialog.SetIcon(Android.Resource.Drawable.IcDialogAlert);
                this.checkBTSwitchAlertDialog.SetCanceledOnTouchOutside(false);
                this.checkBTSwitchAlertDialog.SetButton(this.mContext.Resources.GetString(Resource.String.AlertDialogBtn_Yes), (s, arg) =>
                {
                    this.checkBTSwitchAlertDialog.Dismiss();
                    // Button handlers run on the UI thread, so the progress dialog is shown
                    // directly here, without RunOnUiThread.
                    this.progressDialog.Show();
                    StateMachine.BLEComModel.EnableBT();
                });
                this.checkBTSwitchAlertDialog.SetButton2(this.mContext.Resources.GetString(Resource.String.AlertDialogBtn_No), (s, arg) =>
                {
                    this.checkBTSwitchAlertDialog.Dismiss();
                    CloseApp();
                });
            }
        }

        public void ShowCheckBTSwitchAlertDialog()
        {
            if (this.checkBTSwitchAlertDialog == null || mActivity == null) return;

            if (!this.checkBTSwitchAlertDialog.IsShowing)
            {
                mActivity.RunOnUiThread(() =>
                {
                    this.checkBTSwitchAlertDialog.Show();
                });
            }
        }

        public void CloseCheckBTSwitchAlertDialog()
        {
            if (this.checkBTSwitchAlertDialog == null || mActivity == null) return;

            if (this.checkBTSwitchAlertDialog.IsShowing)
            {
                mActivity.RunOnUiThread(() =>
                {
                    this.checkBTSwitchAlertDialog.Dismiss();
                });
            }
        }

        /// <summary>
        /// Yes clears the saved device name and kills the process through ForgotTheBleDevice. No
        /// only dismisses and keeps the stored name.
        /// </summary>
        private void InitForgotDeviceNameDialog()
        {
            if (this.forgotDeviceNameDialog == null && mActivity != null)
            {
                this.forgotDeviceNameDialog = new AlertDialog.Builder(mActivity).Create();
                this.forgotDeviceNameDialog.SetTitle(Resource.String.AlertDialogTitle_LostBtConnection);
                this.forgotDeviceNameDialog.SetMessage(this.mContext.Resources.GetString(Resource.String.AlertDialogMsg_LostBtConnection));
                this.forgotDeviceNameDialog.SetIcon(Android.Resource.Drawable.IcDialogAlert);
                this.forgotDeviceNameDialog.SetCanceledOnTouchOutside(false);
                this.forgotDeviceNameDialog.SetButton(this.mContext.Resources.GetString(Resource.String.AlertDialogBtn_Yes), (s, arg) =>
                {
                    this.forgotDeviceNameDialog.Dismiss();
                    ForgotTheBleDevice();
                });
                this.forgotDeviceNameDialog.SetButton2(this.mContext.Resources.GetString(Resource.String.AlertDialogBtn_No), (s, arg) =>
                {
                    this.forgotDeviceNameDialog.Dismiss();
                });
            }
        }

        /// <summary>
        /// Every forget path in this class ends here, so forgetting a device always also ends the
        /// process. When called from a dialog button, the sleep blocks the UI thread for 300 ms.
        /// </summary>
        private void ForgotTheBleDevice()
        {
            if (spf != null)
            {
                // Clearing the stored name makes the next start pick a device again.
                spf.SetBleDeviceName("");
            }
            // Short pause after clearing the saved device name before the process is killed.
            Thread.Sleep(300);
            CloseApp();
        }

        public void ShowForgotDeviceNameDialog()
        {
            if (this.forgotDeviceNameDialog == null || mActivity == null) return;

            if (!this.forgotDeviceNameDialog.IsShowing)
            {
                mActivity.RunOnUiThread(() =>
                {
                    this.forgotDeviceNameDialog.Show();
                });
            }
        }

        public void CloseForgotDeviceNameDialog()
        {
            if (this.forgotDeviceNameDialog == null || mActivity == null) return;

            if (this.forgotDeviceNameDialog.IsShowing)
            {
                mActivity.RunOnUiThread(() =>
                {
                    this.forgotDeviceNameDialog.Dismiss();
                });
            }
        }

        public bool IsForgotDeviceNameDialogShow()
        {
            if (this.forgotDeviceNameDialog == null) return false;
            return this.forgotDeviceNameDialog.IsShowing;
        }

        /// <summary>
        /// Has a single Exit button and literal, non-resource strings. It cannot be dismissed by an
        /// outside touch.
        /// </summary>
        private void InitConnectOverTimeAlertDialog()
        {
            if (this.connectOverTimeAlertDialog == null && mActivity != null)
            {
                this.connectOverTimeAlertDialog = new AlertDialog.Builder(mActivity).Create();
                this.connectOverTimeAlertDialog.SetTitle("Bluetooth Connect Over Time");
                this.connectOverTimeAlertDialog.SetMessage("Please check your bluetooth device and IG On.\r\n\r\n");
                this.connectOverTimeAlertDialog.SetIcon(Android.Resource.Drawable.IcDialogAlert);
                this.connectOverTimeAlertDialog.SetCanceledOnTouchOutside(false);
                this.connectOverTimeAlertDialog.SetButton("Exit", (s, arg) =>
                {
                    // The Exit button dismisses the reconnect dialog, not this one, then ends the
                    // app.
                    this.reconnectAlertDialog.Dismiss();
                    ForgotTheBleDevice();
                });
            }
        }
        /// <summary>
        /// Unlike the other Show methods, it does not check IsShowing or mActivity. Each call posts
        /// another Show.
        /// </summary>
        public void ShowConnectOverTimeAlertDialog()
        {
            if (this.connectOverTimeAlertDialog == null) return;
            mActivity.RunOnUiThread(() =>
            {
                this.connectOverTimeAlertDialog.Show();
            });
        }

        /// <summary>
        /// Builds its texts from mActivity.Resources, where the other dialogs use mContext. Both
        /// buttons send GET_EDIT through DMFragment, with 1 for Yes and 0 for No.
        /// </summary>
        private void InitProfessionalPermissionRequestAlertDialog()
        {
            if (this.professionalPermissionRequestAlertDialog == null && mActivity != null)
            {
                this.professionalPermissionRequestAlertDialog = new AlertDialog.Builder(mActivity).Create();
                this.professionalPermissionRequestAlertDialog.SetTitle(this.mActivity.Resources.GetString(Resource.String.AlertDialogTitle_Professional_Request));
                this.professionalPermissionRequestAlertDialog.SetMessage(this.mActivity.Resources.GetString(Resource.String.AlertDialogMsg_Professional_Request));
                this.professionalPermissionRequestAlertDialog.SetIcon(Android.Resource.Drawable.IcDialogAlert);
                this.professionalPermissionRequestAlertDialog.SetCanceledOnTouchOutside(false);

                String ButtonYes = this.mActivity.Resources.GetString(Resource.String.AlertDialogBtn_Yes);
                this.professionalPermissionRequestAlertDialog.SetButton(ButtonYes, (s, arg) =>
                {
                    // Permission is granted locally only if the command to the control channel
                    // reports success; otherwise the dialog just closes.
                    if (DMFragment.SendCmdToAmqCtrlCh<ushort>(DataModel.GET_EDIT, 1, 1))
                    {
                        DMFragment.IsAmqCtrlChPermissionEnable = true;
                        // On success, enters professional mode: switches to ProfessionalFragment,
                        // sets CurrentPage so DoSomething stops refreshing the previous page,
                        // hides the title and header, and writes the enable status text.
                        StateMachine.UIModel.SwitchFragment(StateMachine.UIModel.ProfessionalFragment, "ProfessionalFragment");
                        StateMachine.UIModel.CurrentPage = Page.ProfessionalMode;
                        StateMachine.UIModel.SetFullScreen(true);

                        String permissionEnableStatus = this.mActivity.Resources.GetString(Resource.String.Program_Flash_PermissionEnable);
                        StateMachine.UIModel.ProfessionalFragment.StatusText = permissionEnableStatus;
                    }
                });

                String ButtonNo = this.mActivity.Resources.GetString(Resource.String.AlertDialogBtn_No);
                this.professionalPermissionRequestAlertDialog.SetButton2(ButtonNo, (s, arg) =>
                {
                    // No sends GET_EDIT with value 0. The permission flag is cleared only when
                    // that send reports success; otherwise it keeps its old value.
                    if (DMFragment.SendCmdToAmqCtrlCh<ushort>(DataModel.GET_EDIT, 0, 1))
                    {
                        DMFragment.IsAmqCtrlChPermissionEnable = false;
                    }
                });

            }
        }

        /// <summary>
        /// False when the dialog was never built.
        /// </summary>
        public bool IsProfessionalPermissionRequestAlertDialogShow
        {
            get
            {
                if (this.professionalPermissionRequestAlertDialog == null) return false;
                return this.professionalPermissionRequestAlertDialog.IsShowing;
            }
        }

        public void ShowProfessionalPermissionRequestAlertDialog()
        {
            if (this.professionalPermissionRequestAlertDialog == null || mActivity == null) return;

            if (!this.professionalPermissionRequestAlertDialog.IsShowing)
            {
                mActivity.RunOnUiThread(() =>
                {
                    this.professionalPermissionRequestAlertDialog.Show();
                });
            }
        }

        /// <summary>
        /// This method checks and dismisses the progress dialog.
        /// </summary>
        public void CloseProfessionalPermissionRequestAlertDialog()
        {
            if (this.progressDialog == null || mActivity == null) return;

            if (this.progressDialog.IsShowing)
            {
                mActivity.RunOnUiThread(() =>
                {
                    this.progressDialog.Dismiss();
                });
            }
        }

        /// <summary>
        /// Indeterminate spinner. Its starting message is the port-search text, which the reconnect
        /// and rescan handlers set again before showing it.
        /// </summary>
        private void InitProgressDialog()
        {
            if (this.progressDialog == null && mActivity != null)
            {
                this.progressDialog = new ProgressDialog(mActivity);
                this.progressDialog.SetTitle(Resource.String.ProgressDialog_Title_Exchanging);
                this.progressDialog.SetMessage(this.mContext.Resources.GetString(Resource.String.ProgressDialog_SearchComportList));
                this.progressDialog.Indeterminate = true;
                this.progressDialog.SetCanceledOnTouchOutside(false);
            }
        }

        /// <summary>
        /// Title and message changes are posted even while the dialog is hidden, so they take
        /// effect on its next Show. Unlike SetProgerssDialogMessage, this method does not check
        /// mActivity.
        /// </summary>
        public void SetProgerssDialogTitle(string tilte)
        {
            if (this.progressDialog == null) return;
            mActivity.RunOnUiThread(() =>
            {
                this.progressDialog.SetTitle(tilte);
            });
        }

        public void SetProgerssDialogMessage(String message)
        {
            if (this.progressDialog == null || mActivity == null) return;
            mActivity.RunOnUiThread(() =>
            {
                this.progressDialog.SetMessage(message);
            });
        }

        /// <summary>
        /// False when the progress dialog was never built.
        /// </summary>
        public bool IsProgressDialogShow
        {
            get
            {
                if (this.progressDialog == null) return false;
                return this.progressDialog.IsShowing;
            }
        }

        public void ShowProgressDialog()
        {
            if (this.progressDialog == null || mActivity == null) return;

            if (!this.progressDialog.IsShowing)
            {
                mActivity.RunOnUiThread(() =>
                {
                    this.progressDialog.Show();
                });
            }
        }

        public void CloseProgressDialog()
        {
            if (this.progressDialog == null || mActivity == null) return;

            if (this.progressDialog.IsShowing)
            {
                mActivity.RunOnUiThread(() =>
                {
                    this.progressDialog.Dismiss();
                });
            }
        }


        /// <summary>
        /// The activity's content view must already be set. FindViewById returns null for an id
        /// that is not in the layout, and the Tag and Visibility lines below would then throw on
        /// that button.
        /// </summary>
        private void InitComponent()
        {
            llTitle = mActivity.FindViewById<LinearLayout>(Resource.Id.LLTitleWrapper);
            llHeader = mActivity.FindViewById<LinearLayout>(Resource.Id.LLHeaderWrapper);
            btnAmq = mActivity.FindViewById<AutoFitButton>(Resource.Id.btnAmq);
            btnSettings = mActivity.FindViewById<ImageButton>(Resource.Id.btnSettings);
            btnHome = mActivity.FindViewById<ImageButton>(Resource.Id.btnHome);
            btnLog = mActivity.FindViewById<ImageButton>(Resource.Id.btnLog);
            btn0_100 = mActivity.FindViewById<ImageButton>(Resource.Id.btn0_100);
            btn0_400 = mActivity.FindViewById<ImageButton>(Resource.Id.btn0_400);
            btnLiveData = mActivity.FindViewById<ImageButton>(Resource.Id.btnLiveData);
            btnDTC = mActivity.FindViewById<ImageButton>(Resource.Id.btnDTC);
            btnShift = mActivity.FindViewById<ImageButton>(Resource.Id.btnShift);
            btnValve = mActivity.FindViewById<ImageButton>(Resource.Id.btnValve);
            btnMaintenance = mActivity.FindViewById<ImageButton>(Resource.Id.btnMaintenance);
            btnTestFunc = mActivity.FindViewById<ImageButton>(Resource.Id.btnTestFunc);
            btnLVIcon = mActivity.FindViewById<ImageButton>(Resource.Id.btnLVIcon);
            btnMap = mActivity.FindViewById<ImageButton>(Resource.Id.btnMap);
            btnLvCloud = mActivity.FindViewById<ImageButton>(Resource.Id.btnLvCloud);
            btnRemoteDiag = mActivity.FindViewById<ImageButton>(Resource.Id.btnRemoteDiag);
            btnEcuInfo = mActivity.FindViewById<ImageButton>(Resource.Id.btnEcuInfo);
            btnFlashEcu = mActivity.FindViewById<ImageButton>(Resource.Id.btnFlashEcu);
            btnActuator = mActivity.FindViewById<ImageButton>(Resource.Id.btnActuator);
            hScrollView = mActivity.FindViewById<HorizontalScrollView>(Resource.Id.HScrollView);
            // Both helper dialogs are created here rather than in InitDialog, and with the
            // activity, not the application context.
            bleDeviceListDialog = new BleDeviceListDialog(this.mActivity, StateMachine.BLEComModel.mBLECentral);
            circleProgressBarDialog = new CircleProgressBarDialog(this.mActivity);

            // These Tag strings are what SwitchButtonBackGround compares with FindCurrentBtnName's
            // result and what the two background switches match. Renaming a tag means renaming it
            // in all three places.
            btnHome.Tag = "btnHome";
            btnLog.Tag = "btnLog";
            btn0_100.Tag = "btn0_100";
            btn0_400.Tag = "btn0_400";
            btnLiveData.Tag = "btnLiveData";
            btnDTC.Tag = "btnDTC";
            btnShift.Tag = "btnShift";
            btnValve.Tag = "btnValve";
            btnMaintenance.Tag = "btnMaintenance";
            btnLVIcon.Tag = "btnLVIcon";
            btnTestFunc.Tag = "btnTestFunc";
            btnMap.Tag = "btnMap";
            btnLvCloud.Tag = "btnLvCloud";
            btnSettings.Tag = "btnSettings";
            btnRemoteDiag.Tag = "btnRemoteDiag";
            btnEcuInfo.Tag = "btnEcuInfo";
            btnFlashEcu.Tag = "btnFlashEcu";
            btnActuator.Tag = "btnActuator";

            // The settings button gets a fixed image stretched with FitXy; the other tabs take
            // their look from the background drawables set later.
            btnSettings.SetImageResource(Resource.Drawable.setting_icon);
            btnSettings.SetScaleType(ImageView.ScaleType.FitXy);


            // buttonList order is the order used by highlight, enable and disable loops; btnAmq is
            // never added, so it is not highlighted or disabled with the other tabs.
            buttonList.Add(btnHome);
            if (!bHome) btnHome.Visibility = ViewStates.Gone;
            buttonList.Add(btnLog);
            if (!bLog) btnLog.Visibility = ViewStates.Gone;
            buttonList.Add(btn0_100);
            if (!b0_100) btn0_100.Visibility = ViewStates.Gone;
            buttonList.Add(btn0_400);
            if (!b0_400) btn0_400.Visibility = ViewStates.Gone;
            buttonList.Add(btnLiveData);
            if (!bLiveData) btnLiveData.Visibility = ViewStates.Gone;
            buttonList.Add(btnDTC);
            if (!bDTC) btnDTC.Visibility = ViewStates.Gone;
            buttonList.Add(btnShift);
            if (!bShift) btnShift.Visibility = ViewStates.Gone;
            buttonList.Add(btnValve);
            if (!bValve) btnValve.Visibility = ViewStates.Gone;
            buttonList.Add(btnSettings);
            if (!bSettings) btnSettings.Visibility = ViewStates.Gone;
            buttonList.Add(btnMaintenance);
            if (!bMaintenance) btnMaintenance.Visibility = ViewStates.Gone;
            buttonList.Add(btnLVIcon);
            if (!bLVIcon) btnLVIcon.Visibility = ViewStates.Gone;
            buttonList.Add(btnTestFunc);
            if (!bTestFunc) btnTestFunc.Visibility = ViewStates.Gone;
            buttonList.Add(btnMap);
            if (!bMap) btnMap.Visibility = ViewStates.Gone;
            buttonList.Add(btnLvCloud);
            if (!bLvCloud) btnLvCloud.Visibility = ViewStates.Gone;
            buttonList.Add(btnRemoteDiag);
            if (!bRemoteDiag) btnRemoteDiag.Visibility = ViewStates.Gone;
            buttonList.Add(btnEcuInfo);
            if (!bEcuInfo) btnEcuInfo.Visibility = ViewStates.Gone;
            // btnAmq has only a visibility flag; it is kept out of buttonList.
            if (!bAmq) btnAmq.Visibility = ViewStates.Gone;
            buttonList.Add(btnFlashEcu);
            if (!bFlashEcu) btnFlashEcu.Visibility = ViewStates.Gone;
            buttonList.Add(btnActuator);
            if (!bActiveTest) btnActuator.Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// Hides ten feature buttons directly. It leaves the b-flags and buttonList unchanged, so
        /// the hidden buttons are still highlighted and enabled or disabled with the rest.
        /// </summary>
        public void simUI()
        {
            btnLVIcon.Visibility = ViewStates.Gone;
            btnMaintenance.Visibility = ViewStates.Gone;
            btnTestFunc.Visibility = ViewStates.Gone;
            btnLvCloud.Visibility = ViewStates.Gone;
            btnEcuInfo.Visibility = ViewStates.Gone;
            btnRemoteDiag.Visibility = ViewStates.Gone;
            btnLiveData.Visibility = ViewStates.Gone;
            btnFlashEcu.Visibility = ViewStates.Gone;
            btnActuator.Visibility = ViewStates.Gone;
            btnDTC.Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// Does nothing when the button or activity is null. Otherwise the visibility change is
        /// posted to the UI thread, so any thread may call it.
        /// </summary>
        public void SetFunctionButtonStatus(ImageButton button, ViewStates viewStates)
        {
            if (button == null) return;
            if (mActivity == null) return;
            mActivity.RunOnUiThread(() =>
            {
                button.Visibility = viewStates;
            });
        }

        /// <summary>
        /// Only two customer values change anything, and both only make btnValve visible. Every
        /// other value, including ones that reach the default case, leaves the defaults from
        /// InitComponent.
        /// </summary>
        public void SetAppFunctionsUI(IcmCustomer icmCustomer)
        {
            switch (icmCustomer)
            {
                case IcmCustomer.CustomerNonDefined:
                case IcmCustomer.CustomerPelvetro_1:
                case IcmCustomer.CustomerPelvetro_2:
                case IcmCustomer.CustomerPelvetro_3:
                case IcmCustomer.CustomerPelvetro_4:
                    break;

                case IcmCustomer.CustomerRalsalix_Yan:
                    SetFunctionButtonStatus(btnValve, ViewStates.Visible);
                    break;

                case IcmCustomer.CustomerRalsalixYang_I:
                    break;

                case IcmCustomer.CustomerLantavex_I:
                case IcmCustomer.CustomerLantavex_II:
                    break;

                case IcmCustomer.CustomerLantavex_IV:
                    SetFunctionButtonStatus(btnValve, ViewStates.Visible);
                    break;

                default:
                    break;
            }
        }
            

        /// <summary>
        /// Most handlers follow one pattern: skip if CurrentPage already names the page; otherwise
        /// switch the fragment, set CurrentPage, then queue state-machine messages. CurrentPage is
        /// set after SwitchFragment, so DoSomething can briefly run the old page's delegate while
        /// the new fragment is already shown.
        /// </summary>
        private void SetComponentListener()
        {
            btnSettings.Click += (s, arg) =>
            {
                if (CurrentPage != Page.SETTING)
                {
                    SwitchFragment(settingFragment, "settingFragment");
                    CurrentPage = Page.SETTING;
                }
            };
            // Empty handler, so clicking this button changes nothing.
            btnAmq.Click += (s, arg) =>
            {
            };
            // Has no CurrentPage guard. A repeat click still calls SwitchFragment, which returns
            // early because homeFragment is already current.
            btnHome.Click += (a, b) =>
            {
                SwitchFragment(homeFragment, "homeFragment");
                CurrentPage = Page.HOME;
            };

            btnLog.Click += (a, b) =>
            {
                if (CurrentPage != Page.LOG)
                {
                    SwitchFragment(logFragment, "logFragment");
                    CurrentPage = Page.LOG;
                    // The log page stops live data, then queues GPS and fuel-consumption requests
                    // in that order.
                    StateMachine.Instance.SendMessage(StateMachineStatus.Communication_LV_STOP);
                    StateMachine.Instance.SendMessage(StateMachineStatus.Communication_GPS);
                    StateMachine.Instance.SendMessage(StateMachineStatus.MSG_SETTING_FUEL_CONSUMPTION);
                }
            };

            btn0_100.Click += (a, b) =>
            {
                if (CurrentPage != Page.ZERO_2_HUNDRED)
                {
                    SwitchFragment(zero2HundredFragment, "zero2HundredFragment");
                    CurrentPage = Page.ZERO_2_HUNDRED;
                    StateMachine.Instance.SendMessage(StateMachineStatus.Communication_LV_STOP);
                    // The start button is reset after the switch, so each visit to the page starts
                    // with the button off.
                    zero2HundredFragment.OffStartButton();
                }
            };

            btn0_400.Click += (a, b) =>
            {
                if (CurrentPage != Page.ZERO_24_HUNDRED)
                {
                    SwitchFragment(zero24HundredFragment, "zero24HundredFragment");
                    CurrentPage = Page.ZERO_24_HUNDRED;
                    StateMachine.Instance.SendMessage(StateMachineStatus.Communication_LV_STOP);
                    zero24HundredFragment.OffStartButton();
                }
            };

            btnLiveData.Click += (a, b) =>
            {
                if (CurrentPage != Page.LIVE_DATA)
                {
                    SwitchFragment(liveDataFragment, "liveDataFragment");
                    CurrentPage = Page.LIVE_DATA;
                    
                    // Stop comes before start, so live data restarts for this page. The console
                    // line reports the queue size and whether both messages are in it.
                    StateMachine.Instance.SendMessage(StateMachineStatus.Communication_LV_STOP);
                    StateMachine.Instance.SendMessage(StateMachineStatus.Communication_LV);
                    Console.WriteLine("Page liveDataFragment , Current Message Queue Count : {0}, Has Communication_LV_STOP : {1}, Has Communication_LV : {2}", 
                                      StateMachine.Instance.Messages.Count, StateMachine.Instance.Messages.Contains(StateMachineStatus.Communication_LV_STOP),
                                      StateMachine.Instance.Messages.Contains(StateMachineStatus.Communication_LV));
                }
            };

            btnDTC.Click += (a, b) =>
            {
                if (CurrentPage != Page.DTC)
                {
                    SwitchFragment(dtcFragment, "dtcFragment");
                    CurrentPage = Page.DTC;
                    // DTC values are cleared before the read is queued, so the page starts empty
                    // until new codes arrive.
                    StateMachine.DataModel.ClearDtcValues();
                    // Queue is emptied first so the DTC read is not delayed behind pending
                    // messages.
                    StateMachine.Instance.RemoveAllMessage();
                    StateMachine.Instance.SendMessage(StateMachineStatus.Communication_LV_STOP);
                    StateMachine.Instance.SendMessage(StateMachineStatus.Dtc_Lv2); //省略DTC動作，拉回DTC Page才讀取DTC
                }
            };

            // Shift, valve, maintenance and LV icon tabs all restart live data the same way, with
            // a stop message followed by a start message.
            btnShift.Click += (a, b) =>
            {
                if (CurrentPage != Page.SHIFT)
                {
                    SwitchFragment(shiftFragment, "shiftFragment");
                    CurrentPage = Page.SHIFT;
                    StateMachine.Instance.SendMessage(StateMachineStatus.Communication_LV_STOP);
                    StateMachine.Instance.SendMessage(StateMachineStatus.Communication_LV);
                }
            };

            btnValve.Click += (a, b) =>
            {
                if (CurrentPage != Page.VALVE)
                {
                    SwitchFragment(valveFragment, "valveFragment");
                    CurrentPage = Page.VALVE;
                    StateMachine.Instance.SendMessage(StateMachineStatus.Communication_LV_STOP);
                    StateMachine.Instance.SendMessage(StateMachineStatus.Communication_LV);
                }
            };

            btnMaintenance.Click += (a, b) =>
            {
                if (CurrentPage != Page.MAINTENANCE)
                {
                    SwitchFragment(maintenanceFragment, "maintenanceFragment");
                    CurrentPage = Page.MAINTENANCE;
                    StateMachine.Instance.SendMessage(StateMachineStatus.Communication_LV_STOP);
                    StateMachine.Instance.SendMessage(StateMachineStatus.Communication_LV);
                }
            };

            btnLVIcon.Click += (a, b) =>
            {
                if (CurrentPage != Page.LV_ICON)
                {
                    SwitchFragment(lVIconFragment, "lVIconFragment");
                    CurrentPage = Page.LV_ICON;
                    StateMachine.Instance.SendMessage(StateMachineStatus.Communication_LV_STOP);
                    StateMachine.Instance.SendMessage(StateMachineStatus.Communication_LV);
                }
            };

            btnTestFunc.Click += (a, b) =>
            {
                if (CurrentPage != Page.TESTFUNC)
                {
                    SwitchFragment(testFuncFragment, "testFuncFragment");
                    CurrentPage = Page.TESTFUNC;
                    // Uses mDataModel, the object passed to the constructor, where the DTC tab
                    // uses StateMachine.DataModel.
                    mDataModel.ClearDtcValues();
                    StateMachine.Instance.RemoveAllMessage();
                    // The queue is cleared so the DTC read is the first pending message, before
                    // the live-data restart that may follow.
                    StateMachine.Instance.SendMessage(StateMachineStatus.MSG_SETTING_READ_DTC);
                    // Live data streaming is restarted only when the test function page has
                    // started its channel.
                    if (TestFuncFragment.IsStartAqmCommunication)
                    {
                        StateMachine.Instance.SendMessage(StateMachineStatus.Communication_LV_STOP);
                        StateMachine.Instance.SendMessage(StateMachineStatus.Communication_LV);
                    }
                }
            };
            // Map, LV cloud, remote diagnosis, flash and actuator tabs send no state-machine
            // messages. Whatever the state machine was doing keeps running.
            btnMap.Click += (a, b) =>
            {
                if (CurrentPage != Page.MAP)
                {
                    SwitchFragment(mapFragment, "mapFragment");
                    CurrentPage = Page.MAP;
                }
            };
            btnLvCloud.Click += (a, b) =>
            {
                if (CurrentPage != Page.LV_CLOUD)
                {
                    SwitchFragment(lvCloudFragment, "lvCloudFragment");
                    CurrentPage = Page.LV_CLOUD;
                }
            };
            btnRemoteDiag.Click += (a, b) =>
            {
                if (CurrentPage != Page.REMOTE_DIAG)
                {
                    SwitchFragment(remoteDiagFragment, "remoteDiagFragment");
                    CurrentPage = Page.REMOTE_DIAG;
                }
            };

            btnEcuInfo.Click += (a, b) =>
            {
                if (CurrentPage != Page.ECU_INFO)
                {
                    // Example: EcuIdList holds 1 and 2, EcuGroupsDict maps 2 to group 7, and the
                    // supported list for EcuInfo contains 7. ECU 2 then sets the flag to true, and
                    // ECU 1 is skipped if it has no group entry.
                    bool isSupportedEcuInfo = false;
            
                    // ECU info is read only if at least one connected ECU belongs to a group
                    // listed as supporting it.
                    var isContainsESP = mDataModel.EcuGroupFunctionsSupportedDict.ContainsKey(IcmAppFunctions.EcuInfo);
                    if (isContainsESP)
                    {
                        List<UInt32> ecuInfoSupportedList = mDataModel.EcuGroupFunctionsSupportedDict[IcmAppFunctions.EcuInfo];
                        List<UInt32> ecuIdList = mDataModel.EcuIdList;
                        Dictionary<uint, CommonLib.CaldaRel.Data.EcuGroupData> ecuGroupsDict = mDataModel.EcuGroupsDict;
                        // The loop does not stop at the first match; it checks every ECU ID even
                        // after the flag is set.
                        foreach (UInt32 currentEcuId in ecuIdList)
                        {
                            if (ecuGroupsDict.ContainsKey(currentEcuId))
                            {
                                UInt32 currentGroupId = ecuGroupsDict[currentEcuId].GroupID;
                                if (ecuInfoSupportedList.Contains(currentGroupId))
                                {
                                    isSupportedEcuInfo = true;
                                }
                            }
                        }
                    }

                    var isAlreadyGetEspGroupId = StateMachine.Instance.IsAlreadyGetEcuInfo;
                    // Request is sent once; after IsAlreadyGetEcuInfo is set, opening the page
                    // again only shows cached data.
                    if (!isAlreadyGetEspGroupId && isSupportedEcuInfo)
                    {
                        StateMachine.Instance.SendMessage(StateMachineStatus.Ecu_Info);
                    }

                    // The page is shown whether or not ECU info is supported. Only the read
                    // request depends on the two checks above.
                    SwitchFragment(ecuInfoFragment, "ecuInfoFragment");
                    CurrentPage = Page.ECU_INFO;
                }
            };

            btnFlashEcu.Click += (a, b) =>
            {
                if (CurrentPage != Page.FLASH_ECU)
                {
                    SwitchFragment(this.FlashEcuFragment, "FlashEcuFragment");
                    CurrentPage = Page.FLASH_ECU;
                }
            };

            // Sets ACT_MAIN, which DoSomething has no case for, so nothing is refreshed while the
            // actuator menu is shown.
            btnActuator.Click += (a, b) =>
            {
                if (CurrentPage != Page.ACT_MAIN)
                {
                    SwitchFragment(ActuatorMenuFragment, "ActuatorMenuFragment");
                    CurrentPage = Page.ACT_MAIN;
                }
            };
        }

        /// <summary>
        /// Set full screen during the process operation, in order to avoid 
        /// user do something unnecessary doing
        /// </summary>
        /// <param name="isEnabled">is enable process opertion, true enable</param>
        public void SetFullScreen(bool isEnabled)
        {
            // Sets Visibility directly, so the caller must be on the UI thread.
            // ExitProfessionalModeProcess posts its call, and the permission dialog calls it from
            // a button handler.
            if (isEnabled)
            {
                if (this.llTitle != null)
                    this.llTitle.Visibility = ViewStates.Gone;
                if (this.llHeader != null)
                    this.llHeader.Visibility = ViewStates.Gone;
            }
            else
            {
                if (this.llTitle != null)
                    this.llTitle.Visibility = ViewStates.Visible;
                if (this.llHeader != null)
                    this.llHeader.Visibility = ViewStates.Visible;
            }
        }

        /// <summary>
        /// Exactly the button whose Tag equals name is lit, and all others are darkened. A null
        /// name matches no Tag, so every button in buttonList goes dark.
        /// </summary>
        private void SwitchButtonBackGround(string name)
        {
            String destination = name;
            // Each button's Tag must be a non-null string set in InitComponent, since ToString is
            // called on it here.
            foreach (ImageButton btn in (IEnumerable<ImageButton>)buttonList)
            {
                if (btn.Tag.ToString().Equals(destination))
                    SetButtonBackGroundLight(btn);
                else
                    SetButtonBackGroundDark(btn);
            }
        }

        /// <summary>
        /// The gray drawables are the highlighted state. A button is given a new Drawable from
        /// resources on every switch.
        /// </summary>
        private void SetButtonBackGroundLight(ImageButton button)
        {
            String tag = button.Tag.ToString();
            Drawable drawable = null;

            // A tag with no case leaves drawable null, which clears the button background.
            switch (tag)
            {
                case "btnHome":
                    drawable = mActivity.Resources.GetDrawable(Resource.Drawable.home_button_gray);
                    break;
                case "btnLog":
                    drawable = mActivity.Resources.GetDrawable(Resource.Drawable.log_button_gray);
                    break;
                case "btn0_100":
                    drawable = mActivity.Resources.GetDrawable(Resource.Drawable.zerotohundred_button_gray);
                    break;
                case "btn0_400":
                    drawable = mActivity.Resources.GetDrawable(Resource.Drawable.zerotohundredfeetooetfifty_button_gray);
                    break;
                case "btnLiveData":
                    drawable = mActivity.Resources.GetDrawable(Resource.Drawable.livedata_button_gray);
                    break;
                case "btnDTC":
                    drawable = mActivity.Resources.GetDrawable(Resource.Drawable.dtc_button_gray);
                    break;
                case "btnShift":
                    drawable = mActivity.Resources.GetDrawable(Resource.Drawable.shiftgauge_button_gray);
                    break;
                case "btnValve":
                    drawable = mActivity.Resources.GetDrawable(Resource.Drawable.valve_button_gray);
                    break;
                case "btnMaintenance":
                    drawable = mActivity.Resources.GetDrawable(Resource.Drawable.maintenance_button_gray);
                    break;
                case "btnLVIcon":
                    drawable = mActivity.Resources.GetDrawable(Resource.Drawable.lvicon_button_gray);
                    break;
                case "btnTestFunc":
                    drawable = mActivity.Resources.GetDrawable(Resource.Drawable.testfunc_button_gray);
                    break;
                case "btnMap":
                    drawable = mActivity.Resources.GetDrawable(Resource.Drawable.map_button_gray);
                    break;
                case "btnLvCloud":
                    drawable = mActivity.Resources.GetDrawable(Resource.Drawable.lvcloud_button_gray);
                    break;
                case "btnRemoteDiag":
                    drawable = mActivity.Resources.GetDrawable(Resource.Drawable.remotediag_button_gray);
                    break;
                case "btnEcuInfo":
                    drawable = mActivity.Resources.GetDrawable(Resource.Drawable.ecuinfo_button_gray);
                    break;
                case "btnFlashEcu":
                    drawable = mActivity.Resources.GetDrawable(Resource.Drawable.flashecu_button_gray);
                    break;
                // The actuator tab reuses the LV icon drawables.
                case "btnActuator":
                    drawable = mActivity.Resources.GetDrawable(Resource.Drawable.lvicon_button_gray);
                    break;
            }
            button.SetBackgroundDrawable(drawable);
        }

        /// <summary>
        /// Uses the same tag list as SetButtonBackGroundLight, with the dark drawables. A tag added
        /// to one switch needs a case in the other as well.
        /// </summary>
        private void SetButtonBackGroundDark(ImageButton button)
        {
            String tag = button.Tag.ToString();
            Drawable drawable = null;

            switch (tag)
            {
                case "btnHome":
                    drawable = mActivity.Resources.GetDrawable(Resource.Drawable.home_button_dark);
                    break;
                case "btnLog":
                    drawable = mActivity.Resources.GetDrawable(Resource.Drawable.log_button_dark);
                    break;
                case "btn0_100":
                    drawable = mActivity.Resources.GetDrawable(Resource.Drawable.zerotohundred_button_dark);
                    break;
                case "btn0_400":
                    drawable = mActivity.Resources.GetDrawable(Resource.Drawable.zerotohundredfeetooetfifty_button_dark);
                    break;
                case "btnLiveData":
                    drawable = mActivity.Resources.GetDrawable(Resource.Drawable.livedata_button_dark);
                    break;
                case "btnDTC":
                    drawable = mActivity.Resources.GetDrawable(Resource.Drawable.dtc_button_dark);
                    break;
                case "btnShift":
                    drawable = mActivity.Resources.GetDrawable(Resource.Drawable.shiftgauge_button_dark);
                    break;
                case "btnValve":
                    drawable = mActivity.Resources.GetDrawable(Resource.Drawable.valve_button_dark);
                    break;
                case "btnMaintenance":
                    drawable = mActivity.Resources.GetDrawable(Resource.Drawable.maintenance_button_dark);
                    break;
                case "btnLVIcon":
                    drawable = mActivity.Resources.GetDrawable(Resource.Drawable.lvicon_button_dark);
                    break;
                case "btnTestFunc":
                    drawable = mActivity.Resources.GetDrawable(Resource.Drawable.testfunc_button_dark);
                    break;
                case "btnMap":
                    drawable = mActivity.Resources.GetDrawable(Resource.Drawable.map_button_dark);
                    break;
                case "btnLvCloud":
                    drawable = mActivity.Resources.GetDrawable(Resource.Drawable.lvcloud_button_dark);
                    break;
                case "btnRemoteDiag":
                    drawable = mActivity.Resources.GetDrawable(Resource.Drawable.remotediag_button_dark);
                    break;
                case "btnEcuInfo":
                    drawable = mActivity.Resources.GetDrawable(Resource.Drawable.ecuinfo_button_dark);
                    break;
                case "btnFlashEcu":
                    drawable = mActivity.Resources.GetDrawable(Resource.Drawable.flashecu_button_dark);
                    break;
                case "btnActuator":
                    drawable = mActivity.Resources.GetDrawable(Resource.Drawable.lvicon_button_dark);
                    break;
            }
            button.SetBackgroundDrawable(drawable);
        }

        /// <summary>
        /// 初始化所有Fragment
        /// </summary>
        private void InitFragments()
        {
            // StateMachine.Instance must already exist, since the shift RPM setting is read
            // through it at the end of this method. Fragments are constructed here but not yet
            // added to the activity.
            homeFragment = new HomeFragment();
            logFragment = new LogFragment();
            zero2HundredFragment = new Zero2HundredFragment();
            zero24HundredFragment = new Zero24HundredFragment();
            liveDataFragment = new LiveDataFragment();
            dtcFragment = new DTCFragment();
            shiftFragment = new ShiftFragment();
            valveFragment = new ValveFragment();
            // The two sub fragments have no tab of their own; FindCurrentBtnName maps them to the
            // btn0_100 and btn0_400 tabs.
            zero2HundredSubFragment = new Zero2HundredSubFragment();
            zero24HundredSubFragment = new Zero24HundredSubFragment();
            settingFragment = new SettingFragment();
            maintenanceFragment = new MaintenanceFragment();
            lVIconFragment = new LVIconFragment();
            testFuncFragment = new TestFuncFragment();
            mapFragment = new DranoLix.SRC.UI.fragments.GoogleMapFragment();
            lvCloudFragment = new DranoLix.SRC.UI.fragments.LvCloudFragmentt();
            DMFragment = Icm.AndroidOS.UI.Fragments.DataMonitorFragment.NewInstance();
            remoteDiagFragment = new RemoteDiagFragment();
            ecuInfoFragment = new DranoLix.SRC.UI.fragments.EcuInfoFragment();
            FlashEcuFragment = new DranoLix.SRC.UI.fragments.FlashEcuFragment();
            ActiveTestFragment = new DranoLix.SRC.UI.fragments.ActiveTestFragment();
            ActuatorButtonFragment = new DranoLix.SRC.UI.fragments.ActuatorButtonFragment();
            ActuatorInputFragment = new DranoLix.SRC.UI.fragments.ActuatorInputFragment();
            ActuatorWheelFragment = new DranoLix.SRC.UI.fragments.ActuatorWheelFragment();
            ActiveTestMenuFragment = new DranoLix.SRC.UI.fragments.ActiveTestMenuFragment();
            ActuatorMenuFragment = new DranoLix.SRC.UI.fragments.ActuatorMenuFragment();
            ProfessionalFragment = new DranoLix.SRC.UI.fragments.ProfessionalFragment();
            TakePhotoFragment = new DranoLix.SRC.UI.fragments.TakePhotoFragment();

            // Keys here are the same strings passed to SwitchFragment and FindCurrentBtnName;
            // Dictionary.Add throws on a duplicate key, so each fragment can be registered once
            // only.
            fragmentTable.Add("homeFragment", homeFragment);
            fragmentTable.Add("logFragment", logFragment);
            fragmentTable.Add("zero2HundredFragment", zero2HundredFragment);
            fragmentTable.Add("zero24HundredFragment", zero24HundredFragment);
            fragmentTable.Add("liveDataFragment", liveDataFragment);
            fragmentTable.Add("dtcFragment", dtcFragment);
            fragmentTable.Add("shiftFragment", shiftFragment);
            fragmentTable.Add("valveFragment", valveFragment);
            fragmentTable.Add("zero2HundredSubFragment", zero2HundredSubFragment);
            fragmentTable.Add("zero24HundredSubFragment", zero24HundredSubFragment);
            fragmentTable.Add("settingFragment", settingFragment);
            fragmentTable.Add("maintenanceFragment", maintenanceFragment);
            fragmentTable.Add("lVIconFragment", lVIconFragment);
            fragmentTable.Add("testFuncFragment", testFuncFragment);
            fragmentTable.Add("mapFragment", mapFragment);
            fragmentTable.Add("lvCloudFragment", lvCloudFragment);
            fragmentTable.Add("DMFragment", DMFragment);
            fragmentTable.Add("remoteDiagFragment", remoteDiagFragment);
            fragmentTable.Add("ecuInfoFragment", ecuInfoFragment);
            fragmentTable.Add("FlashEcuFragment", FlashEcuFragment);
            fragmentTable.Add("ActiveTestFragment", ActiveTestFragment);
            fragmentTable.Add("ActuatorButtonFragment", ActuatorButtonFragment);
            fragmentTable.Add("ActuatorInputFragment", ActuatorInputFragment);
            fragmentTable.Add("ActuatorWheelFragment", ActuatorWheelFragment);
            fragmentTable.Add("ActiveTestMenuFragment", ActiveTestMenuFragment);
            fragmentTable.Add("ActuatorMenuFragment", ActuatorMenuFragment);
            fragmentTable.Add("ProfessionalFragment", ProfessionalFragment);
            fragmentTable.Add("TakePhotoFragment", TakePhotoFragment);

            // 把還沒改的shift page 改掉以免shift page 先跟百分比
            var rpmAttentionValue = StateMachine.Instance.IPESharedPreferencesExtractor.GetShiftRpmInfo();
            // The stored shift RPM value is pushed into the shift page at creation so the page
            // starts from the saved setting instead of its own default.
            shiftFragment.RpmAttentionValue = rpmAttentionValue;
        }


        /// <summary>
        /// Example: current is liveDataFragment and destination is dtcFragment. dtcFragment is
        /// added if needed, every other table entry is hidden, dtcFragment is shown if hidden, the
        /// transaction is committed, mCurrentFragment becomes dtcFragment, and btnDTC is lit. When
        /// destination is already current and already added, nothing is committed.
        /// </summary>
        public void SwitchFragment(Android.App.Fragment destination, String fragmentTag)
        {
            Android.App.FragmentTransaction ft = mActivity.FragmentManager.BeginTransaction();
            // Maps the fragment tag to the tab button tag used for highlighting; tags with no
            // mapping yield null, and then SwitchButtonBackGround darkens every button.
            String currentFragment = FindCurrentBtnName(fragmentTag);

            // When the target is already the current fragment, only a first-time add is done and
            // the method returns without hiding others; on first use from the constructor this is
            // how the home page gets attached, since mCurrentFragment is set to homeFragment just
            // before the call.
            if (mCurrentFragment.Equals(destination))
            {
                if (!destination.IsAdded)
                {
                    ft.Add(Resource.Id.fragmentContainer, destination, fragmentTag);
                    ft.Show(destination);
                    ft.CommitAllowingStateLoss();
                    SwitchButtonBackGround(currentFragment);
                }

                return;
            }

            //如果destination 沒有添加 就添加
            if (!destination.IsAdded)
            {
                // fragmentTag is used only when the fragment is first added. A later call with a
                // different tag does not change the tag the fragment was added under.
                ft.Add(Resource.Id.fragmentContainer, destination, fragmentTag);
            }
            // Every fragment in fragmentTable is hidden, including ones never added; a fragment
            // that is switched to must be registered in fragmentTable or it will stay visible
            // under the next page.
            foreach (Android.App.Fragment fragment in fragmentTable.Values)
            {
                //如果destination不為此次跳轉Fragment，就隱藏
                if (!fragment.Equals(destination))
                {
                    ft.Hide(fragment);
                }
            }
            //將destination顯示出來
            if (destination.IsHidden)
            {
                ft.Show(destination);
            }
            // CommitAllowingStateLoss lets the switch go through even after the activity state has
            // been saved, at the cost of losing this transaction if the activity is restored.
            ft.CommitAllowingStateLoss();
            // mCurrentFragment is what the early-return check compares against, so it must be
            // updated after every real switch.
            mCurrentFragment = destination;
            SwitchButtonBackGround(currentFragment);
        }

        /// <summary>
        /// Tags for Professional, TakePhoto, ActiveTest and the actuator detail fragments, and any
        /// unknown tag, return null, which leaves every tab dark. A null tag throws, since Equals
        /// is called on it.
        /// </summary>
        private String FindCurrentBtnName(String currentFragment)
        {
            if (currentFragment.Equals("homeFragment"))
                return "btnHome";
            else if (currentFragment.Equals("logFragment"))
                return "btnLog";
            else if (currentFragment.Equals("zero2HundredFragment") ||
                currentFragment.Equals("zero2HundredSubFragment"))
                return "btn0_100";
            else if (currentFragment.Equals("zero24HundredFragment") ||
                currentFragment.Equals("zero24HundredSubFragment"))
                return "btn0_400";
            else if (currentFragment.Equals("liveDataFragment"))
                return "btnLiveData";
            else if (currentFragment.Equals("shiftFragment"))
                return "btnShift";
            else if (currentFragment.Equals("dtcFragment"))
                return "btnDTC";
            else if (currentFragment.Equals("valveFragment"))
                return "btnValve";
            else if (currentFragment.Equals("maintenanceFragment"))
                return "btnMaintenance";
            else if (currentFragment.Equals("lVIconFragment"))
                return "btnLVIcon";
            else if (currentFragment.Equals("testFuncFragment"))
                return "btnTestFunc";
            else if (currentFragment.Equals("mapFragment"))
                return "btnMap";
            else if (currentFragment.Equals("lvCloudFragment"))
                return "btnLvCloud";
            else if (currentFragment.Equals("DMFragment"))
                return "btnLvCloud";
            else if (currentFragment.Equals("remoteDiagFragment"))
                return "btnRemoteDiag";
            else if (currentFragment.Equals("ecuInfoFragment"))
                return "btnEcuInfo";
            else if (currentFragment.Equals("FlashEcuFragment"))
                return "btnFlashEcu";
            else if (currentFragment.Equals("ActuatorMenuFragment"))
                return "btnActuator";

            return null;
        }

        /// <summary>
        /// Subtracts the second argument from the first with no clamping. The maintenance handler
        /// passes the remind-trip setting first and the live trip value second.
        /// </summary>
        private float GetNeededChageOilValue(float currentVal, float defaultVal)
        {
            return currentVal - defaultVal;
        }

        #region === 注册界面的UI 更新事件处理 ===
        /// <summary>
        /// Each handler is attached with +=, so calling this method a second time attaches
        /// duplicates that run twice per tick. The constructor calls it once, after InitFragments.
        /// </summary>
        public void SettingFragmentUIEvent()
        {
            // The keys 3900, 3901 and 3904 are read from the live value table; each field is
            // updated only if its key has arrived, so a missing value leaves the old text.
            maintenanceFragment.UpdateTimerValue += () =>
            {
                ConcurrentDictionary<int, float> values = this.mDataModel.LvValues;
                if (values != null && maintenanceFragment != null)
                {
                    if (values.ContainsKey(3900) && maintenanceFragment.tvOdometer != null)
                    {
                        // Shown with two decimals, e.g. 1234.5 becomes "1234.50".
                        maintenanceFragment.tvOdometer.Text = values[3900].ToString("0.00");
                    }

                    if (values.ContainsKey(3901) && maintenanceFragment.tvFC != null)
                    {
                        // The raw value is divided by 1000 before display, e.g. 12345 shows as
                        // "12.35".
                        maintenanceFragment.tvFC.Text = (values[3901] / 1000.00f).ToString("0.00");
                    }

                    if (values.ContainsKey(3904) && maintenanceFragment.tvTrip != null)
                    {
                        // Shows the remind-trip setting minus the current trip value, e.g. 3000 -
                        // 1250.5 = "1749.50"; it turns negative once the trip passes the setting.
                        maintenanceFragment.tvTrip.Text = this.GetNeededChageOilValue(spf.GetRemindTripValue(), values[3904]).ToString("0.00");
                        // Warning is on when the trip value has reached or passed tripRemind.
                        maintenanceFragment.TripWarning(maintenanceFragment.tripRemind <= values[3904]);
                    }
                }
            };

            // IsInited gates the handler so the text views are not read before the page has
            // created them.
            homeFragment.UpdateTimerValue += () =>
            {
                if (homeFragment.IsInited)
                {
                    // The null-conditional gives null when VinIcmUnpacker is missing, so the else
                    // branch handles both a missing unpacker and missing VIN data.
                    CaldaRel.Data.MotorVinData motorVinData = StateMachine.DataModel.VinIcmUnpacker?.MotorVinData;
                    if (motorVinData != null)
                    {
                        // VIN, brand and name are filled only while the field is still "EMPTY" or
                        // blank, so values already shown are not overwritten on each tick.
                        if (this.homeFragment.tvVIN.Text.Equals("EMPTY")
                            || this.homeFragment.tvVIN.Text.Equals(""))
                        {
                            // A null ModuleCode is written as a single space. The field is then
                            // neither empty nor "EMPTY" and is not filled again.
                            this.homeFragment.tvVIN.Text = motorVinData.ModuleCode??" ";
                        }
                        if (this.homeFragment.tvBrand.Text.Equals("EMPTY")
                            || this.homeFragment.tvBrand.Text.Equals(""))
                        {
                            this.homeFragment.tvBrand.Text = motorVinData.Brand;
                        }
                        if (this.homeFragment.tvVehicleName.Text.Equals("EMPTY")
                            || this.homeFragment.tvVehicleName.Text.Equals(""))
                        {
                            this.homeFragment.tvVehicleName.Text = motorVinData.VehicleName;
                        }
                    }
                    else if (!StateMachine.Instance.IsUseCommunicationMode)
                    {
                        this.homeFragment.tvVIN.Text = "F81";
                        this.homeFragment.tvBrand.Text = "PELVETRO";
                        this.homeFragment.tvVehicleName.Text = "Z1 attila";
                    }
                }
            };

            // Runs on every LIVE_DATA tick. With choices and value strings present it fills the
            // four slots; otherwise, outside communication mode, it steps through demo data.
            liveDataFragment.UpdateTimerValue += () =>
            {
                IList<int> index = LiveDataFragment.ChoicedPositions;
                List<String> currValues = this.mDataModel.LvValuesString;
                // Both the chosen positions and the value strings must be non-empty before gauges
                // are refreshed.
                if (index.Count > 0 && currValues.Count > 0)
                {
                    // The ID list is rebuilt on every tick, and each saved slot position is an
                    // index into it.
                    List<int> lvDataAllIDs = StateMachine.DataModel.AllEcuLvIds.ToList();
                    if (lvDataAllIDs.Count <= 0)
                        return;
                    try
                    {
                        // Example: LetfTopPos is 2 and the ID list is 10, 20, 30. leftTopGauge is
                        // 30, so a value string whose first field is "30" fills the left-top
                        // title, value and unit.
                        int leftTopPos = LiveDataFragment.LetfTopPos;
                        // A saved position beyond the ID list gives 0, so that slot matches no
                        // value and keeps its text.
                        int leftTopGauge = lvDataAllIDs.ElementAtOrDefault(leftTopPos);

                        int rightTopPos = LiveDataFragment.RightTopPos;
                        int rightTopGauge = lvDataAllIDs.ElementAtOrDefault(rightTopPos);

                        int leftBottomPos = LiveDataFragment.LeftBottomPos;
                        int leftBottomGauge = lvDataAllIDs.ElementAtOrDefault(leftBottomPos);

                        int rightBottomPos = LiveDataFragment.RightBottomPos;
                        int rightBottomGauge = lvDataAllIDs.ElementAtOrDefault(rightBottomPos);

                        // Each string is checked against all four slot IDs. If two slots hold the
                        // same ID, one string fills both.
                        for (int i = 0; i < currValues.Count; i++)
                        {
                            // Each entry is tab-separated as id, title, value and an optional
                            // fourth unit field; entries with fewer than three fields throw and
                            // end this tick in the catch. The entry's line end is cut off first,
                            // so the unit keeps none.
                            string[] cgro = currValues.ElementAt(i).TrimEnd('\r', '\n').Split('\t', StringSplitOptions.None);
                            if (cgro != null)
                            {
                                if (cgro[0].Equals(leftTopGauge.ToString()))
                                {
                                    this.liveDataFragment.LiveDataObject.TvLeftTopTitle.Text = cgro[1];
                                    this.liveDataFragment.LiveDataObject.TvLeftTopValue.Text = cgro[2];
                                    if (cgro.Length == 4)
                                    {
                                        this.liveDataFragment.LiveDataObject.TvLeftTopUnit.Text = cgro[3];
                                    }
                                }
                                if (cgro[0].Equals(rightTopGauge.ToString()))
                                {
                                    this.liveDataFragment.LiveDataObject.TvRightTopTitle.Text = cgro[1];
                                    this.liveDataFragment.LiveDataObject.TvRightTopValue.Text = cgro[2];
                                    if (cgro.Length == 4)
                                    {
                                        this.liveDataFragment.LiveDataObject.TvRightTopUnit.Text = cgro[3];
                                    }
                                }
                                if (cgro[0].Equals(leftBottomGauge.ToString()))
                                {
                                    this.liveDataFragment.LiveDataObject.TvLeftBottomTitle.Text = cgro[1];
                                    this.liveDataFragment.LiveDataObject.TvLeftBottomValue.Text = cgro[2];
                                    if (cgro.Length == 4)
                                    {
                                        this.liveDataFragment.LiveDataObject.TvLeftBottomUnit.Text = cgro[3];
                                    }
                                }
                                if (cgro[0].Equals(rightBottomGauge.ToString()))
                                {
                                    this.liveDataFragment.LiveDataObject.TvRightBottomTitle.Text = cgro[1];
                                    this.liveDataFragment.LiveDataObject.TvRightBottomValue.Text = cgro[2];
                                    if (cgro.Length == 4)
                                    {
                                        this.liveDataFragment.LiveDataObject.TvRightBottomUnit.Text = cgro[3];
                                    }
                                }
                            }

                            // This block sits inside the per-string loop, so the gauge and the
                            // fuel and oxygen images are set once for each value string on every
                            // tick.
                            ConcurrentDictionary<int, float> vals = StateMachine.DataModel.LvValues;
                            // LiveDataFragment.Instance must be set. A null there throws, which
                            // the catch below absorbs, ending the tick.
                            if (vals.ContainsKey((int)LiveDataFragment.Instance.dmData.ID))
                            {
                                LiveDataFragment.Instance.SetGaugeValue(vals[(int)LiveDataFragment.Instance.dmData.ID]);
                            }

                            // Oxygen sensor images for bank 1 are only set when key 115 is
                            // present, preferring 144 over 198.
                            if (vals.ContainsKey(115))
                            {
                                this.liveDataFragment.SetFuel1StatusImage(vals[115]);
                                if (vals.ContainsKey(144))
                                {
                                    int k = 144;
                                    this.liveDataFragment.SetOxygenBank1Image(k, vals[k]);
                                }
                                else if (vals.ContainsKey(198))
                                {
                                    int k = 198;
                                    this.liveDataFragment.SetOxygenBank1Image(k, vals[k]);
                                }
                            }

                            // Same for bank 2: key 116 gates it, preferring 152 over 206.
                            if (vals.ContainsKey(116))
                            {
                                this.liveDataFragment.SetFuel2StatusImage(vals[116]);
                                if (vals.ContainsKey(152))
                                {
                                    int k = 152;
                                    this.liveDataFragment.SetOxygenBank2Image(k, vals[k]);
                                }
                                else if (vals.ContainsKey(206))
                                {
                                    int k = 206;
                                    this.liveDataFragment.SetOxygenBank2Image(k, vals[k]);
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    { }
                }
                else if (!StateMachine.Instance.IsUseCommunicationMode)
                {
                    if (this.mDataModel.demoBinUnpacker == null || LiveDataFragment.Instance == null)
                        return;
                    if (this.mDmDataList == null)
                        this.mDmDataList = this.mDataModel.demoBinUnpacker.Values;
                    // The list must hold at least one item, because this read happens before the
                    // try block. The item is taken before the index moves, so the first tick uses
                    // index 0.
                    var item = mDmDataList[currentLvDataIndex];
                    // Index moves by accumulation (+1 or -1); e.g. with 5 items it runs
                    // 0,1,2,3,4,3,2,1,0,1...
                    currentLvDataIndex += accumulation;
                    // Clamp to the last item and reverse direction at the end.
                    if (currentLvDataIndex >= mDmDataList.Count)
                    {
                        currentLvDataIndex = mDmDataList.Count - 1;
                        accumulation = -1;
                    }
                    else if (currentLvDataIndex <= 0)
                    {
                        currentLvDataIndex = 0;
                        accumulation = 1;
                    }
                    try
                    {
                        // Demo items must contain keys 2, 729, 750 and 749; a missing key throws
                        // and the tick is skipped by the catch.
                        var dm1 = item.DmDataDict[2];
                        var dm2 = item.DmDataDict[729];
                        var dm3 = item.DmDataDict[750];
                        var dm4 = item.DmDataDict[749];
                        // Demo slots show each item's MaxValue, and the gauge takes key 2's
                        // MaxValue.
                        LiveDataFragment.Instance.SetGaugeValue((float)dm1.MaxValue);
                        this.liveDataFragment.LiveDataObject.TvLeftTopTitle.Text = dm1.Name;
                        this.liveDataFragment.LiveDataObject.TvLeftTopValue.Text = StrConverter.ConvertToFloatString(dm1.MaxValue, dm1.NumberOfDecimals);
                        this.liveDataFragment.LiveDataObject.TvLeftTopUnit.Text = dm1.Unit;
                        this.liveDataFragment.LiveDataObject.TvRightTopTitle.Text = dm2.Name;
                        this.liveDataFragment.LiveDataObject.TvRightTopValue.Text = StrConverter.ConvertToFloatString(dm2.MaxValue, dm2.NumberOfDecimals);
                        this.liveDataFragment.LiveDataObject.TvRightTopUnit.Text = dm2.Unit;
                        this.liveDataFragment.LiveDataObject.TvLeftBottomTitle.Text = dm3.Name;
                        this.liveDataFragment.LiveDataObject.TvLeftBottomValue.Text = StrConverter.ConvertToFloatString(dm3.MaxValue, dm3.NumberOfDecimals);
                        this.liveDataFragment.LiveDataObject.TvLeftBottomUnit.Text = dm3.Unit;
                        this.liveDataFragment.LiveDataObject.TvRightBottomTitle.Text = dm4.Name;
                        this.liveDataFragment.LiveDataObject.TvRightBottomValue.Text = StrConverter.ConvertToFloatString(dm4.MaxValue, dm4.NumberOfDecimals);
                        this.liveDataFragment.LiveDataObject.TvRightBottomUnit.Text = dm4.Unit;
                        // The sleep runs inside DoSomething, which holds this object's lock, so
                        // the lock is held 10 ms longer on every demo tick.
                        Thread.Sleep(10);
                    }
                    catch (Exception e)
                    { }
                }
            };

            // Key 2 drives the shift gauge. Ticks where the key is missing leave the gauge
            // unchanged.
            shiftFragment.UpdateTimerValue += () =>
            {
                ConcurrentDictionary<int, float> values = this.mDataModel.LvValues;
                if (values != null && values.ContainsKey(2))
                {
                    if (shiftFragment != null)
                        shiftFragment.SetGaugeValue(values[2]);
                }
            };

            // Example: 5001 is 4520 and 5000 is absent, so "04.52" is shown and the run continues.
            // When 5000 later becomes 1, the time is read again, shown, saved if it beats the
            // best, the timer stops, and Zero_100_Stop is queued.
            zero2HundredFragment.UpdateTimerValue += () =>
            {
                if (zero2HundredFragment.IsTimerRunning)
                {
                    ConcurrentDictionary<int, float> values = this.mDataModel.LvValues;
                    if (values != null)
                    {
                        bool isProcessing = false;
                        // Key 5001 is read as elapsed milliseconds; a positive value means the run
                        // is in progress.
                        if (values.ContainsKey(5001))
                        {
                            // The cast truncates, so a value such as 0.7 counts as not processing.
                            isProcessing = (int)values[5001] > 0;
                        }

                        float timeMillisec = 0;
                        if (values.ContainsKey(5001) && isProcessing)
                        {
                            timeMillisec = values[5001];
                            // Milliseconds are converted to seconds, e.g. 4520 becomes 4.52, and
                            // shown as "04.52", capped at maxTimeMillisec (30).
                            timeMillisec = (timeMillisec / 1000.0f);

                            if (timeMillisec > maxTimeMillisec)
                            {
                                zero2HundredFragment.SetTimeText(maxTimeMillisec.ToString("00.00") ?? "");
                            }
                            else
                            {
                                zero2HundredFragment.SetTimeText(timeMillisec.ToString("00.00") ?? "");
                            }
                        }

                        // A positive key 5000, or a time over the 30-second cap, ends the run.
                        if (values.ContainsKey(5000))
                        {
                            // Key 5000 overrides the flag computed from 5001. A running display
                            // can therefore stop here even if 5001 is still positive.
                            isProcessing = (int)values[5000] > 0;
                            // timeMillisec is still 0 unless the 5001 branch ran, so the 30-second
                            // cap can end a run only while 5001 is positive.
                            if (timeMillisec > maxTimeMillisec)
                            {
                                isProcessing = true;
                            }
                            if (isProcessing)
                            {
                                // Key 5001 must be present whenever this branch runs, because it
                                // is read with the indexer outside any try block.
                                timeMillisec = values[5001];
                                timeMillisec = (timeMillisec / 1000.0f);
                                // The final time is clamped to 30 seconds before it is shown and
                                // saved, so the next check is never true.
                                if (timeMillisec > maxTimeMillisec)
                                {
                                    timeMillisec = maxTimeMillisec;
                                }
                                if (timeMillisec > maxTimeMillisec)
                                {
                                    zero2HundredFragment.SetTimeText(maxTimeMillisec.ToString("00.00") ?? "");
                                }
                                else
                                {
                                    zero2HundredFragment.SetTimeText(timeMillisec.ToString("00.00") ?? "");
                                }
                                // Clearing IsTimerRunning makes later ticks skip the whole handler
                                // until the page starts a new run.
                                zero2HundredFragment.IsTimerRunning = false;
                                zero2HundredFragment.OffStartButton();

                                // Example: the stored best is 5.10 and this run took 4.52, so 4.52
                                // is saved. A 5.30 run would leave 5.10 in place.
                                float prevRecord = spf.Get0_100BestRecord();
                                // A stored best of 0 counts as no record yet, so the first
                                // finished run is always saved.
                                if (prevRecord == 0.0f)
                                {
                                    spf.Set0_100BestRecord(timeMillisec);
                                }
                                else
                                {
                                    // Lower time is better, so a new record replaces the old one
                                    // only when smaller.
                                    if (timeMillisec < prevRecord)
                                    {
                                        spf.Set0_100BestRecord(timeMillisec);
                                    }
                                }

                                // The circle dialog is reset to 0 and shown each time a run
                                // finishes.
                                circleProgressBarDialog.SetValue(0);
                                circleProgressBarDialog.Show();

                                // Stops measurement, shows the chart button and clears live data
                                // so the next run starts from empty values.
                                StateMachine.Instance.SendMessage(StateMachineStatus.Zero_100_Stop);
                                zero2HundredFragment.SetDisplayChartButton(true);
                                mDataModel.ClearLvDatas();
                            }
                        }
                    }

                }
            };

            // Same flow as the 0-100 handler. It differs only in queuing COMMUNICATION_STOP0_400
            // and using the 0-400 best record.
            zero24HundredFragment.UpdateTimerValue += () =>
            {
                if (zero24HundredFragment.IsTimerRunning)
                {
                    ConcurrentDictionary<int, float> values = this.mDataModel.LvValues;
                    if (values != null)
                    {
                        bool isProcessing = false;
                        if (values.ContainsKey(5001))
                        {
                            // The 0-400 page uses the same keys 5000 and 5001 and the same
                            // 30-second cap as the 0-100 page.
                            isProcessing = (int)values[5001] > 0;
                        }
                        float timeMillisec = 0;
                        if (values.ContainsKey(5001) && isProcessing)
                        {
                            timeMillisec = values[5001];
                            timeMillisec = (timeMillisec / 1000.0f);

                            if (timeMillisec > maxTimeMillisec)
                            {
                                zero24HundredFragment.SetTimeText(maxTimeMillisec.ToString("00.00") ?? "");
                            }
                            else
                            {
                                zero24HundredFragment.SetTimeText(timeMillisec.ToString("00.00") ?? "");
                            }
                        }
                        if (values.ContainsKey(5000))
                        {
                            isProcessing = (int)values[5000] > 0;
                            if (timeMillisec > maxTimeMillisec)
                            {
                                isProcessing = true;
                            }
                            if (isProcessing)
                            {
                                timeMillisec = values[5001];
                                timeMillisec = (timeMillisec / 1000.0f);
                                if (timeMillisec > maxTimeMillisec)
                                {
                                    timeMillisec = maxTimeMillisec;
                                }
                                if (timeMillisec > maxTimeMillisec)
                                {
                                    zero24HundredFragment.SetTimeText(maxTimeMillisec.ToString("00.00") ?? "");
                                }
                                else
                                {
                                    zero24HundredFragment.SetTimeText(timeMillisec.ToString("00.00") ?? "");
                                }
                                zero24HundredFragment.IsTimerRunning = false;
                                zero24HundredFragment.OffStartButton();

                                // A stored 0 counts as no record, so the first finished 0-400 run
                                // is always saved.
                                float prevRecord = spf.Get0_400BestRecord();
                                if (prevRecord == 0.0f)
                                {
                                    spf.Set0_400BestRecord(timeMillisec);
                                }
                                else
                                {
                                    if (timeMillisec < prevRecord)
                                    {
                                        spf.Set0_400BestRecord(timeMillisec);
                                    }
                                }

                                circleProgressBarDialog.SetValue(0);
                                circleProgressBarDialog.Show();

                                StateMachine.Instance.SendMessage(StateMachineStatus.COMMUNICATION_STOP0_400);
                                zero24HundredFragment.SetDisplayChartButton(true);
                                mDataModel.ClearLvDatas();
                            }
                        }
                    }
                }
            };

            // Best records are shown with two decimals, e.g. 4.5 becomes "4.50". Average fuel uses
            // one decimal, e.g. 6.27 becomes "6.3". All three are rewritten on every tick.
            logFragment.UpdateTimerValue += () =>
            {
                if (logFragment.IsInited)
                {
                    // Copies vehicle texts from the home page while the log page brand is blank or
                    // "EMPTY".
                    if (logFragment.tvBrand.Text.Equals("") || logFragment.tvBrand.Text.Equals("EMPTY"))
                    {
                        // If the home page is still blank, blank text is copied and the check
                        // passes again on the next tick.
                        logFragment.tvVIN.Text = homeFragment.tvVIN.Text;
                        logFragment.tvBrand.Text = homeFragment.tvBrand.Text;
                        logFragment.tvArea.Text = homeFragment.tvVehicleName.Text;
                    }
                }
                if (logFragment.tv0_100 != null && spf != null)
                {
                    logFragment.tv0_100.Text = String.Format("{0:0.00}", spf.Get0_100BestRecord());
                }
                if (logFragment.tv0_400 != null && spf != null)
                {
                    logFragment.tv0_400.Text = String.Format("{0:0.00}", spf.Get0_400BestRecord());
                }
                if (logFragment.tvAvgFuel != null)
                {
                    logFragment.tvAvgFuel.Text = String.Format("{0:0.0}", mDataModel.FuelConsumption);
                }
            };

            // Empty handler; DoSomething calls it with ?.Invoke.
            dtcFragment.UpdateTimerValue += () =>
            {

            };

            // Example: key 30 reads 1.9. The comparison with the stored mode uses the float, so
            // 1.9 differs from 1 on every tick, and the cast stores 1 each time, so the radio
            // update repeats. An exact whole value is applied only once.
            valveFragment.UpdateTimerValue += () =>
            {
                ConcurrentDictionary<int, float> values = this.mDataModel.LvValues;
                if (values != null && StateMachine.UIModel.valveFragment != null)
                    if (values.ContainsKey(30))
                    {
                        // Key 30 holds the valve mode; radio buttons are updated only when it
                        // differs from the last mode seen, so one change is applied once.
                        if (values[30] != (int)this.valveMode)
                        {
                            this.valveMode = (ValveMode)((int)values[30]);
                            switch (this.valveMode)
                            {
                                case ValveMode.EcoMode:
                                    this.valveFragment.SetRadioButtonAuto1Enable(true);
                                    break;
                                case ValveMode.SportMode:
                                    this.valveFragment.SetRadioButtonAuto2Enable(true);
                                    break;
                                // Any value not matching a known mode selects the third radio
                                // button.
                                case ValveMode.InvalidMode:
                                default:
                                    this.valveFragment.SetRadioButtonAuto3Enable(true);
                                    break;
                            }
                        }
                    }
            };

            // The third field of each value string is copied into every shown item whose LVDataID
            // matches its first field. Lines are split without trimming line ends, unlike the
            // live-data handler.
            lVIconFragment.UpdateTimerValue += () =>
            {
                List<LVDataIconItem> mListShows = LVIconFragment.mListShows;
                List<String> currValues = this.mDataModel.LvValuesString;
                if (mListShows.Count > 0 && currValues.Count > 0)
                {
                    try
                    {
                        for (int i = 0; i < currValues.Count; i++)
                        {
                            string[] cgro = currValues.ElementAt(i).Split('\t', StringSplitOptions.None);
                            if (cgro != null)
                            {
                                foreach (var item in mListShows)
                                {
                                    if (cgro[0].Equals(item.LVDataID.ToString()))
                                    {
                                        item.info = cgro[2];
                                    }
                                }
                            }
                            // Refresh runs once per value string, not once after all values are
                            // merged.
                            LVIconFragment.display.Refresh();
                        }
                    }
                    catch (Exception e)
                    { }
                }
            };

            // Empty handlers are attached so that DoSomething's direct calls on these pages have
            // something to run.
            testFuncFragment.UpdateTimerValue += () =>
            {

            };

            lvCloudFragment.UpdateTimerValue += () =>
            {

            };

            // Only IDs present in both LvValues and the fragment's own table get a new
            // CurrentValue. Refresh then receives every entry in the table, including ones that
            // were not updated.
            DMFragment.UpdateTimerValue += () =>
            {
                if (!DMFragment.IsInited) return;
                ConcurrentDictionary<int, float> values = StateMachine.DataModel.LvValues;
                Dictionary<int, CaldaRel.Data.DmData> DictData = DMFragment.Values;

                // Only IDs present both in the live values and the fragment's own table are
                // updated; others keep their last values.
                var DictKeys = values.Keys;
                foreach (int i in DictKeys)
                {
                    if (DictData.ContainsKey(i))
                    {
                        DictData[i].Unit = DictData[i].Unit;
                        DictData[i].CurrentValue = values[i];
                    }
                }
                DMFragment.Refresh(DictData.Values.ToList());
            };

            remoteDiagFragment.UpdateTimerValue += () =>
            {

            };

            ecuInfoFragment.UpdateTimerValue += () =>
            {

            };

            FlashEcuFragment.UpdateTimerValue += () =>
            {

            };
            #region === 修改各小工具的刷新事件 ===============
            ActiveTestFragment.UpdateTimerValue += () =>
            {

            };

            // The three actuator detail pages share UpdateActLiveDataUI, which applies the same
            // merge as the data monitor handler.
            ActuatorButtonFragment.UpdateTimerValue += () =>
            {
                this.UpdateActLiveDataUI(this.ActuatorButtonFragment);
            };

            ActuatorInputFragment.UpdateTimerValue += () =>
            {
                this.UpdateActLiveDataUI(this.ActuatorInputFragment);
            };
            
            ActuatorWheelFragment.UpdateTimerValue += () =>
            {
                this.UpdateActLiveDataUI(this.ActuatorWheelFragment);
            };
            #endregion
        }

        /// <summary>
        /// Shared refresh for actuator pages; does nothing until the fragment reports it is
        /// initialised.
        /// </summary>
        protected void UpdateActLiveDataUI(ActuatorBaseFragment fragment)
        {
            if (fragment.IsInited == false) return;
            ConcurrentDictionary<int, float> values = StateMachine.DataModel.LvValues;
            Dictionary<int, CaldaRel.Data.DmData> DictData = fragment.Values;

            // LvValues keys are walked directly; IDs that are not in the fragment's table are
            // skipped.
            var DictKeys = values.Keys;
            foreach (int i in DictKeys)
            {
                if (DictData.ContainsKey(i))
                {
                    string tmpUnit = DictData[i].Unit;
                    DictData[i].Unit = DictData[i].Unit;
                    DictData[i].CurrentValue = values[i];
                }
            }
            // The whole table is passed as a new list on every call, not only the changed entries.
            fragment.Refresh(DictData.Values.ToList());
        }
        #endregion

        //=================================
        //            每次畫面迴圈更新
        //=================================
        /// <summary>
        /// MAIN UI更新方法
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public override void DoSomething()
        {
            // MethodImplOptions.Synchronized locks this object for the whole call, so two threads
            // never run the page delegates at the same time. A slow delegate delays every other
            // caller.
            switch (this.CurrentPage)
            {
                case Page.LOG:
                    // These pages call the delegate directly, so each must have had a handler
                    // attached in SettingFragmentUIEvent or this throws.
                    this.logFragment.UpdateTimerValue();
                    break;

                case Page.HOME:
                    this.homeFragment.UpdateTimerValue();
                    break;

                case Page.LIVE_DATA:
                    this.liveDataFragment.UpdateTimerValue();
                    break;

                case Page.SHIFT:
                    this.shiftFragment.UpdateTimerValue();
                    break;

                case Page.ZERO_2_HUNDRED:
                    this.zero2HundredFragment.UpdateTimerValue();
                    break;

                case Page.ZERO_24_HUNDRED:
                    this.zero24HundredFragment.UpdateTimerValue();
                    break;

                case Page.DTC:
                    // DTC and data-monitor pages use ?.Invoke, so a missing handler on them is
                    // ignored instead of throwing.
                    this.dtcFragment.UpdateTimerValue?.Invoke();
                    break;

                case Page.MAINTENANCE:
                    this.maintenanceFragment.UpdateTimerValue();
                    break;

                case Page.VALVE:
                    this.valveFragment.UpdateTimerValue();
                    break;

                case Page.LV_ICON:
                    this.lVIconFragment.UpdateTimerValue();
                    break;

                case Page.TESTFUNC:
                    this.testFuncFragment.UpdateTimerValue();
                    break;

                case Page.LV_CLOUD:
                    this.lvCloudFragment.UpdateTimerValue();
                    break;

                case Page.DATAMONITOR:
                    // No click handler in this class sets DATAMONITOR, so this case runs only when
                    // other code sets CurrentPage to it.
                    DMFragment.UpdateTimerValue?.Invoke();
                    break;

                case Page.REMOTE_DIAG:
                    // Here the ?. guards a null fragment field. A fragment whose delegate has no
                    // handler would still throw.
                    this.remoteDiagFragment?.UpdateTimerValue();
                    break;

                case Page.ECU_INFO:
                    this.ecuInfoFragment?.UpdateTimerValue();
                    break;

                case Page.FLASH_ECU:
                    this.FlashEcuFragment?.UpdateTimerValue();
                    break;

                // All actuator pages are refreshed together on ACT_ACT, whichever one is visible.
                case Page.ACT_ACT:
                    // The active-test page's handler is empty. The other three run
                    // UpdateActLiveDataUI, which returns at once for a fragment that is not yet
                    // initialised.
                    ActiveTestFragment?.UpdateTimerValue();
                    ActuatorButtonFragment?.UpdateTimerValue();
                    ActuatorInputFragment?.UpdateTimerValue();
                    this.ActuatorWheelFragment?.UpdateTimerValue();
                    break;
                

                // Pages such as SETTING, MAP, ACT_MAIN and ProfessionalMode have no case, so
                // nothing is refreshed while they are shown.
                default:
                    break;
            }
        }

        private void CloseApp()
        {
            // Kills the process outright; no activity lifecycle callbacks run.
            Android.OS.Process.KillProcess(Android.OS.Process.MyPid());
        }

        /// <summary>
        /// Posts one action per button. foreach gives each iteration its own variable, so every
        /// posted lambda changes its own button.
        /// </summary>
        public void EnableIconTabs()
        {
            foreach (ImageButton imgBtn in (IEnumerable<ImageButton>)buttonList)
            {
                this.mActivity.RunOnUiThread(() => { imgBtn.Enabled = true; imgBtn.Alpha = 1.0f; });
            }
        }
        /// <summary>
        /// Disabled tabs are drawn at half opacity; EnableIconTabs restores full opacity.
        /// </summary>
        public void DisableIconTabs()
        {
            foreach (ImageButton imgBtn in (IEnumerable<ImageButton>)buttonList)
            {
                this.mActivity.RunOnUiThread(() => { imgBtn.Enabled = false; imgBtn.Alpha = 0.5f; });
            }
        }

        /// <summary>
        /// Records the side the tab bar was last scrolled toward, not its actual position. It
        /// starts false, meaning the start.
        /// </summary>
        private bool IsSlideToEnd = false;
        /// <summary>
        /// ArrowScroll moves one step to the right and returns true when it handled the move. Only
        /// then does the flag become true. The return value is the flag, not the result of this one
        /// call.
        /// </summary>
        public bool SlideScrollView2End()
        {
            if (hScrollView != null)
            {
                // ArrowScroll returning true sets the end flag; the flag only changes on a
                // successful scroll, so it holds the last known side.
                bool inEnd = hScrollView.ArrowScroll(FocusSearchDirection.Right);
                if (inEnd)
                {
                    IsSlideToEnd = true;
                }
            }
            return IsSlideToEnd;
        }

        /// <summary>
        /// Mirror of SlideScrollView2End: a successful left step clears the flag, and the method
        /// returns its inverse.
        /// </summary>
        public bool SlideScrollView2Start()
        {
            if (hScrollView != null)
            {
                bool inStart = hScrollView.ArrowScroll(FocusSearchDirection.Left);
                if (inStart)
                {
                    IsSlideToEnd = false;
                }
            }
            return !IsSlideToEnd;
        }

        /// <summary>
        /// Both properties only read IsSlideToEnd, so they stay false and true until one of the
        /// slide methods moves the bar.
        /// </summary>
        public bool IsScrollInEndPos => IsSlideToEnd;

        public bool IsScrollInStartPos => !IsSlideToEnd;
        
        /// <summary>
        /// Does nothing when the dialog or activity is missing, or when the dialog is already
        /// showing. Otherwise Show is posted to the UI thread.
        /// </summary>
        public void ShowBleDeviceListDialog()
        {
            if (!(this.bleDeviceListDialog == null || this.mActivity == null))
            {
                if (!this.bleDeviceListDialog.IsShowing)
                {
                    this.mActivity.RunOnUiThread(() =>
                    {
                        this.bleDeviceListDialog.Show();
                    });
                }
            }
        }

        /// <summary>
        /// Returns without adding when the dialog or activity is missing. Otherwise the entry is
        /// added on the calling thread.
        /// </summary>
        public void AddDeviceInfoToBleDeviceListDialog(String deviceName, String macAddress)
        {
            if (this.bleDeviceListDialog == null || this.mActivity == null) return;
            this.bleDeviceListDialog.Add(deviceName, macAddress);
        }

        /// <summary>
        /// These three methods do no null checks and rely on circleProgressBarDialog, which
        /// InitComponent builds.
        /// </summary>
        public void ShowCircleProgressDialog()
        {
            this.circleProgressBarDialog.Show();
        }

        public void SetMaxCircleProgressDialog(int value)
        {
            this.circleProgressBarDialog.SetMax(value);
        }

        public void SetValueCircleProgressDialog(int value)
        {
            this.circleProgressBarDialog.SetPercent(value);
        }
    }
}
