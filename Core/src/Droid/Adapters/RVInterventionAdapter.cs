/*
 * Shows a truck's interventions in a RecyclerView. CreateHolder inflates one RVItemIntervention
 * row per holder, and the holder finds its four text views once. Each OnBindViewHolder then copies
 * the Intervention at that position into those views, so a recycled row is fully overwritten.
 */
using System.Collections.Generic;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Core.Model;
using Ralrarex.Droid.Widgets;

namespace Droid.Adapters
{
    /// <summary>
    /// The registered interventions of a truck: date, parts, service and notes.
    /// </summary>
    public class RVInterventionAdapter : RVBaseAdapter<Intervention, RVInterventionAdapter.ViewHolder>
    {
        public RVInterventionAdapter(IList<Intervention> dataSource)
            : base(dataSource) { }

        public class ViewHolder : RecyclerView.ViewHolder
        {
            private TextView Date { get; set; }
            private TextView Parts { get; set; }
            private TextView Service { get; set; }
            private TextView Notes { get; set; }

            /// <summary>
            /// The layout must contain all four ids. FindViewById returns null for a missing one,
            /// and Bind then fails on that null view.
            /// </summary>
            public ViewHolder(View view) : base(view)
            {
                Date = view.FindViewById<TextView>(Resource.Id.intervention_date);
                Parts = view.FindViewById<TextView>(Resource.Id.intervention_parts);
                Service = view.FindViewById<TextView>(Resource.Id.intervention_service);
                Notes = view.FindViewById<TextView>(Resource.Id.intervention_notes);
            }

            public void Bind(Intervention item)
            {
                // ToShortDateString follows the current culture, so the order of day and month
                // depends on that setting.
                Date.Text = item.Date.ToShortDateString();
                Parts.Text = item.Parts;
                Service.Text = item.ServiceName;
                Notes.Text = item.Notes;
            }
        }

        public override ViewHolder CreateHolder(ViewGroup parent, int viewType)
        {
            // Passing parent with attachToRoot false gives the row its layout parameters from the
            // parent, and RecyclerView attaches the view itself.
            View v = LayoutInflater.FromContext(parent.Context).Inflate(Resource.Layout.RVItemIntervention, parent, false);
            return new ViewHolder(v);
        }

        public override void OnBindViewHolder(ViewHolder holder, int position)
        {
            holder.Bind(DataSource[position]);
        }
    }
}
