/*
 * Lists DeviceWraper items by name in a RecyclerView, alternating the text colour from row to row.
 * It also lets callers swap in a fresh wrapper for a device that is already listed. The two
 * colours are converted to native values once, when the adapter is created, and chosen per row
 * from the bound position.
 */
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;
using CoreBluetooth;
using Splat;

namespace Droid.Adapters
{
    using Android.Support.V7.Widget;
    using Android.Views;
    using Android.Widget;

    using Ralrarex.Droid.Widgets;

    using Core;

    public class RVDeviceAdapter : RVBaseAdapter<DeviceWraper, RVDeviceAdapter.ViewHolder>
    {
        /// <summary>
        /// Resolved once per adapter instead of on every bind.
        /// </summary>
        private readonly Color _evenRowColor = Core.Colors.TextLight.ToNative();
        private readonly Color _oddRowColor = Core.Colors.Hint.ToNative();

        public RVDeviceAdapter(IList<DeviceWraper> dataSource)
            : base(dataSource.ToList()) { }

        public class ViewHolder : RecyclerView.ViewHolder
        {
            private TextView Text { get; set; }

            public ViewHolder(View view) : base(view)
            {
                InjectViews(view);
            }

            private void InjectViews(View view)
            {
                Text = view.FindViewById<TextView>(Resource.Id.text);
            }

            public void Bind(DeviceWraper item, Color color)
            {
                Text.Text = item.Name;
                Text.SetTextColor(color);
            }
        }

        public override ViewHolder CreateHolder(ViewGroup parent, int viewType)
        {
            View v = LayoutInflater.FromContext(parent.Context).Inflate(Resource.Layout.RVItemDevice, parent, false);
            return new ViewHolder(v);
        }

        public override void OnBindViewHolder(ViewHolder holder, int position)
        {
            // Even rows use _evenRowColor and odd rows use _oddRowColor; for example, rows 0 and 2 share a colour.
            holder.Bind(DataSource[position], position % 2 == 0 ? _evenRowColor:_oddRowColor);
        }

        private IList<DeviceWraper> Convert(IEnumerable<DeviceWraper> dataSource)
        {
            return dataSource.ToList();
        }

        /// <summary>
        /// Matches on Device.Id and stops at the first match, so only that one row is replaced and
        /// redrawn. A device with no match is not added, and no change is signalled.
        /// </summary>
        public void Replace(DeviceWraper device)
        {
            for (int i = 0; i < DataSource.Count; i++)
            {
                if (device.Device.Id == DataSource[i].Device.Id)
                {
                    DataSource[i] = device;
                    NotifyItemChanged(i);
                    return;
                }
            }
        }
    }
}
