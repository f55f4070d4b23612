using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CORE.Extensions;
using CORE.Model;

namespace CORE
{
    /// <summary>
    /// The pump curves of the graphics tab, flow in l/h and head in m: the model's min and max
    /// curves, nine constant-pressure, nine proportional-pressure and seven automatic lines.
    /// Placeholder data: the repository holds no measured curves, so they are drawn from the model's
    /// maximum head (4, 6 or 7 m) and a 3500 l/h maximum flow.
    /// </summary>
    public static class Chart
    {
        const double MaxFlow = 3500;

        public static Plot Plot { get; } = new Plot();

        public static Task InitGraph(EModel model) => Task.Run(() =>
        {
            double max = model == EModel.ES40HL ? 4 : model == EModel.ES70HL ? 7 : 6;
            Plot.Clear();
            Plot.SetXMax(MaxFlow);
            Plot.SetYMax(max);
            Plot.AddSeries(Curve("Max", max, MaxFlow), Series.Type.Max);
            Plot.AddSeries(Curve("Min", max * .2, MaxFlow * .45), Series.Type.Min);
            for (int i = 1; i <= 9; i++)
            {
                double head = max * i / 10, flow = MaxFlow * Math.Sqrt(1 - head / max);
                Plot.AddSeries(Line(Utils.Chart.Constant[i - 1], head, head, flow), Series.Type.Const);
                Plot.AddSeries(Line(Utils.Chart.Proportional[i - 1], head / 2, head, flow), Series.Type.Prop);
                if (i > 2) Plot.AddSeries(Line("A" + (i - 2), head * .7, head, flow), Series.Type.Auto);
            }
        });

        /// <summary>
        /// Leaves in SeriesList the curves of the type's mode and gives the type's curve number.
        /// </summary>
        public static int HighlightStaticCurve(PumpModeChartType type)
        {
            var category = type.GetChart();
            Plot.SeriesList.Clear();
            Plot.SeriesList.AddRange(category == PumpModeChartCategory.Constant ? Plot.SeriesConstant
                : category == PumpModeChartCategory.Proportional ? Plot.SeriesProportional
                : category == PumpModeChartCategory.Automatic ? Plot.SeriesAutomatic : new List<Series>());
            return type.GetSelectedCurve();
        }

        /// <summary>
        /// The pump curve H = head * (1 - (Q / flow)^2), at the max curve's flows up to its own: the MinMax band
        /// pairs Min and Max points by index.
        /// </summary>
        static Series Curve(string name, double head, double flow)
        {
            var flows = Enumerable.Range(0, 11).Select(i => MaxFlow * i / 10).Where(q => q <= flow).ToList();
            return new Series(flows, flows.Select(q => head * (1 - q * q / (flow * flow))).ToList(), name);
        }

        static Series Line(string name, double head0, double head1, double flow) => Points(name, flow, q => head0 + (head1 - head0) * q / flow);

        static Series Points(string name, double flow, Func<double, double> head)
        {
            var flows = Enumerable.Range(0, 11).Select(i => flow * i / 10).ToList();
            return new Series(flows, flows.Select(head).ToList(), name);
        }
    }
}
