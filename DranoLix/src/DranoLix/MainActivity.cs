using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using DranoLix.SRC;
using TheUI;

namespace DranoLix
{
    /// <summary>
    /// The app's main screen: title and header bars, the tab buttons and the fragment container.
    /// It builds the state machine, which creates the communication, data and UI models, then
    /// starts the state machine's loop.
    /// </summary>
    [Activity(ConfigurationChanges = ConfigChanges.Locale | ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class MainActivity : Activity
    {
        /// <summary>
        /// Shows extra diagnostic toasts.
        /// </summary>
        public static bool DEBUG = false;
        /// <summary>
        /// Handler on the UI thread, for work posted from the state machine's thread.
        /// </summary>
        public static Handler handler;
        public static MainActivity Instance;

        /// <summary>
        /// Name prefix the scan looks for; the address is learned from the scan.
        /// </summary>
        private const string TargetDeviceName = "V.Dialogue_BLE_";
        private StateMachine stateMachine;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Set before anything touches DataModel, whose static fields read resources through it.
            Instance = this;
            handler = new IcmHandler(this);
            // A crash is written to IPE_LOG on the external storage.
            icm.com.tw.Util.CrashHandler.Instance.Init(this);

            this.RequestWindowFeature(WindowFeatures.NoTitle);
            this.SetContentView(Resource.Layout.activity_main);

            stateMachine = new StateMachine(this, "", TargetDeviceName, Page.HOME);
            stateMachine.InitModels();
            stateMachine.Start();
        }

        /// <summary>
        /// Back leaves an actuator item for the actuator menu; otherwise it asks before leaving:
        /// professional mode first, otherwise the app.
        /// </summary>
        public override void OnBackPressed()
        {
            if (StateMachine.UIModel.CurrentPage == Page.ACT_ITEM)
            {
                StateMachine.UIModel.SetFullScreen(false);
                StateMachine.UIModel.SwitchFragment(StateMachine.UIModel.ActuatorMenuFragment, "ActuatorMenuFragment");
                StateMachine.UIModel.CurrentPage = Page.ACT_MAIN;
            }
            else if (StateMachine.UIModel.CurrentPage == Page.ProfessionalMode)
            {
                StateMachine.UIModel.ShowExitProfessionalDialog();
            }
            else
            {
                StateMachine.UIModel.ShowExitAPPDialogDialog();
            }
        }
    }
}
