using System.Globalization;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace DranoLix
{
    /// <summary>
    /// Maintenance page: odometer, fuel consumption and the distance left before the trip reminder
    /// (filled by UIModel from live data). The odometer can be set on the device, and a new trip
    /// reminder is stored and restarts the device's trip count.
    /// </summary>
    public class MaintenanceFragment : Fragment
    {
        public delegate void UIUpdateHandler();
        public UIUpdateHandler UpdateTimerValue;

        public TextView tvOdometer;
        public TextView tvFC;
        public TextView tvTrip;

        /// <summary>
        /// Trip distance at which the warning shows.
        /// </summary>
        public float tripRemind;
        /// <summary>
        /// Odometer value written to the device by Communication_WriteMemory_For_SettingODO.
        /// </summary>
        public float odoRemind;

        private View view;
        private Activity mActivity;
        private IPESharedPreferencesExtractor spf;
        private TextView tvTripWarning;
        private EditText etOdo;
        private EditText etTripRemind;
        private Button btnSetOdo;
        private Button btnSetTrip;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            mActivity = Activity;
            spf = new IPESharedPreferencesExtractor(mActivity);
            tripRemind = spf.GetRemindTripValue();
            odoRemind = spf.GetRemindODOValue();
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            view = inflater.Inflate(Resource.Layout.fragment_maintenance, container, false);
            tvOdometer = view.FindViewById<TextView>(Resource.Id.tvOdometer);
            tvFC = view.FindViewById<TextView>(Resource.Id.tvFC);
            tvTrip = view.FindViewById<TextView>(Resource.Id.tvTrip);
            tvTripWarning = view.FindViewById<TextView>(Resource.Id.tvTripWarning);
            etOdo = view.FindViewById<EditText>(Resource.Id.etOdo);
            etTripRemind = view.FindViewById<EditText>(Resource.Id.etTripRemind);
            btnSetOdo = view.FindViewById<Button>(Resource.Id.btnSetOdo);
            btnSetTrip = view.FindViewById<Button>(Resource.Id.btnSetTrip);

            tvTripWarning.Visibility = ViewStates.Gone;
            etOdo.Text = odoRemind.ToString("0", CultureInfo.InvariantCulture);
            etTripRemind.Text = tripRemind.ToString("0", CultureInfo.InvariantCulture);
            SetComponentListener();
            return view;
        }

        /// <summary>
        /// Called from the UI model's loop with whether the trip has reached tripRemind.
        /// </summary>
        public void TripWarning(bool warning)
        {
            if (mActivity == null || tvTripWarning == null)
            {
                return;
            }
            mActivity.RunOnUiThread(() =>
            {
                tvTripWarning.Visibility = warning ? ViewStates.Visible : ViewStates.Gone;
            });
        }

        /// <summary>
        /// A value that is not a number is ignored.
        /// </summary>
        private void SetComponentListener()
        {
            btnSetOdo.Click += (s, e) =>
            {
                float value;
                if (float.TryParse(etOdo.Text, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
                {
                    odoRemind = value;
                    spf.SetRemindODOValue(value);
                    StateMachine.Instance.SendMessage(StateMachineStatus.Communication_WriteMemory_For_SettingODO);
                }
            };

            btnSetTrip.Click += (s, e) =>
            {
                float value;
                if (float.TryParse(etTripRemind.Text, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
                {
                    tripRemind = value;
                    spf.SetRemindTripValue(value);
                    StateMachine.Instance.SendMessage(StateMachineStatus.Communication_WriteMemory_For_SettingTrip);
                }
            };
        }
    }
}
