/*
 * Binds a list of items to a RecyclerView and keeps the selected row positions in step with that
 * list. OnCreateViewHolder wires each holder's click to OnItemClick. OnItemClick updates the
 * selection and redraws every row, so OnBindViewHolder can set each view's Selected flag; it then
 * pushes the tapped item and its position to subscribers of WhenItemClick. The editing methods
 * change DataSource and shift or clear the stored positions before notifying the RecyclerView, so
 * a selected position keeps pointing at the same item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Android.Support.V7.Widget;
using Android.Views;

namespace Ralrarex.Droid.Widgets
{
    /// <summary>
    /// A RecyclerView adapter over a list of items: subclasses make and bind the holders; the adapter tells
    /// which row the user taps and marks the tapped rows selected.
    /// </summary>
    public abstract class RVBaseAdapter<TItem, TVH> : RecyclerView.Adapter where TVH : RecyclerView.ViewHolder
    {
        readonly Subject<ItemClickEventArgs> _itemClick = new Subject<ItemClickEventArgs>();
        List<int> _selectedRows = new List<int>();

        protected RVBaseAdapter(IList<TItem> dataSource)
        {
            // A null source becomes an empty list, so ItemCount and the editing methods never meet
            // null.
            DataSource = dataSource ?? new List<TItem>();
        }

        public IList<TItem> DataSource { get; }

        /// <summary>
        /// Whether a tap adds its row to the selected ones (a second tap unselects it) or selects it alone.
        /// </summary>
        public bool AllowMultipleRow { get; set; }

        public override int ItemCount => DataSource.Count;

        public abstract TVH CreateHolder(ViewGroup parent, int viewType);

        public abstract void OnBindViewHolder(TVH holder, int position);

        public IObservable<ItemClickEventArgs> WhenItemClick() => _itemClick.AsObservable();

        public sealed override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var holder = CreateHolder(parent, viewType);
            // AdapterPosition is read at click time, not when the holder is made, because a
            // recycled holder shows other rows; during an update it can be -1, which OnItemClick
            // ignores.
            holder.ItemView.Click += (sender, e) => OnItemClick(holder.AdapterPosition);
            return holder;
        }

        public sealed override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            holder.ItemView.Selected = _selectedRows.Contains(position);
            OnBindViewHolder((TVH)holder, position);
        }

        public void ClearAndReplace(IEnumerable<TItem> items)
        {
            // The items are copied before the Clear below, so passing DataSource itself, or a lazy
            // query over it, does not come back empty.
            var list = items.ToList();
            DataSource.Clear();
            foreach (var item in list)
                DataSource.Add(item);
            _selectedRows.Clear();
            NotifyDataSetChanged();
        }

        public void Clear()
        {
            DataSource.Clear();
            _selectedRows.Clear();
            NotifyDataSetChanged();
        }

        public void RemoveAt(int position)
        {
            DataSource.RemoveAt(position);
            // The removed row leaves the selection and the rows after it move up one; for example,
            // selected {1, 4} with row 1 removed gives {3}.
            _selectedRows = _selectedRows.Where(row => row != position).Select(row => row > position ? row - 1 : row).ToList();
            NotifyItemRemoved(position);
        }

        public void Add(TItem item, int position)
        {
            DataSource.Insert(position, item);
            // Rows at or after the insertion point move down one; for example, selected {2, 5}
            // with an insert at 2 gives {3, 6}.
            _selectedRows = _selectedRows.Select(row => row >= position ? row + 1 : row).ToList();
            NotifyItemInserted(position);
        }

        void OnItemClick(int position)
        {
            if (position < 0 || position >= DataSource.Count)
                return;

            if (!AllowMultipleRow)
                _selectedRows.Clear();
            // When Remove finds nothing, the row was not selected and is added. In single mode the
            // list was just cleared, so a tap always leaves its row selected and a second tap does
            // not unselect it.
            if (!_selectedRows.Remove(position))
                _selectedRows.Add(position);
            NotifyDataSetChanged();

            _itemClick.OnNext(new ItemClickEventArgs(DataSource[position], position));
        }

        public class ItemClickEventArgs : EventArgs
        {
            public ItemClickEventArgs(TItem item, int position)
            {
                Item = item;
                Position = position;
            }

            public TItem Item { get; }

            public int Position { get; }
        }
    }
}
