using Android.Support.V7.Widget;

namespace Ralrarex.Droid.Widgets
{
    /// <summary>
    /// Asks for the next page when the list is scrolled to within a few rows of its end, once per page.
    /// </summary>
    public abstract class EndlessScrollListener : RecyclerView.OnScrollListener
    {
        /// <summary>
        /// Rows left below the last visible one when the next page is asked for.
        /// </summary>
        const int VisibleThreshold = 5;

        readonly RecyclerView.LayoutManager _layoutManager;
        int _currentPage;
        int _previousTotal;
        bool _loading = true;

        protected EndlessScrollListener(RecyclerView.LayoutManager layoutManager)
        {
            _layoutManager = layoutManager;
        }

        public abstract void OnLoadMore(int page, int totalItemsCount, RecyclerView recyclerView);

        public override void OnScrolled(RecyclerView recyclerView, int dx, int dy)
        {
            var total = _layoutManager.ItemCount;
            var lastVisible = (_layoutManager as LinearLayoutManager)?.FindLastVisibleItemPosition() ?? total - 1;

            // A shorter list was reset: the pages count again from the start.
            if (total < _previousTotal)
            {
                _currentPage = 0;
                _previousTotal = total;
                _loading = total == 0;
            }

            // The page asked for has come in.
            if (_loading && total > _previousTotal)
            {
                _loading = false;
                _previousTotal = total;
            }

            if (!_loading && lastVisible + VisibleThreshold >= total)
            {
                _currentPage++;
                _loading = true;
                OnLoadMore(_currentPage, total, recyclerView);
            }
        }
    }
}
