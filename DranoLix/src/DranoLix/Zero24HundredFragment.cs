/*
 * Runs the timed 0–400 measurement screen. Checking the Start toggle tells the StateMachine to
 * start the timer; unchecking it stops data collection and exports the log, and DataModel's LV
 * data is cleared in both cases. The Display button is usable only when S0_400.bin exists under
 * IPE_DB in external storage, and it opens zero24HundredSubFragment through
 * UIModel.SwitchFragment. Other code updates the screen through SetTimeText and OffStartButton,
 * which post to the UI thread, and IsTimerRunning mirrors the toggle. The static instance field
 * points to the most recently resumed object of this class.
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
    public class Zero24HundredFragment : Fragment
    {
        public delegate void UIUpdateHandler();
        public UIUpdateHandler UpdateTimerValue = null;

        private View view;
        private Context mContext;
        private MainActivity mActivity;

        // Zero24Hundred Fragment
        private AutoResizeTextView tvTime;        
        private ToggleButton btnStart;
        private Button btnDisplayChart;
        private Button btnRestore;         

        private Android.Graphics.Typeface typeDigital7;
        /// <summary>
        /// Static, so it is shared by every instance; OnResume sets it and GetInstance returns it.
        /// </summary>
        private static Fragment instance;
        private Zero2HundredSubFragment subFragment;

        /// <summary>
        /// Set by the Start toggle handler; true from a check until the next uncheck.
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


            // EnableDisplayChartButton is initialised to true and never reassigned in this class,
            // so the visible branch runs; SetDisplayChartButton then replaces Enabled with the
            // result of the file check.
            if (EnableDisplayChartButton) 
            {
                btnDisplayChart.Enabled = true;
                btnDisplayChart.Visibility = ViewStates.Visible;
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

            // Rechecks the log file whenever the fragment is hidden or shown, so coming back to
            // this screen after an export enables Display.
            SetDisplayChartButton();
        }

        public void SetComponentListener()
        {
            btnStart.CheckedChange += new EventHandler<CompoundButton.CheckedChangeEventArgs>(btnStart_CheckedChange);
            btnDisplayChart.Click += (a, b) =>
            {
                StateMachine.UIModel.SwitchFragment(StateMachine.UIModel.FragmentTable["zero24HundredSubFragment"],"zero24HundredSubFragment");
            };
        }
        
        /// <summary>
        /// Fires for user taps and for code changes such as OffStartButton alike, so an uncheck
        /// from code runs the full stop-and-export path.
        /// </summary>
        void btnStart_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            if (e.IsChecked)
            {
                tvTime.Text = "00.00";
                btnStart.Text = "STOP";
                // start TImer
                StateMachine.Instance.SendMessage(StateMachineStatus.TimerStart_0TO24);

                #region 清除既有資料以免重複存取
                // Drops old samples before the new run and disables the button, so the chart
                // cannot be opened until the run is stopped and the file is checked again.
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
                StateMachine.Instance.SendMessage(StateMachineStatus.ExportZero24HundredDB);

                #region 清除既有資料以免重複存取
                // The LV data is cleared again after the stop and export messages are sent; the
                // button is then enabled only if S0_400.bin exists.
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
                // Setting Checked to false raises btnStart_CheckedChange, which sends the stop and
                // export messages just as a tap would.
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
            // Relies on mActivity having been set in OnCreate. The text change is posted to the UI
            // thread, so this can be called from any thread.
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
            // Switching to the fragment already recorded does nothing. Otherwise a target not yet
            // added is added to frameLayout and an added one is shown; the source is hidden either
            // way.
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
            // Whichever branch ran, instance points back to this fragment afterwards, not to the
            // target.
            instance = this;
        }

        private void InitView(LayoutInflater inflater, ViewGroup container)
        {
            view = inflater.Inflate(Resource.Layout.Zero24HundredFragmentSubUi, container, false);

            // Zero24Hundred Fragment             
            tvTime = (AutoResizeTextView)view.FindViewById(Resource.Id.textViewTime);
            btnStart = (ToggleButton)view.FindViewById(Resource.Id.btnStart);
            btnDisplayChart = (Button)view.FindViewById(Resource.Id.btnDisplayChart);
            btnRestore = view.FindViewById<Button>(Resource.Id.btnRestore);


        }


        /// <summary>
        /// 判斷 DB 有沒有建立過，有建立過則設為 true 反之為 false
        /// </summary>
        public void SetDisplayChartButton()
        {          
            // Display is enabled exactly when this file exists; its size and contents are not
            // checked.
            string basePath = Android.OS.Environment.ExternalStorageDirectory.AbsolutePath + "/IPE_DB";
            string file = basePath + "/S0_400.bin";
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
                // RunOnUiThread runs the change at once when already on the UI thread, as in
                // OnCreateView, and posts it otherwise.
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
