using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace DranoLix
{
    /// <summary>
    /// Shift page: shows the engine RPM and lights the SHIFT sign once it reaches
    /// RpmAttentionValue (the stored shift RPM, set by UIModel when the page is created).
    /// </summary>
    public class ShiftFragment : Fragment
    {
        public delegate void UIUpdateHandler();
        public UIUpdateHandler UpdateTimerValue;

        public int RpmAttentionValue;

        private View view;
        private Activity mActivity;
        private TextView tvRpm;
        private TextView tvShift;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            mActivity = Activity;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            view = inflater.Inflate(Resource.Layout.fragment_shift, container, false);
            tvRpm = view.FindViewById<TextView>(Resource.Id.tvRpm);
            tvShift = view.FindViewById<TextView>(Resource.Id.tvShift);
            tvShift.Visibility = ViewStates.Invisible;
            return view;
        }

        /// <summary>
        /// Called from the UI model's loop; does nothing until the view exists.
        /// </summary>
        public void SetGaugeValue(float rpm)
        {
            if (mActivity == null || tvRpm == null)
            {
                return;
            }

            mActivity.RunOnUiThread(() =>
            {
                tvRpm.Text = rpm.ToString("0");
                tvShift.Visibility = rpm >= RpmAttentionValue ? ViewStates.Visible : ViewStates.Invisible;
            });
        }
    }
}
