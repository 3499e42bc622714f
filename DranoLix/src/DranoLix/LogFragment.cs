/*
 * Shows the stored best 0–100 and 0–400 times and the average fuel use, each with a clear button.
 * OnCreate turns the stored times into text. OnCreateView then inflates the layout and wires the
 * buttons, and only after that does IsInited become true. Each clear writes zero back to the store
 * it reads from and resets its label.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using Android.Views;
using Android.Util;
using SyviTec.Utils.AndroidOS;

namespace DranoLix
{
	public class LogFragment : Fragment {

		View view;
		public TextView tvBrand;
		TextView tvModel;
		public TextView tvArea;
		public TextView tvVIN;
		public TextView tv0_100;
		public TextView tv0_400;
		public TextView tvAvgFuel;

		public ImageButton btnClear_0_100;
		public ImageButton btnClear_0_400;
		public ImageButton btnClear_tvAVG;
		string zero2HundredRecord;
		string zero24HundredRecord;

		private IPESharedPreferencesExtractor spf;

		public delegate void UIUpdateHandler ();

		public UIUpdateHandler UpdateTimerValue;

		private MainActivity mActivity;
		private Context mContext;

		/// <summary>
		/// False from OnCreate until OnCreateView has inflated the layout and looked up the views,
		/// so IsInited tells callers whether the view fields are set.
		/// </summary>
		bool isInited;

		public bool IsInited {
			get {
				return isInited;
			}
		}
		public override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);
			isInited = false;
			// The cast throws if the host activity is not a MainActivity.
			mActivity = (MainActivity)Activity;
			mContext = Activity;

			if (null == spf)
				spf = new IPESharedPreferencesExtractor ((Activity)mActivity);

			// A stored time of zero or less counts as no record and becomes "00.00". A positive
			// time keeps its default string form, for example 5.2f becomes "5.2".
			if (spf.Get0_100BestRecord () > 0.0f) {

				zero2HundredRecord = spf.Get0_100BestRecord () + "";
			} else {
				zero2HundredRecord = "00.00";
			}

			if (spf.Get0_400BestRecord () > 0.0f) {
				zero24HundredRecord = spf.Get0_400BestRecord () + "";
			} else {
				zero24HundredRecord = "00.00";
			}
		}


		public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			InitView (inflater,container);

			isInited = true;


			return view;
		}

		private void InitView(LayoutInflater inflater,ViewGroup container){
			view = inflater.Inflate(Resource.Layout.fragment_log, container, false);
			tvBrand = view.FindViewById<TextView> (Resource.Id.tvBrand);
			tvArea = view.FindViewById<TextView> (Resource.Id.tvArea);
			tvVIN = view.FindViewById<TextView> (Resource.Id.tvVIN);
			tv0_100 = view.FindViewById<TextView> (Resource.Id.tv0_100);
			tv0_400 = view.FindViewById<TextView> (Resource.Id.tv0_400);
			tvAvgFuel = view.FindViewById<TextView>(Resource.Id.tvAVG);

			btnClear_0_100 = view.FindViewById<ImageButton> (Resource.Id.btnClearR0_100);
			btnClear_0_100.Click += delegate {

				// Writing 0 clears the record: OnCreate only accepts values above 0, so the next
				// load shows "00.00".
				spf.Set0_100BestRecord (0.0f);
				tv0_100.Text = "0.00";

			};

			btnClear_0_400 = view.FindViewById<ImageButton> (Resource.Id.btnClearR0_400);
			btnClear_0_400.Click += delegate {

				spf.Set0_400BestRecord (0.0f);
				tv0_400.Text = "0.00";

			};

			btnClear_tvAVG = view.FindViewById<ImageButton> (Resource.Id.btnClearAVG);
			btnClear_tvAVG.Click += delegate {
				// Clearing the average both notifies the state machine and zeroes the shared
				// DataModel value before resetting the label.
				StateMachine.Instance.SendMessage(StateMachineStatus.ClearAVGFuel);
				StateMachine.DataModel.FuelConsumption = 0.0f;
				tvAvgFuel.Text = "0.0";

			};

		}

		public override void OnHiddenChanged (bool hidden)
		{
			base.OnHiddenChanged (hidden);

			Log.Debug ("LogFragment", "---------onHiddenChanged");
		}
	}
}
