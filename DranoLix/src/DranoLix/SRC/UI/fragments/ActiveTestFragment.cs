/*
 * Builds an active-test screen. OnCreate records the instance, takes MainActivity.Instance as the
 * context and sets the UI model to the actuator page. OnCreateView then inflates the layout, fills
 * a list with four fixed state labels and adds a numeric wheel picker in place of the hidden
 * live-data list. A seek bar variant is also defined, whose progress handler rewrites the label it
 * created.
 */
namespace DranoLix.SRC.UI.fragments {
    using Android.App;
    using Android.Content;
    using Android.Graphics;
    using Android.Graphics.Drawables;
    using Android.Hardware;
    using Android.Locations;
    using Android.OS;
    using Android.Runtime;
    using Android.Support.V7.Widget;
    using Android.Util;
    using Android.Views;
    using Android.Widget;
    using Com.Aigestudio.Wheelpicker;
    using Icm.AndroidOS.UI.Fragments;
    using ZalteVio.SyviTec.Utils;
    using DranoLix.SRC.UI.adapters;
    using System;
    using System.Collections.Generic;

    public class ActiveTestFragment : BaseFragment
    {
        /// <summary>
        /// Static reference to the most recently created fragment, reassigned in each OnCreate.
        /// </summary>
        public static ActiveTestFragment Instace;

        public delegate void UIUpdateHandler();
        public UIUpdateHandler UpdateTimerValue;

        /// <summary>
        /// Read once when the fragment object is constructed, so a later change to
        /// MainActivity.Instance is not seen by this field.
        /// </summary>
        private MainActivity mActivity = MainActivity.Instance;

        private Context mContext;

        private LinearLayout llDynamicCreate;

        private ListView listView;

        private RecyclerView rvLiveData;

        private TextView textView;

        private Button button;

        private List<string> itemList = new List<string>();

        public ActiveTestFragment() { }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Instace = this;
            Log.Debug("flow-EcuInfoFragment:", "OnCreate");
            base.OnCreate(savedInstanceState);

            // Set here rather than at construction; every view built below uses this context, so
            // OnCreateView must run after OnCreate.
            mContext = MainActivity.Instance;

            InitModel();
        }

        /// <summary>
        /// This clears the list before adding, so each new view shows the four states only once.
        /// </summary>
        private void InitListItems()
        {
            itemList.Clear();
            itemList.Add("IG ON");
            itemList.Add("IG OFF");
            itemList.Add("START ENGINE");
            itemList.Add("FUEL TEMPERATURE OVER 100℃");
        }

