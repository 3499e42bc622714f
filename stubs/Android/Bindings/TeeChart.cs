// Stand-in for Steema TeeChart for Xamarin.Android (Steema.TeeChart), which no registry serves: a chart view
// holding its series and header text; a circular gauge keeps its scale and values. Nothing is drawn.
using System.Collections.Generic;
using Android.Content;

namespace Steema.TeeChart
{
    public class TChart : global::Android.Views.View
    {
        public TChart(Context context) : base(context) { }

        public SeriesCollection Series { get; } = new SeriesCollection();

        public Header Header { get; } = new Header();

        public Page Page { get; } = new Page();

        public TChart Chart => this;
    }

    public class SeriesCollection : List<Styles.Series>
    {
        public new void Add(Styles.Series s) { base.Add(s); }
    }

    public class Header
    {
        public string Text { get; set; }
    }

    public class Page
    {
        public int Current { get; private set; } = 1;

        public void Next() { Current++; }

        public void Previous() { if (Current > 1) Current--; }
    }
}

namespace Steema.TeeChart.Styles
{
    public abstract class Series
    {
        public List<double> YValues { get; } = new List<double>();

        public void Add(double value) { YValues.Add(value); }

        public void Clear() { YValues.Clear(); }
    }

    /// <summary> A line series: its points, in the order added. </summary>
    public class Line : Series
    {
        public Line(TChart chart) { chart.Series.Add(this); }

        public string Title { get; set; }

        public List<double> XValues { get; } = new List<double>();

        public void Add(double x, double y) { XValues.Add(x); YValues.Add(y); }

        public new void Clear() { XValues.Clear(); base.Clear(); }
    }

    public class Axis
    {
        public double Increment { get; set; }
    }

    public class CircularGauge : Series
    {
        public double Minimum { get; set; }

        public double Maximum { get; set; }

        public double Value { get; set; }

        public Axis Axis { get; } = new Axis();
    }
}

namespace Steema.TeeChart.Drawing
{
    internal static class Imported { }
}
