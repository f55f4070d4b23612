/*
 * Shows news view models from a reactive list and can append one extra progress row at the end.
 * Show and Hide flip the _loading flag, which both ItemCount and GetItemViewType read, and then
 * redraw the whole list. Each news holder's Selected stream is piped into one shared subject, so
 * subscribers of ItemSelected get taps from every news row the adapter has created.
 */
using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Core.ViewModels;
using ReactiveUI;
using ReactiveUI.Android.Support;

namespace Droid.Adapters
{
    /// <summary>
    /// The news rows of the list it is given (it follows the list's changes); while loading more,
    /// a last row shows a progress bar. ItemSelected tells the position of a tapped row.
    /// </summary>
    public class RVNewsAdapter : ReactiveRecyclerViewAdapter<NewsViewModel>
    {
        /// <summary>
        /// View type of the progress row; news rows use 0.
        /// </summary>
        const int LoadingType = 1;
        readonly Subject<int> _itemSelected = new Subject<int>();
        bool _loading;

        public RVNewsAdapter(IReadOnlyReactiveList<NewsViewModel> items) : base(items)
        {
        }

        public IObservable<int> ItemSelected => _itemSelected.AsObservable();

        /// <summary>
        /// With 5 news items and loading on, the count is 6, and position 5 is the progress row.
        /// </summary>
        public override int ItemCount => base.ItemCount + (_loading ? 1 : 0);

        /// <summary>
        /// ItemCount here already includes the extra row, so the last position is the loader only
        /// while _loading is set.
        /// </summary>
        public override int GetItemViewType(int position) => _loading && position == ItemCount - 1 ? LoadingType : 0;

        public void Show()
        {
            _loading = true;
            NotifyDataSetChanged();
        }

        public void Hide()
        {
            _loading = false;
            NotifyDataSetChanged();
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            if (viewType == LoadingType)
                return new LoadingHolder(new ProgressBar(parent.Context));

            var viewHolder = new ViewHolder(LayoutInflater.FromContext(parent.Context).Inflate(Resource.Layout.RVItemNews, parent, false));
            // Holders are recycled, so each news holder is wired once at creation, and its taps go
            // straight into the shared subject.
            viewHolder.Selected.Subscribe(_itemSelected);
            return viewHolder;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            // The progress row's position is one past the list's last item, so there is no view
            // model for it; only news holders go to the base bind.
            if (holder is ViewHolder)
                base.OnBindViewHolder(holder, position);
        }

        class LoadingHolder : RecyclerView.ViewHolder
        {
            public LoadingHolder(View view) : base(view) { }
        }

        public class ViewHolder : ReactiveRecyclerViewViewHolder<NewsViewModel>
        {
            TextView Title { get; }
            TextView Type { get; }
            TextView Date { get; }

            public ViewHolder(View view) : base(view)
            {
                Title = view.FindViewById<TextView>(Resource.Id.news_title);
                Type = view.FindViewById<TextView>(Resource.Id.news_type);
                Date = view.FindViewById<TextView>(Resource.Id.news_date);

                // The bindings are made once here. ReactiveUI's binding follows later changes of
                // the holder's ViewModel, which the base bind sets, so a recycled row shows its
                // new item.
                this.OneWayBind(ViewModel, vm => vm.Title, v => v.Title.Text);
                this.OneWayBind(ViewModel, vm => vm.Type, v => v.Type.Text);
                this.OneWayBind(ViewModel, vm => vm.DateString, v => v.Date.Text);
            }
        }
    }
}
