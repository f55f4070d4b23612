/*
 * Describes a chart. Series holds one named set of X and Y values plus a kind that picks its
 * stroke and fill colours, and Plot files series by kind next to axis labels and limits. Point,
 * Min and Max each occupy a single slot that a later add replaces, while constant, proportional
 * and automatic series accumulate in SeriesList and in their own list. Colours are assigned only
 * when the kind is set, which AddSeries does before filing the series.
 */
using System.Collections.Generic;
using System.Drawing;
using CORE.Extensions;
using TUnit;

using static CORE.Series;

namespace CORE
{
    public class Series
    {
        /// <summary>
        /// Each kind selects a colour pair in SetType and a slot or list in Plot.AddSeries.
        /// </summary>
        public enum Type { Point, Min, Max, Const, Prop, Auto };

        public string Name { get; private set; }

        public List<double> X { get; private set; }
        public List<double> Y { get; private set; }

        private Color _color;
        public Color COLOR { get => _color; }

        private Color _fillColor;
        public Color FillColor { get => _fillColor; }

        private Type _type;
        public Type TYPE 
        {
            get => _type;
            // Colours are updated before the kind is stored. A new series reports Point, the first
            // kind, but keeps default colours until TYPE is assigned.
            set 
            {
                SetType(value);
                _type = value;
            }
        }

        private void SetType(Type type)
        {
            switch (type)
            {
                case Type.Min:
                case Type.Max:
                    // Min and Max share the blue pair, so they are told apart only by their slot
                    // in Plot.
                    _color = Colors.BlueGradientCenter;
                    _fillColor = Colors.BlueGradientEnd.WithAlpha(.1f);
                    return;
                case Type.Prop:
                    _color = Colors.GreenGradientCenter;
                    _fillColor = Colors.GreenGradientEnd.WithAlpha(.1f);
                    return;
                case Type.Const:
                    _color = Colors.OrangeGradientCenter;
                    _fillColor = Colors.OrangeGradientEnd.WithAlpha(.1f);
                    return;
                case Type.Auto:
                    _color = Colors.PurpleGradientCenter;
                    _fillColor = Colors.PurpleGradientEnd.WithAlpha(.1f);
                    return;
                // Point gets an opaque dark green stroke and a fill with zero alpha, so nothing is
                // filled under it.
                case Type.Point:
                    _color = Color.FromArgb(0, 100, 0);
                    _fillColor = Color.FromArgb(0, 0, 0, 0);
                    return;
            }
        }

        /// <summary>
        /// Stores the given list references as they are, so later changes by the caller show in the
        /// series. The kind is not set here.
        /// </summary>
        public Series(List<double> x, List<double> y, string name)
        {
            X = x;
            Y = y;
            Name = name;
        }
    }

    public class Plot
    {
        public double YMax { get; private set; }
        public double XMax { get; private set; }
        public double YMin { get; private set; }
        public double XMin { get; private set; }

        public string XLabel { get; private set; }
        public string YLabel { get; private set; }

        /// <summary>
        /// SeriesList has no setter, but the three per-kind lists can be replaced from outside.
        /// Clear empties whichever list instances are current at the time.
        /// </summary>
        public List<Series> SeriesList { get; } = new List<Series>();
        public List<Series> SeriesConstant { get; set; } = new List<Series>();
        public List<Series> SeriesProportional { get; set; } = new List<Series>();
        public List<Series> SeriesAutomatic { get; set; } = new List<Series>();

        public Series Point { get; private set; }
        public Series Min { get; private set; }
        public Series Max { get; private set; }

        /// <summary>
        /// Point, Min, Max, the labels and the limits are left as they are.
        /// </summary>
        public void Clear()
        {
            SeriesList.Clear();
            SeriesConstant.Clear();
            SeriesProportional.Clear();
            SeriesAutomatic.Clear();
        }

        /// <summary>
        /// Example: adding a series as Prop gives it the green pair and appends it to both
        /// SeriesList and SeriesProportional. Adding a second Max replaces the first.
        /// </summary>
        public void AddSeries(Series series, Type type)
        {
            series.TYPE = type;

            switch (type)
            {
                case Type.Point:
                    Point = series;
                    return;
                case Type.Min:
                    Min = series;
                    return;
                case Type.Max:
                    Max = series;
                    return;
                case Type.Const:
                    SeriesList.Add(series);
                    SeriesConstant.Add(series);
                    return;
                case Type.Prop:
                    SeriesList.Add(series);
                    SeriesProportional.Add(series);
                    return;
                case Type.Auto:
                    SeriesList.Add(series);
                    SeriesAutomatic.Add(series);
                    return;
            }
        }

        /// <summary>
        /// Removes only from SeriesList. A series held as Point, Min or Max is unaffected, and a
        /// constant, proportional or automatic one stays in its per-kind list.
        /// </summary>
        public void RemoveSeries(Series series)
        {
            SeriesList.Remove(series);
        }

        public void SetXLabel(string label)
        {
            XLabel = label;
        }

        public void SetYLabel(string label)
        {
            YLabel = label;
        }

        /// <summary>
        /// Limits and labels are stored without checks, so a minimum above its maximum is accepted.
        /// All limits start at zero.
        /// </summary>
        public void SetXMin(double val)
        {
            XMin = val;
        }

        public void SetXMax(double val)
        {
            XMax = val;
        }

        public void SetYMin(double val)
        {
            YMin = val;
        }

        public void SetYMax(double val)
        {
            YMax = val;
        }
    }
}
