/*
 * Shows a paged news list in a RecyclerView backed by the view model's Items, and opens the detail
 * screen with the tapped item's data. A nested scroll listener asks the view model for more items
 * when the user nears the end of the list. The same listener also acts as the activity's loading
 * view. It sends the first Show to the full-screen loader it wraps and later ones to the adapter.
 * After that first Show, it follows the view model's IsLoadingMore flag.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Support.V7.Widget;
using Ralrarex.Droid.Extensions;
using Core.ViewModels.News;
using Droid.Activitys.Base;
using Droid.Adapters;
using ReactiveUI;
using Rx.Extensions;
using Core.Screens;
using ViewHolder = Android.Support.V7.Widget.RecyclerView.ViewHolder;
using RV = Android.Support.V7.Widget.RecyclerView;

namespace Droid.Activitys.Menu
{
    /// <summary>
    /// Activity responsável por mostrar a listagem das notícias existentes.
    /// </summary>
    [Activity(Label = "NewsActivity", ScreenOrientation = ScreenOrientation.Portrait)]
    public class NewsActivity : BaseMenuActivity<NewsListViewModel>
    {
        private RVNewsAdapter _adapter;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.NewsActivity);
        }

        protected override void SetupUserInterface()
        {
            base.SetupUserInterface();

            NewsRecycler.SetLayoutManager(new LinearLayoutManager(this));
            ViewModel = new NewsListViewModel();

            // The adapter reads ViewModel.Items, so positions it reports index that same
            // collection.
            _adapter = new RVNewsAdapter(ViewModel.Items);

            NewsRecycler.SetAdapter(_adapter);

            // The wrapper keeps the previous LoadingView and takes its place; it is also the
            // scroll listener, hence the cast below.
            LoadingView = new CustomLoadingView(NewsRecycler.GetLayoutManager(), ViewModel, _adapter, LoadingView);
            NewsRecycler.AddOnScrollListener((RV.OnScrollListener)LoadingView);

            RegisterViewModel(ViewModel);
        }

        protected override void SetLang()
        {
            base.SetLang();

            MenuTitle.Text = TNews.Title;

            // Redraws rows so their text picks up the new language; skipped while no adapter
            // exists yet.
            _adapter?.NotifyDataSetChanged();
        }

        protected override void SetupReactiveSubscriptions()
        {
            base.SetupReactiveSubscriptions();

            // The adapter reports a position, which is turned into the matching view-model item
            // before navigation.
            _adapter
                .ItemSelected
                .Select(p => ViewModel.Items[p])
                .Subscribe(NewsItemClick)
                .DisposeWith(SubscriptionDisposables);
        }

        private void NewsItemClick(Core.ViewModels.NewsViewModel item)
        {
            var intent = new Android.Content.Intent(this, typeof(NewsDetailsActivity));
            // Only the item's Data object is passed, serialized into the intent.
            intent.SetData(NewsDetailsActivity.NEWS_DETAILS_ITEM, item.Data, DataType.Serializable);
            StartActivity(intent);
        }

        private RecyclerView NewsRecycler { get; set; }

        protected override void InjectViews()
        {
            NewsRecycler = FindViewById<RecyclerView>(Resource.Id.news_items_rv);
        }

        private class CustomLoadingView : Ralrarex.Droid.Widgets.EndlessScrollListener, Core.Views.ILoadingView
        {
            private readonly NewsListViewModel _viewModel;
            private readonly RVNewsAdapter _adapter;
            private readonly Core.Views.ILoadingView _loadingView;

            private IDisposable _inner;

            /// <summary>
            /// True until the first Show, which marks the initial load as opposed to a load-more.
            /// </summary>
            private bool _firstTime = true;

            public CustomLoadingView(RV.LayoutManager layoutManager, NewsListViewModel viewModel, RVNewsAdapter adapter, Core.Views.ILoadingView loadingView)
                : base(layoutManager)
            {
                _viewModel = viewModel;
                _adapter = adapter;
                _loadingView = loadingView;

                // IsLoadingMore changes before the first Show are dropped; later ones drive
                // Show/Hide on the main thread, as the views require.
                _inner = _viewModel
                    .WhenAnyValue(v => v.IsLoadingMore)
                    .Where(_ => !_firstTime)
                    .ObserveOn(RxApp.MainThreadScheduler)
                    .Subscribe(isLoadingMore =>
                    {
                        if (isLoadingMore)
                            Show();
                        else
                            Hide();
                    });
            }

            protected override void Dispose(bool disposing)
            {
                base.Dispose(disposing);

                // Swapping in Disposable.Empty means a repeated Dispose call disposes the empty
                // placeholder, so the subscription is disposed only once.
                System.Threading.Interlocked.Exchange(ref _inner, System.Reactive.Disposables.Disposable.Empty).Dispose();
            }

            /// <summary>
            /// Hides both indicators, whichever one was showing.
            /// </summary>
            public void Hide(int? key = null)
            {
                _adapter.Hide();
                _loadingView.Hide();
            }

            public void Show(int? key = null)
            {
                if (_firstTime)
                {
                    _firstTime = false;
                    _loadingView.Show();
                }
                else
                {
                    _adapter.Show();
                }
            }

            /// <summary>
            /// The page and count arguments are ignored; the view model decides what the next page
            /// is.
            /// </summary>
            public override void OnLoadMore(int page, int totalItemsCount, RV recyclerView)
            {
                _viewModel.LoadMoreItems();
            }
        }
    }
}