        public override View OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.ActiveTestFragment, container, false);
            rvLiveData = view.FindViewById<RecyclerView>(Resource.Id.vhicleParameterLV);

            InitListView(view);
            llDynamicCreate = view.FindViewById<LinearLayout>(Resource.Id.dynamicCreatedFrame);

            DynamicCreateWheelUI(llDynamicCreate);

            return view;
        }

        private void InitListView(View view)
        {
            if(view == null)
            {
                return;
            }

            listView = view.FindViewById<ListView>(Resource.Id.mainListView);
            if(listView == null)
            {
                return;
            }

            InitListItems();
            // The adapter is built over itemList after InitListItems has refilled it, and shows
            // each label with the single-text row layout from the Android framework.
            var adapter = new CustomArrayAdapter(mContext, Android.Resource.Layout.SimpleListItem1, itemList);
            adapter.TextSize = 12;
            adapter.TextColor = Color.White;
            listView.SetAdapter(adapter);

            // 用分隔線漸層色, 設定顏色 , DradientDrawable ，可以直接套用顏色組成漸層色。
            int[] gradientColorArray = { Color.White, Color.Silver, Color.White };
            //Orientation.RightLeft ： 設定顏色漸層方向為 "從右到左"
            listView.Divider = new GradientDrawable(GradientDrawable.Orientation.RightLeft, gradientColorArray);
            listView.DividerHeight = (1); //設定分隔線的高度
        }

        private void DynamicCreateWheelUI(LinearLayout llDynamicCreate)
        {
            // Without a container or a context there is nothing to build, so the method returns
            // silently and no picker appears.
            if (llDynamicCreate == null || mContext == null) return;

            if(rvLiveData != null)
            {
                // The live-data list is hidden so the wheel picker takes its place on screen.
                rvLiveData.Visibility = ViewStates.Gone;
            }

            // Picker values run from 0 to 10000 in steps of 100: i = 0 gives 0, i = 1 gives 100
            // and i = 100 gives 10000, for 101 entries in all.
            List<int> data = new List<int>();
            for (int i = 0; i <= 100; i++)
            {
                data.Add(100 * i);
            }

            // The picker reuses the container's own layout parameters object instead of building
            // new ones.
            ViewGroup.LayoutParams layoutParams = llDynamicCreate.LayoutParameters;
            var wheelPicker = CreateWheelPicker(data, layoutParams);
            llDynamicCreate.AddView(wheelPicker);
        }

        /// <summary>
        /// Builds a styled WheelPicker over any list; when layoutParams is null the picker keeps
        /// its default layout parameters.
        /// </summary>
        protected WheelPicker CreateWheelPicker(System.Collections.IList data, ViewGroup.LayoutParams layoutParams = null)
        {

            WheelPicker wheelPicker = new WheelPicker(mContext);

            if (layoutParams != null)
                wheelPicker.LayoutParameters = layoutParams;

            wheelPicker.Data = data;


            //fonts controls
            wheelPicker.ItemTextSize = DisplayMetricConverter.ConvertToDPSize(mContext, 22);
            // A Color built from r, g, b components is fully opaque.
            wheelPicker.ItemTextColor = (int)new Color(0x8d, 0x8d, 0x8d);

            wheelPicker.Curved = true;

            //indicator controls
            wheelPicker.SetIndicator(true);
            wheelPicker.IndicatorColor = (int)new Color(255, 255, 255);
            wheelPicker.SelectedItemTextColor = (int)new Color(0xFE, 254, 254, 0xFE);


            wheelPicker.SetAtmospheric(true);
            wheelPicker.SetCurtain(true);
            // The curtain is dark gray at alpha 0x20, about 12 percent opacity, so rows under it
            // stay visible.
            wheelPicker.CurtainColor = (int)new Color(0x18, 0x18, 0x18, 0x20);

            //other controls
            wheelPicker.IndicatorSize = 5;
            wheelPicker.VisibleItemCount = 3;

            return wheelPicker;
        }

        /// <summary>
        /// Adds a label, a seek bar and a button to the container in that order; the label is kept
        /// in textView so the progress handler can rewrite it.
        /// </summary>
        private void DynamicCreateSeekBarUI(LinearLayout llDynamicCreate)
        {
            if (llDynamicCreate == null || mContext == null) return;

            ViewGroup.LayoutParams layoutParams = llDynamicCreate.LayoutParameters;

            SeekBar seekBar = new SeekBar(mContext);
            seekBar.Max = 100;
            // The range is 0 to 100 and it starts at 50, so the label first reads Current Value :
            // 50.
            seekBar.Progress = 50;
            seekBar.LayoutParameters = layoutParams;
            seekBar.ProgressChanged += SeekBar_ProgressChanged;

            textView = new TextView(mContext);
            textView.SetTextColor(Color.White);
            textView.Text = $"Current Value : {seekBar.Progress}";

            var butLayoutParas = new ActionBar.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent); // 重設大小 取消預設的 button 寬度
            button = new Button(mContext);
            button.Text = "Run Active Test";
            button.LayoutParameters = butLayoutParas;
            button.SetPadding(0, 5, 0, 5);
            button.Click += Button_Click;


            llDynamicCreate.AddView(textView);
            llDynamicCreate.AddView(seekBar);
            llDynamicCreate.AddView(button);
        }

        private void Button_Click(object sender, EventArgs e)
        {
            Toast.MakeText(mContext, "Run Active Test", ToastLength.Short).Show();
        }

        /// <summary>
        /// Runs on each progress change; the null check keeps the handler from failing if it runs
        /// while textView is null.
        /// </summary>
        private void SeekBar_ProgressChanged(object sender, SeekBar.ProgressChangedEventArgs e)
        {
            var progress = e.Progress;
            if (textView != null)
            {
                textView.Text = $"Current Value : {progress}";
            }
            System.Console.WriteLine("Current Progress : {0}", progress);
        }

        /// <summary>
        /// Sets the shared UI model to the actuator page; OnCreate calls it, so the page changes as
        /// soon as the fragment is created.
        /// </summary>
        public void InitModel()
        {
            StateMachine.UIModel.CurrentPage = Page.ActuatorPage;
        }
    }
}
