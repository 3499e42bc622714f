using System.Collections.Generic;
using System.Text;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using CaldaRel.Data;

namespace DranoLix.SRC.UI.fragments
{
    /// <summary>
    /// Parent of the actuator pages. It inflates the page's layout, lets the subclass find its
    /// controls (InitUI) and attach events (InitUiEvent), and shows under them the live data the
    /// UI model passes to Refresh. Values holds a copy of every DM item, keyed by live-data id, for
    /// the UI model to put current values in.
    /// </summary>
    public abstract class ActuatorBaseFragment : BaseFragment
    {
        public delegate void UIUpdateHandler();
        public UIUpdateHandler UpdateTimerValue;

        protected MainActivity mActivity;
        protected Context mContext;
        protected View view;
        protected int mLayoutResourceId;

        private bool isInited = false;
        private TextView tvLiveData;

        public bool IsInited
        {
            get { return isInited; }
        }

        public Dictionary<int, DmData> Values = new Dictionary<int, DmData>();

        protected abstract void InitUI(View v);
        protected abstract void InitUiEvent();

        public ActuatorBaseFragment(int layoutResourceId)
        {
            mLayoutResourceId = layoutResourceId;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            mActivity = (MainActivity)Activity;
            mContext = Activity;

            // Copies, so current values set here do not change the shared DM table, which exists
            // once the vehicle database is loaded.
            if (StateMachine.DataModel.DmIcmDBHelper != null)
            {
                foreach (KeyValuePair<int, DmData> pair in StateMachine.Instance.GetDmValues())
                {
                    Values[pair.Key] = (DmData)pair.Value.Clone();
                }
            }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            view = inflater.Inflate(mLayoutResourceId, container, false);
            InitUI(view);
            InitUiEvent();

            tvLiveData = new TextView(mContext);
            ((ViewGroup)view).AddView(tvLiveData);
            isInited = true;
            return view;
        }

        /// <summary>
        /// Called from the UI model's loop; lists the items that have a current value, one per line.
        /// </summary>
        public void Refresh(List<DmData> datas)
        {
            StringBuilder sb = new StringBuilder();
            foreach (DmData data in datas)
            {
                if (data.CurrentValue.HasValue)
                {
                    sb.AppendLine(data.Name + " : " + data.CurrentValue.Value.ToString("F" + data.NumberOfDecimals) + " " + data.Unit);
                }
            }
            string text = sb.ToString();
            mActivity.RunOnUiThread(() => { tvLiveData.Text = text; });
        }
    }
}
