/*
 * Gives each drawer screen one shared menu bar, drawer and top list, and sends view-model feedback
 * (errors, toasts, loading) to whichever screen is showing. SetContentView finds the shared views,
 * makes the top list's adapter and then calls the subclass hooks. Subclasses create and register
 * their view model in SetupUserInterface, so it exists before SetLang reads it. Taps on the title
 * or mini truck toggle the top list through open/close pairs a subclass registers. A locale change
 * re-runs SetLang, and picking a language in the bottom list switches both text systems.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Android.Content;
using Android.Support.V4.Widget;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Core;
using Core.Model;
using Core.ViewModels;
using Core.Views;
using ReactiveUI;
using CORE;
using CORE.Language;
using Droid.Adpaters;
using Droid.Views;
using Rx.Extensions;

namespace Droid.Activitys.Base
{
    /// <summary>
    /// Base of the screens with the drawer (MenuView): the layout it is given holds the drawer and the
    /// menu bar (@layout/menu_bar: menu button, logo, title, mini truck, right button, the top list and
    /// the language list). Setting the layout injects the views, sets up the screen, binds its view
    /// model and sets its texts, in that order.
    /// </summary>
    public abstract class BaseMenuActivity : BaseActivity, IBaseViewModelListener, ILoadingView
    {
        DrawerLayout _drawer;
        MenuView _menu;
        RecyclerView _topList;
        RecyclerView _bottomList;
        ImageView _menuButton;
        ImageView _miniTruck;
        /// <summary>
        /// Set by SetTitleAction and SetMiniTruckAction; Toggle runs one action of a pair depending
        /// on whether the top list is visible.
        /// </summary>
        Action _titleOpen, _titleClose, _truckOpen, _truckClose;
        /// <summary>
        /// The swipe handler reads this when a swipe happens, so the onRemove from the latest
        /// ShowAdapterTop applies, and null means no extra work after the row is removed.
        /// </summary>
        Func<int, Task> _onRemove;
        protected TextView MenuTitle { get; private set; }
        protected ImageView Logo { get; private set; }
        protected Button RightToolbarButton { get; private set; }
        /// <summary>
        /// Created again on each SetContentView, together with the top list's layout manager.
        /// </summary>
        protected RVStringAdapter _adapterTop;
        /// <summary>
        /// Loading(bool, int) sends show and hide here; SetContentView resets it to this screen, so
        /// anything assigned before that is replaced.
        /// </summary>
        public ILoadingView LoadingView { get; set; }

        public override void SetContentView(int layoutResID)
        {
            // Runs first so the FindViewById calls below search the new layout; views the layout
            // lacks come back null, which is why most of them are used with ?.
            base.SetContentView(layoutResID);
            _drawer = FindViewById<DrawerLayout>(Resource.Id.drawer_layout);
            _menu = FindViewById<MenuView>(Resource.Id.menu);
            _menu?.SetBaseActivity(this);
            _menuButton = FindViewById<ImageView>(Resource.Id.img_menu);
            _miniTruck = FindViewById<ImageView>(Resource.Id.menu_truck);
            MenuTitle = FindViewById<TextView>(Resource.Id.menu_title);
            Logo = FindViewById<ImageView>(Resource.Id.menu_logo);
            RightToolbarButton = FindViewById<Button>(Resource.Id.menu_right);
            _topList = FindViewById<RecyclerView>(Resource.Id.menu_top);
            _bottomList = FindViewById<RecyclerView>(Resource.Id.menu_bottom);
            _adapterTop = new RVStringAdapter(new List<Item>());
            _topList?.SetLayoutManager(new LinearLayoutManager(this));
            _topList?.SetAdapter(_adapterTop);
            // Loading(true) in ILoadingView.Show resolves to a one-argument overload outside this
            // class, not to Loading(bool, int), so routing through this screen does not loop.
            LoadingView = this;

            // Hooks run only after the shared views exist, and SetLang runs last because
            // subclasses set texts on views found in InjectViews and read the view model made in
            // SetupUserInterface.
            InjectViews();
            SetupUserInterface();
            BindViewModel();
            SetLang();
        }

        protected virtual void InjectViews() { }
        protected virtual void SetupUserInterface() { }
        protected virtual void BindViewModel() { }

        protected virtual void SetLang()
        {
            _menu?.SetLang();
        }

        protected override void OnResume()
        {
            // The listener is set through a static call, so a screen coming back into view takes
            // the view model callbacks over again.
            BaseViewModel.SetListener(this);
            base.OnResume();
        }

        protected override void SetupReactiveSubscriptions()
        {
            base.SetupReactiveSubscriptions();
            _menuButton?.WhenClick(() => _drawer?.OpenDrawer(_menu)).DisposeWith(SubscriptionDisposables);
            MenuTitle?.WhenClick(() => Toggle(_titleOpen, _titleClose)).DisposeWith(SubscriptionDisposables);
            _miniTruck?.WhenClick(() => Toggle(_truckOpen, _truckClose)).DisposeWith(SubscriptionDisposables);
            // The locale stream is moved to the main thread before SetLang, because SetLang writes
            // to views.
            Core.Screens.LanguageManager.WhenLocale.ObserveOn(ReactiveUI.RxApp.MainThreadScheduler).Subscribe(_ => SetLang()).DisposeWith(SubscriptionDisposables);
        }

        /// <summary>
        /// The view model's toasts, errors and loading go to this screen.
        /// </summary>
        protected void RegisterViewModel(BaseViewModel vm)
        {
            BaseViewModel.SetListener(this);
            InitViewModel(vm);
        }

        /// <summary>
        /// A Core.AppException is unwrapped to its inner exception before being wrapped in the DTO;
        /// any other exception, or one whose inner exception is null, is wrapped as it is.
        /// </summary>
        public virtual void Error(Exception ex) => OnError(new CORE.Services.Dto.AppException((ex as Core.AppException)?.Exception ?? ex));
        protected void ShowErrorDialog(string message) => OnError(new CORE.Services.Dto.AppException(new Exception(message)));
        void IBaseViewModelListener.Toast(string message) => ShowToast(message);
        /// <summary>
        /// The view model's loading always uses key 0.
        /// </summary>
        void IBaseViewModelListener.Loading(bool isLoading) => Loading(isLoading, 0);
        void IBaseViewModelListener.Update(UpdateState state) { }
        void ILoadingView.Show(int? key) => Loading(true);
        void ILoadingView.Hide(int? key) => Loading(false);

        public void Loading(bool show, int key)
        {
            if (show) LoadingView.Show(key);
            else LoadingView.Hide(key);
        }

        public void CloseDrawerMenu() => _drawer?.CloseDrawers();

        public void StartNewActivity(Type activity) => StartNewActivity(new Intent(this, activity));

        /// <summary>
        /// Opens the screen over the drawer, bringing back the one already in the stack (ClearTop).
        /// </summary>
        public void StartNewActivity(Intent intent)
        {
            // ClearTop brings back a copy of the screen already in the stack instead of stacking a
            // second one, and the drawer is closed before leaving.
            intent.AddFlags(ActivityFlags.NewTask | ActivityFlags.ClearTop);
            CloseDrawerMenu();
            StartActivity(intent);
        }

        /// <summary>
        /// A tap on the title opens the top list with open and closes it with close.
        /// </summary>
        protected void SetTitleAction(Action open, Action close) { _titleOpen = open; _titleClose = close; }
        /// <summary>
        /// Lets a subclass close the top list in code with the same action a title tap would run.
        /// </summary>
        protected void OnTitleClickClose() => _titleClose?.Invoke();
        protected void SetMiniTruckAction(Action open, Action close) { _truckOpen = open; _truckClose = close; }
        protected void OnMiniTruckClickClose() => _truckClose?.Invoke();

        /// <summary>
        /// Only picks which action to run; neither action is forced to change the list's
        /// visibility, so whether the next tap opens or closes depends on the actions.
        /// </summary>
        void Toggle(Action open, Action close)
        {
            if (_topList.Visibility == ViewStates.Visible) close?.Invoke();
            else open?.Invoke();
        }

        /// <summary>
        /// Shows the top list with the selected rows marked; with onRemove, swiping a row removes it.
        /// </summary>
        protected void ShowAdapterTop(IEnumerable<Item> items, int selected, Func<int, Task> onRemove = null)
        {
            // Each call replaces the handler, so a call without onRemove also drops one set
            // earlier.
            _onRemove = onRemove;
            ShowAdapterTop(items, new[] { selected });
        }

        protected void ShowAdapterTop(IEnumerable<Item> items, int[] selectedRows)
        {
            // The selection is set before the items are replaced, so the new rows are drawn
            // already marked.
            _adapterTop.Selected = selectedRows;
            _adapterTop.ClearAndReplace(items);
            // The Tag marks that the swipe helper is already attached, so it is attached once per
            // list. A swipe removes the row from the adapter first and then awaits _onRemove with
            // that same position.
            if (_topList.Tag == null)
                _topList.Tag = SwipeToDeleteCallback.CreateAndAttachToRecyclerView(this, _topList, async position => { _adapterTop.RemoveAt(position); if (_onRemove != null) await _onRemove(position); });
            _topList.Visibility = ViewStates.Visible;
        }

        protected void HideAdapterTop()
        {
            // Cleared on hide so a list shown later without onRemove does not reuse the old
            // handler.
            _onRemove = null;
            _topList.Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// The language list: a pick switches both text systems (the truck-cover screens' and the pump's).
        /// </summary>
        public void ShowAdapterBottom()
        {
            CloseDrawerMenu();
            // A new adapter is built on each call from Core.Constants.Languages, and the current
            // language's index is marked as selected.
            var adapter = new RVStringAdapter(Core.Constants.Languages.Select(l => new Item { Label = l.Name, Data = l }).ToList());
            adapter.Selected = new[] { Core.Screens.LanguageManager.GetSelectedLang().Item2 };
            // Take(1) handles only the first pick from this adapter; showing the list again builds
            // a new adapter with a new subscription.
            adapter.WhenItemClick().Take(1).Subscribe(args =>
            {
                _bottomList.Visibility = ViewStates.Gone;
                var lang = ((LanguageModel)args.Item.Data).Lang;
                // The enum name, lowercased, is turned into the CORE language setting, which is
                // then refreshed before the screens' language changes.
                CORE.Storage.Settings.CurrentLanguage = lang.ToString().ToLower().GetLangFromString();
                CORE.Language.LanguageManager.Refresh();
                Core.Screens.LanguageManager.ChangeLanguage(lang);
            });
            _bottomList.SetLayoutManager(new LinearLayoutManager(this));
            _bottomList.SetAdapter(adapter);
            _bottomList.Visibility = ViewStates.Visible;
        }
    }

    public abstract class BaseMenuActivity<T> : BaseMenuActivity, IViewFor<T> where T : BaseViewModel
    {
        public T ViewModel { get; set; }
        /// <summary>
        /// The untyped view model setter casts to T, so assigning any other type throws
        /// InvalidCastException.
        /// </summary>
        object IViewFor.ViewModel { get => ViewModel; set => ViewModel = (T)value; }
    }
}
