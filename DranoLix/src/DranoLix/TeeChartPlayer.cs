using System.Collections.Generic;
using System.Threading;
using Android.App;
using Steema.TeeChart;
using Steema.TeeChart.Styles;

namespace DranoLix
{
    /// <summary>
    /// Replays a recorded run on a TeeChart: one line each for RPM, VSS and TPS over time, drawn a
    /// point per tick while playing.
    /// </summary>
    public class TeeChartPlayer
    {
        private const int TickMilliseconds = 50;
        private Activity mActivity;
        private TChart chart;
        private Line rpmLine, vssLine, tpsLine;
        private List<float> timeXValues, rpmYValues, vssYValues, tpsYValues;
        private Timer timer;
        private int playIndex;

        public TeeChartPlayer(Activity activity)
        {
            mActivity = activity;
            chart = new TChart(activity);
            rpmLine = new Line(chart.Chart) { Title = "RPM" };
            vssLine = new Line(chart.Chart) { Title = "VSS" };
            tpsLine = new Line(chart.Chart) { Title = "TPS" };
        }

        public TChart Chart
        {
            get { return chart; }
        }

        /// <summary>
        /// True while playing.
        /// </summary>
        public bool Enabled
        {
            get { return timer != null; }
        }

        /// <summary>
        /// Keeps the lists themselves, so refilled lists are played after reload().
        /// </summary>
        public void Init(List<float> timeX, List<float> rpmY, List<float> vssY, List<float> tpsY)
        {
            timeXValues = timeX;
            rpmYValues = rpmY;
            vssYValues = vssY;
            tpsYValues = tpsY;
        }

        public void setText(string text)
        {
            chart.Header.Text = text;
        }

        /// <summary>
        /// Stops and clears the chart so the next Start plays from the first point.
        /// </summary>
        public void reload()
        {
            Stop();
            mActivity.RunOnUiThread(() =>
            {
                rpmLine.Clear();
                vssLine.Clear();
                tpsLine.Clear();
            });
        }

        /// <summary>
        /// Continues from where playing stopped; after the last point it stops by itself.
        /// </summary>
        public void Start()
        {
            if (timer != null || timeXValues == null) return;
            timer = new Timer(state => mActivity.RunOnUiThread(AddNextPoint), null, 0, TickMilliseconds);
        }

        public void Pause()
        {
            if (timer == null) return;
            timer.Dispose();
            timer = null;
        }

        public void Stop()
        {
            Pause();
            playIndex = 0;
        }

        private void AddNextPoint()
        {
            int i = playIndex;
            if (timer == null || i >= timeXValues.Count || i >= rpmYValues.Count || i >= vssYValues.Count || i >= tpsYValues.Count)
            {
                Pause();
                return;
            }
            rpmLine.Add(timeXValues[i], rpmYValues[i]);
            vssLine.Add(timeXValues[i], vssYValues[i]);
            tpsLine.Add(timeXValues[i], tpsYValues[i]);
            playIndex++;
        }
    }
}
