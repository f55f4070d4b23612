/*
 * Loads news one page at a time into a list that only grows. Each load asks the service for the
 * page after CurrentPage and caches the response per page in settings. It then takes the page
 * counters from the response metadata and merges the items by id. When a request fails without
 * internet, the cached copy of that page is used. When internet is available, the counter is
 * rolled back and the error reported.
 */
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using System.Windows.Input;
using Core.Dto;
using Core.Services;
using Core.Storage;
using ReactiveUI;
using ReactiveUI.SourceGenerators;

namespace Core.ViewModels.News
{
    public partial class NewsListViewModel : BaseViewModel
    {
        private readonly ReactiveList<NewsViewModel> _items;
        
        public NewsListViewModel()
        {
            _items = new ReactiveList<NewsViewModel>();
            TotalPages = 1;

            // Loading is allowed while CurrentPage < TotalPages; TotalPages starts at 1 so the
            // first page can be requested before metadata arrives.
            var canLoadMore = this.WhenAnyValue<NewsListViewModel, bool, int, int>(vm => vm.CurrentPage, vm => vm.TotalPages,
                (currentPage, totalPages) => currentPage < totalPages);

            // At CurrentPage 0 and TotalPages 1, the first page may load. If its metadata reports
            // 3 pages, the command stays enabled until CurrentPage reaches 3.
            OnLoadMore = ReactiveCommand.CreateFromTask(() => LoadMoreItemsAsync(), canLoadMore);
            WireCommand(OnLoadMore);
        }

        public IReadOnlyReactiveList<NewsViewModel> Items => _items;

        public ReactiveCommand<Unit, Unit> OnLoadMore { get; }

        public bool CanLoadMore => CurrentPage < TotalPages;

        [Reactive]
        public partial int CurrentPage { get; private set; }

        [Reactive]
        public partial int TotalPages { get; private set; }

        [Reactive]
        public partial bool IsLoadingMore { get; private set; }

        public void LoadMoreItems()
        {
            if (!CanLoadMore) return;
            (OnLoadMore as ICommand).Execute(null);
        }
        
        public override Task InitAsync()
        {
            // The first load is started but not awaited, so the returned task does not wait for
            // it.
            LoadMoreItems();
                
            return base.InitAsync();
        }
        
        private void ParseMetadata(Meta meta)
        {
            CurrentPage = meta.pagination.current_page;
            TotalPages = meta.pagination.total_pages;
        }

        private void ParseItems(NewsDto[] items)
        {
            if (items == null) return;
            // An item whose news_post_id is already in the list is updated in place and yields
            // null, so only new items are added. Select is lazy, so these lookups and updates run
            // inside ToList, before AddRange.
            var newItems = items.Select(item =>
            {
                var existItem = _items.FirstOrDefault(i => i.Id == item.news_post_id);
                if (existItem != null)
                {
                    existItem.UpdateItem(item);
                    return null;
                }
                else
                {
                    return new NewsViewModel(item);
                }
            });
            _items.AddRange(newItems.Where(t=>t!=null).ToList());
        }

        public async void ReInit()
        {
            // Resetting to 0 makes the next load request page 1. Existing items stay and are
            // refreshed by the id merge. The load runs directly, bypassing the command and its
            // canLoadMore check.
            CurrentPage = 0;
            await LoadMoreItemsAsync();
        }
        
        private async Task LoadMoreItemsAsync()
        {
            try
            {
                IsLoadingMore = true;
                
                // CurrentPage is incremented before the call; if the request fails it stays
                // advanced offline, so the fallback reads that same page, and goes back online,
                // so the next load asks for the page again.
                var rsp = await Service.GetNews(++CurrentPage).ToTask();
                if (!rsp.IsValid) throw rsp.AppException;
                
                Settings.Data.AddOrReplaceNews(CurrentPage, rsp);
                                
                ParseMetadata(rsp.meta);
                ParseItems(rsp.data);
            }
            catch (Exception e)
            {
                if (Utils.HaveInternet())
                {
                    CurrentPage--;
                    OnError(e);
                }
                else
                    TryOfflineData();
            }
            finally
            {
                IsLoadingMore = false;
            }
        }

        private void TryOfflineData()
        {
            var offlineRsp = Settings.Data.GetNews(CurrentPage);
            // Nothing changes when that page was never cached.
            if (offlineRsp == null)return;
            
            ParseMetadata(offlineRsp.meta);
            ParseItems(offlineRsp.data);
        }
    }
}
