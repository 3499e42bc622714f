using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using CaldaRel.Data;

namespace DranoLix
{
    /// <summary>
    /// Replays the saved 0–100 log (S0_100.bin) on a TeeChart, with time on X and RPM, VSS and TPS
    /// each scaled to 0–100%. Twin of Zero24HundredSubFragment, whose layout it shares.
    /// </summary>
    public class Zero2HundredSubFragment : Fragment
    {
        private const string LogFileName = "S0_100.bin";
        private const string ChartTitle = "0 - 100 LOG";

        private List<float> timeXValues = new List<float>();
        private List<float> rpmYValues = new List<float>();
        private List<float> vssYValues = new List<float>();
        private List<float> tpsYValues = new List<float>();

        private View view;
        private MainActivity mActivity;

        private Button btnBack;
        private ToggleButton btnRunChart;
        private Button btnPrevious;
        private Button btnNext;

        private TeeChartPlayer tChartPlayer;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            mActivity = (MainActivity)Activity;
            // OpenRead throws if the file is missing, so this screen should only open once the log
            // exists.
            ReadAssetsDB(LogFileName);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            InitView(inflater, container);
            SetComponentListener();

            return view;
        }

        public override void OnHiddenChanged(bool hidden)
        {
            base.OnHiddenChanged(hidden);

            if (hidden)
            {
                if (btnRunChart != null)
                {
                    btnRunChart.Checked = false;
                }

                if (tChartPlayer != null)
                {
                    tChartPlayer.Stop();
                }
            }
            else if (tChartPlayer != null)
            {
                // Reloads on every show so the latest exported run is displayed; the player keeps
                // the lists given to it by Init.
                ReadAssetsDB(LogFileName);
                tChartPlayer.setText(ChartTitle);
                tChartPlayer.reload();
            }
        }

        /// <summary>
        /// Records of 14 bytes, little endian: ushort timer, then RPM, VSS and TPS as floats. The
        /// timer is accumulated from differences, adding 65536 when it wraps.
        /// </summary>
        private void ReadAssetsDB(string fileName)
        {
            string filePath = Android.OS.Environment.ExternalStorageDirectory.AbsolutePath + "/IPE_DB/" + fileName;

            timeXValues.Clear();
            rpmYValues.Clear();
            vssYValues.Clear();
            tpsYValues.Clear();

            using (FileStream stream = System.IO.File.OpenRead(filePath))
            using (MemoryStream realStream = new MemoryStream())
            {
                stream.CopyTo(realStream);
                int count = (int)(realStream.Length / 14);
                ByteBufferReader byteData = new ByteBufferReader(realStream, ByteOrder.LITTLE_EBDIAN);
                realStream.Position = 0;

                ushort lastTime = 0;
                ushort currentTime = 0;
                for (int i = 0; i < count; ++i)
                {
                    ushort readTimeValue = byteData.ReadUInt16();
                    if (i > 0)
                    {
                        currentTime += (ushort)(readTimeValue < lastTime ? (readTimeValue - lastTime) + 65536 : readTimeValue - lastTime);
                    }
                    lastTime = readTimeValue;

                    timeXValues.Add(currentTime);
                    rpmYValues.Add(byteData.ReadSingle());
                    vssYValues.Add(byteData.ReadSingle());
                    tpsYValues.Add(byteData.ReadSingle());
                }
            }

            ConvertValue2Percentage(rpmYValues);
            ConvertValue2Percentage(vssYValues);
            ConvertValue2Percentage(tpsYValues);
            System.Console.WriteLine(fileName + " DB Init Okay.");
        }

        /// <summary>
        /// 轉換 最小值 ~ 最大值 這個區間成 0 ~ 100 %；全部相同時為 0。
        /// </summary>
        private void ConvertValue2Percentage(List<float> values)
        {
            // Min() and Max() throw on an empty list, so an empty log file is left unscaled.
            if (values.Count == 0)
            {
                return;
            }
            float min = values.Min();
            float max = values.Max();
            for (int i = 0; i < values.Count; ++i)
            {
                values[i] = max == min ? 0 : (float)(System.Math.Abs(values[i] - min) / (max - min) * 100);
            }
        }

        private void SetComponentListener()
        {
            btnBack.Click += (a, b) =>
            {
                StateMachine.UIModel.SwitchFragment(StateMachine.UIModel.FragmentTable["zero2HundredFragment"], "zero2HundredFragment");
            };

            btnRunChart.CheckedChange += (s, e) =>
            {
                btnRunChart.Text = e.IsChecked ? "STOP" : "RUN";
            };

            // The player's Enabled flag is its running state: pause if running, else start when
            // the toggle is now checked.
            btnRunChart.Click += (s, e) =>
            {
                if (tChartPlayer.Enabled)
                {
                    tChartPlayer.Pause();
                }
                else if (btnRunChart.Checked)
                {
                    tChartPlayer.Start();
                }
            };

            btnPrevious.Click += (a, b) =>
            {
                tChartPlayer.Chart.Page.Previous();
            };

            btnNext.Click += (a, b) =>
            {
                tChartPlayer.Chart.Page.Next();
            };
        }

        private void InitView(LayoutInflater inflater, ViewGroup container)
        {
            view = inflater.Inflate(Resource.Layout.Zero24HundredSubFragmentUi, container, false);

            btnBack = (Button)view.FindViewById(Resource.Id.btnBack);
            btnRunChart = (ToggleButton)view.FindViewById(Resource.Id.btnRunChart);
            btnNext = (Button)view.FindViewById(Resource.Id.btnNext);
            btnPrevious = (Button)view.FindViewById(Resource.Id.btnPrevious);

            tChartPlayer = new TeeChartPlayer(mActivity);
            tChartPlayer.Init(timeXValues, rpmYValues, vssYValues, tpsYValues);
            tChartPlayer.setText(ChartTitle);

            ViewGroup chartContainer = (ViewGroup)view.FindViewById(Resource.Id.tChartContainer);
            chartContainer.AddView(tChartPlayer.Chart, new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));
        }
    }
}
