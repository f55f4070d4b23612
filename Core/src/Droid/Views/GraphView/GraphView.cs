/*
 * Draws a bar chart from nested LinearLayouts and is built through the Builder, since the
 * constructor is private. Each item becomes an equal-width column whose spacer and bar heights are
 * split by layout weights.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using Core;
using Core.Graph;
using Splat;

namespace Droid.Views.GraphView
{
    /// <summary>
    /// A bar chart: one column per item, its bar as high as the item's share of the largest value,
    /// its label under it.
    /// </summary>
    public class GraphView : LinearLayout
    {
        GraphView(Context context) : base(context)
        {
            Orientation = Orientation.Horizontal;
        }

        void SetData(GraphData data)
        {
            // Null data or a null item list leaves the view empty.
            if (data?.Items == null)
                return;
            foreach (var item in data.Items)
            {
                var column = new LinearLayout(Context) { Orientation = Orientation.Vertical };
                // The spacer on top takes MaxValue minus the value as its weight and the bar takes
                // the value. With MaxValue 10 and a value of 4, the bar fills 4/10 of the column's
                // weighted height.
                column.AddView(new View(Context), new LayoutParams(LayoutParams.MatchParent, 0, data.MaxValue - item.Value));
                var bar = new View(Context);
                bar.SetBackgroundColor(Colors.Yellow.ToNative());
                column.AddView(bar, new LayoutParams(LayoutParams.MatchParent, 0, item.Value));
                column.AddView(new TextView(Context) { Text = item.Label });
                // A width of 0 with weight 1 gives every column the same share of the row.
                AddView(column, new LayoutParams(0, LayoutParams.MatchParent, 1));
            }
        }

        public class Builder
        {
            readonly GraphView _view;

            public Builder(Context context)
            {
                _view = new GraphView(context);
            }

            public Builder SetData(GraphData data)
            {
                _view.SetData(data);
                return this;
            }

            public GraphView Create() => _view;
        }
    }
}
