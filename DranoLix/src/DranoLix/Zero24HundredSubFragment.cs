/*
 * Charts the 0–400 log. ReadAssetsDB parses the binary file S0_400.bin from IPE_DB in external
 * storage into a time list plus RPM, VSS and TPS lists, and rescales the last three to 0–100.
 * OnCreate reads the file before InitView hands these same four list objects to
 * TeeChartPlayer.Init; each time the fragment is shown again, the lists are refilled in place and
 * the player is reloaded. The Run toggle pauses or starts playback, Previous and Next page through
 * the chart, and Back switches to zero24HundredFragment. Hiding the fragment unchecks Run and
 * stops the player.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Java.Lang;
using Java.Util;
using Java.IO;
using tw.icm.com.AndroidOS.UI;
using System.IO;
using Android.Graphics;

using CaldaRel.Data;
using Android.Hardware.Camera2;

namespace DranoLix
{
    public class Zero24HundredSubFragment : Fragment
    {
        /// <summary>
        /// These four lists are never replaced, only cleared and refilled, because
        /// TeeChartPlayer.Init receives these exact objects once in InitView.
        /// </summary>
        private List<float> timeXValues = new List<float>();
        private List<float> rpmYValues = new List<float>();
        private List<float> vssYValues = new List<float>();
        private List<float> tpsYValues = new List<float>();   

        private View view;
        private Context mContext;
        private MainActivity mActivity;

        // Zero24Hundred SubFragment
        private Button btnBack;
        /// <summary>
        /// Static, so all instances share it and it holds whichever button was inflated last.
        /// </summary>
        private static ToggleButton btnRunChart;
        private Button btnPrevious;
        private Button btnNext;
        private Android.App.Fragment instance;
        private Zero24HundredFragment zeroFragment;

        private TeeChartPlayer tChartPlayer;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            mContext = Activity;
            mActivity = (MainActivity)Activity;
            ReadAssetsDB("S0_400.bin");
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            InitView(inflater, container);
            SetComponentListener();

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

            if (hidden)
            {
                // Unchecking from code raises only CheckedChange, which resets the label to RUN;
                // the player is stopped directly below.
                if (btnRunChart != null)
                {
                    btnRunChart.Checked = false;
                }

                if (tChartPlayer != null)
                {
                    tChartPlayer.Stop();
                }
            }
            else
            {
                // tChartPlayer is null until InitView has run, so the first show after creation
                // uses the data already read in OnCreate.
                if (tChartPlayer != null)
                {
                    // Rereading picks up a log exported while this screen was hidden, before
                    // reload redraws the chart.
                    ReadAssetsDB("S0_400.bin");
                    tChartPlayer.setText("0 - 400 LOG");
                    tChartPlayer.reload();
                }
            }
        }

        private void SwitchContent(Fragment from, Fragment to)
        {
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
            instance = this;
        }

        private void btnRunChart_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            if (e.IsChecked)
            {
                btnRunChart.Text = "STOP";
            }
            else
            {
                btnRunChart.Text = "RUN";
            }
        }

        private void btnRunChart_Click(object sender, EventArgs e)
        {
            // A ToggleButton flips its checked state before Click fires, so the Checked test below
            // sees the new state. When the player reports Enabled, the click pauses it whatever
            // the toggle shows.
            if (tChartPlayer.Enabled)
            {
                tChartPlayer.Pause();
            }
            else
            {
                if (btnRunChart != null && btnRunChart.Checked)
                {
                    tChartPlayer.Start();
                }
            }
            
           
        }


        public void ReadAssetsDB(string fileName)
        {
                // If the file does not exist, File.OpenRead throws and the exception leaves this
                // method, including when it is called from OnCreate.
                string basePath = Android.OS.Environment.ExternalStorageDirectory.AbsolutePath + "/IPE_DB/";
                string filePath = basePath + fileName;


                // The lists are cleared before opening, so data from two files is never mixed.
                timeXValues.Clear();
                rpmYValues.Clear();
                vssYValues.Clear();
                tpsYValues.Clear();


                using (FileStream stream = System.IO.File.OpenRead(filePath))
                {
                    if (stream == null)
                    {
                        return;
                    }

                    using (MemoryStream realStream = new MemoryStream())
                    {
                        // Copying into memory lets the record count come from the full length
                        // before any parsing starts.
                        stream.CopyTo(realStream);

                        // 個數可以藉由 Stream 的總長度除以 sizeof(Zero24HundredPackage) 這個結構為每個 record 都是 14。
                        int count = (int)(realStream.Length / 14);

                        // 設定該 byte[] 以 enddian little 的型態儲存
                        ByteBufferReader byteData = new ByteBufferReader(realStream, ByteOrder.LITTLE_EBDIAN);
                        // CopyTo leaves the memory stream at its end, so the position must return
                        // to 0 before the reader takes the first record.
                        realStream.Position = 0;

                        // 每筆格式為：Timer, RPM, VSS, TPS
                        // Timer 以與前一筆的差值累加，數值回繞時補上 65536。
                        ushort lastTime = 0;
                        ushort currentTime = 0;
                        // count is rounded down, so trailing bytes shorter than a record, such as
                        // the last 3 of a 45-byte file, are never read.
                        for (int i = 0; i < count; ++i)
                        {
                            if (i == 0)
                            {
                                // The first stored timer value becomes the baseline, so the first
                                // point sits at time 0 and later points are offsets from it.
                                lastTime = byteData.ReadUInt16();
                                currentTime = 0;
                            }
                            else
                            {
                                ushort readTimeValue = byteData.ReadUInt16();
                                if (readTimeValue < lastTime)
                                {
                                    // Adding 65536 undoes the 16-bit wrap: a last value of 65530
                                    // followed by a read of 4 gives 4 − 65530 + 65536 = 10 ticks.
                                    int value = ((readTimeValue - lastTime) + 65535) + 1; ;
                                    currentTime += (ushort)value;
                                }
                                else
                                {
                                    int value = (readTimeValue - lastTime);
                                    // currentTime is itself a ushort, so the running total also
                                    // wraps modulo 65536 once it passes 65535.
                                    currentTime += (ushort)value;
                                }

                                lastTime = readTimeValue;
                            }

                            timeXValues.Add(currentTime);
                            // Field order within a record is fixed: the 2-byte timer is followed
                            // by three 4-byte floats for RPM, VSS and TPS, making up the 14 bytes
                            // used for count.
                            rpmYValues.Add(byteData.ReadSingle());
                            vssYValues.Add(byteData.ReadSingle());
                            tpsYValues.Add(byteData.ReadSingle());

                        }
                    }

                    // Min() and Max() throw on an empty list, so an empty log file is left unscaled.
                    ConvertValue2Percentage(ref rpmYValues);
                    ConvertValue2Percentage(ref vssYValues);
                    ConvertValue2Percentage(ref tpsYValues);
                }
                System.Console.WriteLine(fileName + " DB Init Okay.");           

        }


        /// <summary>
        /// 轉換 0 ~ 最大值 這個區間成 0 ~ 100 %
        /// </summary>
        public void ConvertValue2Percentage(ref List<float> values)
        {
            // Null or empty input is left untouched.
            if (values == null || values.Count == 0)
            {
                return;
            }

            // Min and max are taken once, before the loop, because the loop overwrites values in
            // place.
            float min = values.Min();
            float max = values.Max();
            for (int i = 0; i < values.Count; ++i)
            {
                // 以防 0 / 0
                if (max == min)
                {
                    // A constant series has max equal to min, so every point becomes 0 rather than
                    // causing a division by zero.
                    values[i] = (float)0;
                }
                else
                {
                    // Min-max scaling maps the smallest value to 0 and the largest to 100, so [2,
                    // 4, 6] becomes [0, 50, 100]. Every value is at least min, so Abs leaves it
                    // unchanged.
                    values[i] = (float)(System.Math.Abs(values[i] - min) / (max - min) * 100);
                }
            }
        }

        private void SetComponentListener()
        {
            btnBack.Click += (a, b) =>
                    {
                        StateMachine.UIModel.SwitchFragment(StateMachine.UIModel.FragmentTable["zero24HundredFragment"], "zero24HundredFragment");
                    };
            // Both Click and CheckedChange are attached: Click controls playback, while
            // CheckedChange only updates the label.
            btnRunChart.Click += new EventHandler(btnRunChart_Click);
            btnRunChart.CheckedChange += new EventHandler<CompoundButton.CheckedChangeEventArgs>(btnRunChart_CheckedChange);

            btnPrevious.Click += (a, b) =>
            {
                // Needs tChartPlayer from InitView; OnCreateView calls SetComponentListener after
                // InitView.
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

            // Zero24Hundred SubFragment 
            btnBack = (Button)view.FindViewById(Resource.Id.btnBack);
            btnRunChart = (ToggleButton)view.FindViewById(Resource.Id.btnRunChart);
            btnNext = (Button)view.FindViewById(Resource.Id.btnNext);
            btnPrevious = (Button)view.FindViewById(Resource.Id.btnPrevious);


            tChartPlayer = new TeeChartPlayer(mActivity);
            tChartPlayer.Init(timeXValues, rpmYValues, vssYValues, tpsYValues);
            tChartPlayer.setText("0 - 400 LOG");

            // The container parameter is reused to hold the chart host view from the layout, not
            // the parent passed in by the framework.
            container = (ViewGroup)view.FindViewById(Resource.Id.tChartContainer);
            // The chart fills its host in both directions.
            container.AddView(tChartPlayer.Chart, new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));
        }

    }
}
