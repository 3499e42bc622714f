/*
 * Lets the user pick one of three valve modes from a radio group and passes each pick to the
 * shared StateMachine by setting DataModel.ValveMode and sending ChangeValveMode. Other code can
 * also set the buttons through SetRadioButtonAuto1Enable to Auto3Enable, or roll back with
 * ReverseRadioButton. Those code-driven changes raise isActNotWork first, so the CheckedChange
 * event they cause is not sent on as a new user choice. prevCheckedButtonId records the last
 * accepted selection for that rollback. Hiding the fragment sends ValveMode.NA, and showing it
 * again clears every button so no mode is selected until the user picks one.
 */
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Java.Lang;

namespace DranoLix
{
    public class ValveFragment : Fragment
    {
        private View view;
        /// <summary>
        /// Holds the application context taken in OnCreate, not the activity itself.
        /// </summary>
        private Context mContext;
        /// <summary>
        /// Captured in OnCreate; the setters below need it to reach the UI thread and return
        /// without effect while it is null.
        /// </summary>
        private Activity mActivity;
        /// <summary>
        /// Set once OnCreateView has built the view, so OnHiddenChanged does not touch the radio
        /// group or send a mode before the buttons exist.
        /// </summary>
        protected bool isInited;

        // Valve 控制相關按鍵
        private RadioGroup rgGroup;
        private RadioButton rbValveMODE1;
        private RadioButton rbValveMODE2;
        private RadioButton rbValveMODE3;

        public delegate void UIUpdateHandler();
        public UIUpdateHandler UpdateTimerValue = null;

        private IList<string> mListHeader = new List<string>();
        private Dictionary<string, IList<string>> mChild = new Dictionary<string, IList<string>>();

        /// <summary>
        /// Maps each button's view ID to the button, so SetRadioButtonChecked can turn a stored ID
        /// such as prevCheckedButtonId back into a button; filled in InitView.
        /// </summary>
        private Dictionary<int, RadioButton> RadioButtonList = new Dictionary<int, RadioButton>();

        /// <summary>
        /// One-shot flag: code that checks a button sets it just before the change, and the next
        /// CheckedChange handler sees it and skips sending a mode. Every handler then clears it,
        /// whether the event was a check or an uncheck.
        /// </summary>
        private bool isActNotWork = false;
        private int currentCheckedButtonId = -1;        // 現在的 CheckedID 號碼
        /// <summary>
        /// -1 means nothing to restore; InitRadioButtons resets it to this value.
        /// </summary>
        private int prevCheckedButtonId = -1;           // 前一筆的 CheckedID 號碼

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            mActivity = Activity;
            mContext = mActivity.ApplicationContext;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            InitView(inflater, container);
            SetComponentListener();

            isInited = true;
            return view;
        }

        public void SetComponentListener()
        {   
            if (rbValveMODE1 != null)
            {
                rbValveMODE1.CheckedChange += rbValveMODE1_CheckedChange;
            }
            if (rbValveMODE2 != null)
            {
                rbValveMODE2.CheckedChange += rbValveMODE2_CheckedChange;
            }
            if (rbValveMODE3 != null)
            {
                rbValveMODE3.CheckedChange += rbValveMODE3_CheckedChange;
            }
        }

