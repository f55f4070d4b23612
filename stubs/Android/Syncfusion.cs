// Stand-in of the Syncfusion chart for Xamarin.Android (Com.Syncfusion.Charts): the chart keeps its axes, series
// and points; nothing is drawn, and the screen names the series with their point counts and the selected one.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Com.Syncfusion.Charts.Enums;

namespace Com.Syncfusion.Charts.Enums
{
    public enum ChartDock { Bottom }
    public enum Visibility { Gone = 1 }
    public enum ChartLegendIcon { Rectangle = 1 }
    public enum NumericalPadding { Round = 3 }
}

namespace Com.Syncfusion.Charts
{
    public class SfChart : Android.Widget.FrameLayout
    {
        public SfChart(Context context) : base(context) { }

        public ChartLegend Legend { get; } = new ChartLegend();
        public ChartAxis PrimaryAxis { get; set; }
        public ChartAxis SecondaryAxis { get; set; }
        public ChartSeriesCollection Series { get; } = new ChartSeriesCollection();
        public event EventHandler<SelectionChangedEventArgs> SelectionChanged;

        internal string Describe()
        {
            string Range(ChartAxis axis) => axis is NumericalAxis n ? string.Format(CultureInfo.InvariantCulture, "{0:0.##}..{1:0.##}", n.Minimum, n.Maximum) : "?";
            var series = Series.Select(s => (s.Label ?? s.GetType().Name) + $"({s.Points})" + (s.StrokeWidth >= 4 && s is LineSeries ? "*" : ""));
            return $"x={Range(PrimaryAxis)} y={Range(SecondaryAxis)} series: " + string.Join(" ", series);
        }

        public class SelectionChangedEventArgs : EventArgs
        {
            /// <summary>
            /// Has no setter, so it stays null in this stub; the real chart's event arguments carry
            /// the selection event.
            /// </summary>
            public ChartSelectionEvent P1 { get; }
        }
    }

    public class ChartSelectionEvent : Java.Lang.Object
    {
        public ChartSeries SelectedSeries { get; }
    }

    public class ChartLegend : Java.Lang.Object
    {
        public ChartDock DockPosition { get; set; }
        public Enums.Visibility Visibility { get; set; }
        public bool ToggleSeriesVisibility { get; set; }
    }

    public class ChartAxisLabelStyle : Java.Lang.Object
    {
        public float TextSize { get; set; }
    }

    public class ChartAxis : Java.Lang.Object
    {
        public ChartAxisLabelStyle LabelStyle { get; } = new ChartAxisLabelStyle();
    }

    public class NumericalAxis : ChartAxis
    {
        public double Minimum { get; set; }
        public double Maximum { get; set; }
        public double Interval { get; set; }
        public NumericalPadding RangePadding { get; set; }
    }

    public class ChartSeriesCollection : List<ChartSeries>
    {
    }

    public class ChartDataMarker : Java.Lang.Object
    {
        public bool ShowMarker { get; set; }
        public int MarkerColor { get; set; }
        public int MarkerStrokeColor { get; set; }
        public double MarkerWidth { get; set; }
        public double MarkerHeight { get; set; }
        public double MarkerStrokeWidth { get; set; }
    }

    public abstract class ChartSeries : Java.Lang.Object
    {
        public string Label { get; set; }
        public Java.Lang.IIterable DataSource { get; set; }
        public ChartLegendIcon LegendIcon { get; set; }
        public bool TooltipEnabled { get; set; }
        public bool AnimationEnabled { get; set; }
        public bool DataPointSelectionEnabled { get; set; }
        public float StrokeWidth { get; set; }
        public Color Color { get; set; }
        public Color StrokeColor { get; set; }
        public ChartDataMarker DataMarker { get; } = new ChartDataMarker();
        internal int Points => DataSource?.Cast<object>().Count() ?? 0;
    }

    public class LineSeries : ChartSeries { }
    public class AreaSeries : ChartSeries { }
    public class RangeAreaSeries : ChartSeries { }
    public class BubbleSeries : ChartSeries { }

    public class ChartDataPoint : Java.Lang.Object
    {
        public ChartDataPoint(double x, double y) { XValue = x; YValue = y; }
        /// <summary>
        /// The third value, the bubble size, is dropped here; the real data point keeps it for
        /// bubble series.
        /// </summary>
        public ChartDataPoint(double x, double y, double z) : this(x, y) { }
        public double XValue { get; }
        public double YValue { get; }
    }

    public class ObservableArrayList : Java.Util.ArrayList
    {
    }
}
