/*
 * Shows a scrolling menu of actuator test buttons and switches to the actuator wheel screen when
 * any of them, or the Next button, is tapped. OnCreateView inflates the layout, wires Next, then
 * builds one button per fixed label inside the linear frame. Each button is stored by its text,
 * and once all are added every stored button gets a click handler that calls JumpToActiveTestPage.
 * That jump puts the UI model into full-screen mode, sets the actuator page and swaps in the wheel
 * fragment.
 */
namespace DranoLix.SRC.UI.fragments {
    using Android.App;
    using Android.Content;
    using Android.Locations;
    using Android.OS;
    using Android.Runtime;
    using Android.Util;
    using Android.Views;
    using Android.Widget;
    using Com.Aigestudio.Wheelpicker;
    using Icm.AndroidOS.UI.Fragments;
    using ZalteVio.SyviTec.Utils;
    using Java.Lang;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class ActiveTestMenuFragment : BaseFragment {
        public static ActiveTestMenuFragment Instace;

        public delegate void UIUpdateHandler();
        public UIUpdateHandler UpdateTimerValue;

        private MainActivity mActivity;

        private Context mContext;

        private Button btnNext;
        private LinearLayout llFrame;
        private ScrollView svFrame;

        /// <summary>
        /// Buttons are keyed by their label text; a later button with the same label replaces the
        /// earlier one, which then receives no click handler.
        /// </summary>
        private Dictionary<string, Button> buttonWithDynamicCreatedDict = new Dictionary<string, Button>();

        public ActiveTestMenuFragment() { }

        public override void OnCreate(Bundle savedInstanceState) {
            base.OnCreate(savedInstanceState);
            Instace = this;
            Log.Debug("flow-EcuInfoFragment:", "OnCreate");
            base.OnCreate(savedInstanceState);

            mContext = MainActivity.Instance;

            InitModel();
        }

        public override View OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container, Bundle savedInstanceState) {
            View view = inflater.Inflate(Resource.Layout.ActiveTestMenuLayout, container, false);
            btnNext = view.FindViewById<Button>(Resource.Id.btnNext);
            if(btnNext != null) {
                btnNext.Click += BtnNext_Click;
            }

            llFrame = view.FindViewById<LinearLayout>(Resource.Id.llFrame);
            svFrame = view.FindViewById<ScrollView>(Resource.Id.svFrame);

            List<string> settingButtonList = new List<string>()
            {
                "VSS TEST",
                "RPM TEST",
                "FUEL INJECTION TEST",
                "VSS TEST 2",
                "RPM TEST 2",
                "FUEL INJECTION TEST 2",
                "VSS TEST 3",
                "RPM TEST 3",
                "FUEL INJECTION TEST 3",
                "VSS TEST 4",
                "RPM TEST 4",
                "FUEL INJECTION TEST 4",
                "VSS TEST 5",
                "RPM TEST 5",
                "FUEL INJECTION TEST 5"
            };

            // llFrame is declared as LinearLayout, so this calls the LinearLayout overload, the
            // one that records and wires the buttons; a missing frame leaves the menu empty.
            AddButtonsWithDynamic(llFrame, settingButtonList);
            return view;
        }

        private void BtnNext_Click(object sender, EventArgs e) {
            JumpToActiveTestPage();
        }

        /// <summary>
        /// Reads the wheel fragment held by the UI model, enables full screen, sets the current
        /// page and then switches to that fragment under the tag ActuatorWheelFragment.
        /// </summary>
        private void JumpToActiveTestPage()
        {
            ActuatorWheelFragment actuatorWheelFragment = UIModel.Instance.ActuatorWheelFragment; ;
            UIModel.Instance.SetFullScreen(true);
            UIModel.Instance.CurrentPage = Page.ActuatorPage;
            UIModel.Instance.SwitchFragment(actuatorWheelFragment, "ActuatorWheelFragment");
        }

        /// <summary>
        /// Unlike the LinearLayout overload, buttons added here are not stored in the dictionary
        /// and get no click handler.
        /// </summary>
        private void AddButtonsWithDynamic(ScrollView scrollView, List<string> buttonNamesList)
        {
            if (buttonNamesList == null || buttonNamesList.Count <= 0 || scrollView == null) return;

            var butLayoutParas = new ActionBar.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent); // 重設大小 取消預設的 button 寬度
            for (int i = 0; i < buttonNamesList.Count; i++)
            {
                var buttonName = buttonNamesList[i];
                //動態建立的 Button
                Button newButton = new Button(mContext);
                newButton.Text = buttonName;
                newButton.SetPadding(0, 5, 0, 5);
                scrollView.AddView(newButton, butLayoutParas);
            }
        }

        private void AddButtonsWithDynamic(LinearLayout linearLayout, List<string> buttonNamesList)
        {
            if (buttonNamesList == null || buttonNamesList.Count <= 0 || linearLayout == null) return;

            // A single layout parameters object is shared by every button: full width, with height
            // wrapped to the text.
            var butLayoutParas = new ActionBar.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent); // 重設大小 取消預設的 button 寬度
            for (int i = 0; i < buttonNamesList.Count; i++)
            {
                var buttonName = buttonNamesList[i];
                //動態建立的 Button
                Button newButton = new Button(mContext);
                newButton.Text = buttonName;
                newButton.SetPadding(0, 5, 0, 5);
                linearLayout.AddView(newButton, butLayoutParas);
                if(!buttonWithDynamicCreatedDict.ContainsKey(newButton.Text))
                {
                    buttonWithDynamicCreatedDict.Add(newButton.Text, newButton);
                }
                else
                {
                    buttonWithDynamicCreatedDict[newButton.Text] = newButton;
                }
            }

            // Called once after the loop so each stored button is wired after the dictionary is
            // complete; each call adds another handler to every stored button, so a button kept
            // across two calls would jump twice per tap.
            AddButtonsClickEvent();
        }

        private void AddButtonsClickEvent()
        {
            if (buttonWithDynamicCreatedDict == null || buttonWithDynamicCreatedDict.Count <= 0) return;

            // Keys are copied to an array so they can be read by index in the loop below.
            var btKeyArray = buttonWithDynamicCreatedDict.Keys.ToArray(); //存放 Dict 所有 key
            for (int i = 0; i < buttonWithDynamicCreatedDict.Count; i++)
            {
                var btKeyValue = btKeyArray[i];
                buttonWithDynamicCreatedDict[btKeyValue].Click += (sender, e) =>
                {
                    JumpToActiveTestPage();
                };
            }
        }

        /// <summary>
        /// Sets the shared UI model to the menu page when the fragment is created;
        /// JumpToActiveTestPage later moves it to the actuator page.
        /// </summary>
        public void InitModel()
        {
            StateMachine.UIModel.CurrentPage = Page.ActuatorMenuPage;
        }
    }
}
