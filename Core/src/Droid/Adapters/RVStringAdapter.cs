/*
 * Shows Item labels one per row and marks as selected the rows whose positions appear in Selected.
 */
using System.Collections.Generic;
using System.Linq;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Core.Model;
using Ralrarex.Droid.Widgets;

namespace Droid.Adpaters
{
    /// <summary>
    /// A list of labels (the menu bar's top list and the language list); the selected rows are marked.
    /// </summary>
    public class RVStringAdapter : RVBaseAdapter<Item, RVStringAdapter.ViewHolder>
    {
        public RVStringAdapter(IList<Item> dataSource)
            : base(dataSource.ToList()) { }

        /// <summary>
        /// Holds positions, not items. An empty array marks nothing, and setting the property does
        /// not redraw any row by itself.
        /// </summary>
        public int[] Selected { get; set; } = new int[0];

        public class ViewHolder : RecyclerView.ViewHolder
        {
            private TextView Text { get; set; }

            public ViewHolder(View view) : base(view)
            {
                Text = view.FindViewById<TextView>(Resource.Id.text);
            }

            public void Bind(Item item, bool selected)
            {
                Text.Text = item.Label;
                // Setting Selected on the TextView switches its selected state, which the row's
                // state-based colors or background can show.
                Text.Selected = selected;
            }
        }

        public override ViewHolder CreateHolder(ViewGroup parent, int viewType)
        {
            return new ViewHolder(LayoutInflater.FromContext(parent.Context).Inflate(Resource.Layout.RVItemDevice, parent, false));
        }

        public override void OnBindViewHolder(ViewHolder holder, int position)
        {
            // Contains searches Selected linearly for each row that is bound.
            holder.Bind(DataSource[position], Selected.Contains(position));
        }
    }
}