        /// <summary>
        /// Handles both checking and unchecking of mode 3: only a check that did not come from code
        /// sends Mod3, while an uncheck just clears isActNotWork.
        /// </summary>
        void rbValveMODE3_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            if (e.IsChecked && !isActNotWork)
            {
                StateMachine.DataModel.ValveMode = ValveMode.Mod3;
                StateMachine.Instance.SendMessage(StateMachineStatus.ChangeValveMode);

                // CurrentRadioGroupCheckedButtonID reads the group's checked ID, which is now this
                // button, so the "previous" ID becomes the selection just sent and is what
                // ReverseRadioButton will restore.
                PrevRadioGroupCheckedButtonID = CurrentRadioGroupCheckedButtonID;
            }
            isActNotWork = false;

        }

        /// <summary>
        /// Same as the mode 3 handler, but sends Mod2.
        /// </summary>
        void rbValveMODE2_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            if (e.IsChecked && !isActNotWork)
            {
                StateMachine.DataModel.ValveMode = ValveMode.Mod2;
                StateMachine.Instance.SendMessage(StateMachineStatus.ChangeValveMode);

                PrevRadioGroupCheckedButtonID = CurrentRadioGroupCheckedButtonID;
            }
            isActNotWork = false;
        }

        /// <summary>
        /// Same as the mode 3 handler, but sends Mod1.
        /// </summary>
        void rbValveMODE1_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            if (e.IsChecked && !isActNotWork)
            {
                StateMachine.DataModel.ValveMode = ValveMode.Mod1;
                StateMachine.Instance.SendMessage(StateMachineStatus.ChangeValveMode);

                PrevRadioGroupCheckedButtonID = CurrentRadioGroupCheckedButtonID;
            }
            isActNotWork = false;
        }

        private void InitView(LayoutInflater inflater, ViewGroup container)
        {
            view = inflater.Inflate(Resource.Layout.ValveSubUi, container, false);

            // Valve 控制相關按鍵
            rgGroup = view.FindViewById<RadioGroup>(Resource.Id.radioGroup);
            rbValveMODE1 = view.FindViewById<RadioButton>(Resource.Id.rbValveMODE1);
            rbValveMODE2 = view.FindViewById<RadioButton>(Resource.Id.rbValveMODE2);
            rbValveMODE3 = view.FindViewById<RadioButton>(Resource.Id.rbValveMODE3);

            // Dictionary.Add throws on a duplicate key, so the three buttons must have distinct
            // IDs in the ValveSubUi layout.
            RadioButtonList.Add(rbValveMODE1.Id, rbValveMODE1);
            RadioButtonList.Add(rbValveMODE2.Id, rbValveMODE2);
            RadioButtonList.Add(rbValveMODE3.Id, rbValveMODE3);
        }

        /// <summary>
        /// 存取「現在按下的按鈕的 ID 號碼」。
        /// </summary>
        public int CurrentRadioGroupCheckedButtonID 
        {
            get
            {
                // Each read refreshes the cached field from the radio group, so a value given to
                // the setter lasts only until the next get.
                currentCheckedButtonId = GetRadioGroupCheckedButtonID();
                return currentCheckedButtonId;
            }
            set
            {
                currentCheckedButtonId = value;
            }
        }

        /// <summary>
        /// 存取「前一個按下的按鈕的 ID 號碼」。
        /// </summary>
        public int PrevRadioGroupCheckedButtonID
        {
            get
            {
                return prevCheckedButtonId;
            }
            set
            {
                prevCheckedButtonId = value;
            }
        }

        /// <summary>
        /// 取得 RadioGroup 的 Button 按下的狀態
        /// </summary>
        private int GetRadioGroupCheckedButtonID()
        {
            if (rgGroup == null)
            {
                // Returns -1 before InitView has found the group, the same "nothing checked" value
                // the fields start with.
                return -1;
            }
            return rgGroup.CheckedRadioButtonId;
        }

        /// <summary>
        /// 將依據對應的 RadioButton 恢復成「前一筆設定值」
        /// </summary>
        public void ReverseRadioButton()
        {
            // If no selection has been recorded since the last InitRadioButtons, the ID is -1,
            // which is not a key in RadioButtonList, so nothing changes.
            SetRadioButtonChecked(prevCheckedButtonId);
        }

        /// <summary>
        /// 設定對應的 RadioButton 開啟。
        /// </summary>
        private void SetRadioButtonChecked(int radioButtonID)
        {
            // Unknown IDs, including -1, are ignored.
            if (!RadioButtonList.ContainsKey(radioButtonID) || mActivity == null)
            {
                return;
            }

            mActivity.RunOnUiThread(() =>
            {
                // The flag is raised only when the state will actually change. Raising it for a
                // button that is already checked would leave no event to consume it, and the next
                // real user pick would be swallowed.
                if (!RadioButtonList[radioButtonID].Checked)
                {
                    isActNotWork = true;
                    RadioButtonList[radioButtonID].Checked = true;
                }
            });
        }

        /// <summary>
        /// 設定 auto injection 1 button 狀態
        /// </summary>
        public void SetRadioButtonAuto1Enable(bool enable)
        {
            if (mActivity == null || rbValveMODE1 == null)
            {
                return;
            }

            mActivity.RunOnUiThread(() =>
            {
                // Acts only when the requested state differs, for the same reason as in
                // SetRadioButtonChecked. Afterwards the group's checked ID is stored as the
                // previous selection, so a later ReverseRadioButton returns to this state.
                if (enable != rbValveMODE1.Checked)
                {
                    isActNotWork = true;
                    rbValveMODE1.Checked = enable;
                    prevCheckedButtonId = CurrentRadioGroupCheckedButtonID;                    
                }
            });
        }

        /// <summary>
        /// 設定 auto injection 2 button 狀態
        /// </summary>
        public void SetRadioButtonAuto2Enable(bool enable)
        {
            if (mActivity == null || rbValveMODE2 == null)
            {
                return;
            }

            mActivity.RunOnUiThread(() =>
            {
                // Same as SetRadioButtonAuto1Enable, for mode 2.
                if (enable != rbValveMODE2.Checked)
                {
                    isActNotWork = true;
                    rbValveMODE2.Checked = enable;
                    prevCheckedButtonId = CurrentRadioGroupCheckedButtonID;                    
                }                
            });
        }

        /// <summary>
        /// 設定 auto injection 3 button 狀態
        /// </summary>
        public void SetRadioButtonAuto3Enable(bool enable)
        {
            if (mActivity == null || rbValveMODE3 == null)
            {
                return;
            }

            mActivity.RunOnUiThread(() =>
            {
                // Same as SetRadioButtonAuto1Enable, for mode 3.
                if (enable != rbValveMODE3.Checked)
                {
                    isActNotWork = true;
                    rbValveMODE3.Checked = enable;
                    prevCheckedButtonId = CurrentRadioGroupCheckedButtonID;                    
                }
            });
        }

        /// <summary>
        /// 初始化 RadioButtons List 裡面的所有 RadioButton，
        /// 將每一個 RadioButton 的 Checked 設為 false。
        /// 僅用於初始化。
        /// </summary>
        protected void InitRadioButtons()
        {
            // 把每一個 RadioButton 的按下狀態取消。
            foreach (RadioButton btn in RadioButtonList.Values)
            {
                // Each uncheck raises CheckedChange with IsChecked false, which sends nothing and
                // only clears isActNotWork.
                if (btn != null)
                {
                    btn.Checked = false;
                }
            }
            // rgGroup is used without a null check, so this must run only after InitView;
            // OnHiddenChanged guarantees that through isInited.
            rgGroup.ClearCheck();
            prevCheckedButtonId = -1;
        }

        /// <summary>
        /// 當 Fragment 被切換的時候，該 Function 會被呼叫
        /// </summary>
        public override void OnHiddenChanged(bool hidden)
        {
            base.OnHiddenChanged(hidden);

            // Fragment 被切換到後台
            if (isInited && hidden)
            {                                
                // Leaving the screen puts the valve into the NA mode, so no mode stays active
                // while another fragment is shown.
                StateMachine.DataModel.ValveMode = ValveMode.NA;
                StateMachine.Instance.SendMessage(StateMachineStatus.ChangeValveMode);
            }

            // Fragment 回到前台
            if(isInited && !hidden)
            {                
                // Returning clears the buttons instead of restoring the last mode, because NA was
                // sent on hide.
                InitRadioButtons();
            }
        }
    }

}
