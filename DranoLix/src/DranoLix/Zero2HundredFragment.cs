/*
 * Drives the 0–100 timing screen. Checking Start sends Timer_0To100 to the StateMachine, clears
 * DataModel's LV data and disables the Display button. Unchecking sends StopLvDataCollection and
 * then ExportZero2HundredDB, clears the data again, and enables Display only if S0_100.bin exists
 * under IPE_DB in external storage. Display switches to zero2HundredSubFragment via UIModel.
 * SetTimeText and OffStartButton let other code update the screen by posting to the UI thread, and
 * IsTimerRunning tracks the toggle.
 */
using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Java.Lang;
using Java.Util;
using tw.icm.com.AndroidOS.UI;
using System.IO;
using Java.IO;

namespace DranoLix
{
    public class Zero2HundredFragment : Fragment
    {
        public delegate void UIUpdateHandler();
        public UIUpdateHandler UpdateTimerValue = null;

        private View view;
        private Context mContext;        
        private MainActivity mActivity;

        // Zero2Hundred Fragment
        private AutoResizeTextView tvTime;
        private ToggleButton btnStart;
        private Button btnDisplayChart;


        private Android.Graphics.Typeface typeDigital7;
        /// <summary>
        /// Shared across instances; set in OnResume and read by GetInstance.
        /// </summary>
        private static Fragment instance;
        private Zero2HundredSubFragment subFragment;

        /// <summary>
        /// True from a Start check until the following uncheck.
        /// </summary>
        public bool IsTimerRunning = false;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);            
            mContext = Activity;
            mActivity = (MainActivity)Activity;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            InitView(inflater, container);
            SetComponentListener();

            // EnableDisplayChartButton starts true and is never changed here, so Display is made
            // visible; its Enabled state is then set from the file check.
            if (EnableDisplayChartButton)
            {
                btnDisplayChart.Enabled = true;
                btnDisplayChart.Visibility = ViewStates.Visible; ;
            }
            else
            {
                btnDisplayChart.Enabled = false;
                btnDisplayChart.Visibility = ViewStates.Invisible;
            } 
 
            SetDisplayChartButton();

            return view;
        }

        public override void OnResume()
        {
            base.OnResume();
            instance = this;
        }

        public override void OnHiddenChanged(bool hidden)
        {
            base.OnHiddenChanged(hidden);

            // Called on both hide and show, so the Display button follows whether the export file
            // exists.
            SetDisplayChartButton();
        }

        public void SetComponentListener()
        {
            btnStart.CheckedChange += new EventHandler<CompoundButton.CheckedChangeEventArgs>(BtnStart_CheckedChange);
            btnDisplayChart.Click += new EventHandler(BtnDisplayChart_Click);
        }

        private void BtnDisplayChart_Click(object sender, EventArgs e)
        {
            StateMachine.UIModel.SwitchFragment(StateMachine.UIModel.FragmentTable["zero2HundredSubFragment"], "zero2HundredSubFragment");
        }

        /// <summary>
        /// Runs for code changes as well as taps, so OffStartButton releasing the toggle triggers
        /// the same export.
        /// </summary>
        private void BtnStart_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            if (e.IsChecked)
            {
                tvTime.Text = "00.00";
                btnStart.Text = "STOP";
                // start TImer
                StateMachine.Instance.SendMessage(StateMachineStatus.Timer_0To100);

                #region 清除既有資料以免重複存取
                // Clears previous samples first and blocks Display while a run is in progress.
                StateMachine.DataModel.ClearLvDatas();
                // 做完特定動作後取消下載按鈕
                SetDisplayChartButton(false);
                #endregion
                IsTimerRunning = true;
            }
            else
            {
                btnStart.Text = "START";

                // 開始停止量測
                StateMachine.Instance.SendMessage(StateMachineStatus.StopLvDataCollection);
                // 輸出檔案
                StateMachine.Instance.SendMessage(StateMachineStatus.ExportZero2HundredDB);

                #region 清除既有資料以免重複存取
                // Runs after the stop and export messages; Display is then enabled according to
                // whether S0_100.bin exists.
                StateMachine.DataModel.ClearLvDatas();
                // 依檔案是否存在設定 Display 按鈕
                SetDisplayChartButton();
                #endregion
                IsTimerRunning = false;
            }
        }

        public void OffStartButton()
        {
            if (mActivity != null)
            {
                // Unchecking raises BtnStart_CheckedChange, which sends the stop and export
                // messages.
                mActivity.RunOnUiThread(() =>
                    {
                        if (btnStart != null)
                        {
                            btnStart.Checked = false;
                        }
                    });
            }
        }

        public void SetTimeText(string text)
        {
            // Relies on mActivity from OnCreate; the text change is posted, so this may be called
            // off the UI thread.
            mActivity.RunOnUiThread(() =>
            {
                if (tvTime != null)
                {
                    tvTime.Text = text;
                }
            });
        }

        public static Fragment GetInstance()
        {
            return instance;
        }

        private void SwitchContent(Fragment from, Fragment to)
        {
            // Does nothing when the target is already recorded; otherwise it hides the source and
            // adds or shows the target in frameLayout.
            if (instance != to)
            {
                instance = to;
                var transaction = FragmentManager.BeginTransaction();
                if (!to.IsAdded)
                {
                    // Hide the current fragment. Add the new one.
                    transaction.Hide(from).Add(Resource.Id.frameLayout, to).Commit();
                }
                else
                {
                    // Hide the current fragment. Show the requested one.
                    transaction.Hide(from).Show(to).Commit();
                }
            }
            // Whatever branch ran, instance ends up pointing at this fragment.
            instance = this;
        }

        private void InitView(LayoutInflater inflater, ViewGroup container)
        {
            view = inflater.Inflate(Resource.Layout.Zero2HundredFragmentSubUi, container, false);

            // Zero2Hundred Fragment             
            tvTime = (AutoResizeTextView)view.FindViewById(Resource.Id.textViewTime);
            btnStart = (ToggleButton)view.FindViewById(Resource.Id.btnStart);
            btnDisplayChart = (Button)view.FindViewById(Resource.Id.btnDisplayChart);
        }

        /// <summary>
        /// 判斷 DB 有沒有建立過，有建立過則設為 true 反之為 false
        /// </summary>
        public void SetDisplayChartButton()
        {
            string basePath = Android.OS.Environment.ExternalStorageDirectory.AbsolutePath + "/IPE_DB";
            string file = basePath + "/S0_100.bin";
            // Only existence is tested, so even an empty file enables Display.
            Java.IO.File DB = new Java.IO.File(file);

            SetDisplayChartButton(DB.Exists());
        }

        /// <summary>
        /// 設定是否能按 Display 的按鈕
        /// </summary>
        public void SetDisplayChartButton(bool enable)
        {
            if (mActivity != null)
            {
                // Runs immediately when on the UI thread and is posted otherwise.
                mActivity.RunOnUiThread(() =>
                {
                    if (btnDisplayChart != null)
                    {
                        btnDisplayChart.Enabled = enable;
                    }
                });
            }
        }
        /// <summary>
        /// Read only in OnCreateView.
        /// </summary>
        private bool EnableDisplayChartButton = true;
    }
}
