// Stand-in of the Android support library's widgets (Xamarin.Android.Support v4 / v7 / Design): ViewPager shows
// its adapter's current page (and keeps the pages next to it, as the real one does), DrawerLayout opens and closes
// its drawer, RecyclerView creates and binds a holder for every item on SetAdapter / Notify*, ItemTouchHelper
// hands a swipe to its callback, TabLayout follows its pager and TextInputLayout keeps its hint and error.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using Java.Lang;

namespace Android.Support.V4.View
{
    using View = Android.Views.View;

    public abstract class PagerAdapter : Java.Lang.Object
    {
        public abstract int Count { get; }
        public virtual ICharSequence GetPageTitleFormatted(int position) => null;
        public abstract Java.Lang.Object InstantiateItem(ViewGroup container, int position);
        public abstract void DestroyItem(ViewGroup container, int position, Java.Lang.Object item);
        internal abstract View PageView(Java.Lang.Object item);
    }

    public class ViewPager : ViewGroup
    {
        PagerAdapter adapter;
        int current;
        readonly Dictionary<int, Java.Lang.Object> pages = new Dictionary<int, Java.Lang.Object>();

        public ViewPager(Context context, IAttributeSet attrs = null) : base(context, attrs) { }

        public int OffscreenPageLimit { get; set; } = 1;
        public int CurrentItem { get => current; set => SetCurrentItem(value, false); }
        public event EventHandler<PageSelectedEventArgs> PageSelected;

        public PagerAdapter Adapter
        {
            get => adapter;
            set
            {
                foreach (var page in pages.ToList()) adapter.DestroyItem(this, page.Key, page.Value);
                pages.Clear();
                adapter = value;
                current = 0;
                Populate();
            }
        }

        public void SetCurrentItem(int item, bool smoothScroll)
        {
            if (adapter == null) return;
            item = System.Math.Max(0, System.Math.Min(item, adapter.Count - 1));
            if (item == current) return;
            current = item;
            Populate();
            PageSelected?.Invoke(this, new PageSelectedEventArgs(item));
            RaisePropertyChanged(nameof(CurrentItem));
        }

        /// <summary>The view of the page the user sees.</summary>
        internal View CurrentPage => adapter != null && pages.TryGetValue(current, out var item) ? adapter.PageView(item) : null;

        internal void Populate()
        {
            if (adapter == null) return;
            foreach (var page in pages.Where(p => System.Math.Abs(p.Key - current) > OffscreenPageLimit || p.Key >= adapter.Count).ToList())
            {
                adapter.DestroyItem(this, page.Key, page.Value);
                pages.Remove(page.Key);
            }
            for (int i = System.Math.Max(0, current - OffscreenPageLimit); i <= System.Math.Min(adapter.Count - 1, current + OffscreenPageLimit); i++)
                if (!pages.ContainsKey(i)) pages[i] = adapter.InstantiateItem(this, i);
        }

        public class PageSelectedEventArgs : EventArgs
        {
            public PageSelectedEventArgs(int position) { Position = position; }
            public int Position { get; }
        }
    }
}

namespace Android.Support.V4.Widget
{
    using View = Android.Views.View;

    /// <summary>Its first child is the content; the others are drawers, closed until opened.</summary>
    public class DrawerLayout : ViewGroup
    {
        readonly HashSet<View> open = new HashSet<View>();

        public DrawerLayout(Context context, IAttributeSet attrs = null) : base(context, attrs) { }

        /// <summary>
        /// Any view is added, drawer or not, and the drawer opens at once with no slide animation
        /// and no drawer events; the real DrawerLayout throws for a view that is not a sliding
        /// drawer and animates it open.
        /// </summary>
        public void OpenDrawer(View drawerView) => open.Add(drawerView);
        public void CloseDrawers() => open.Clear();
        public bool IsDrawerOpen(View drawer) => open.Contains(drawer);
        internal bool IsDrawer(View child) => Children.Count > 0 && Children[0] != child;
        protected override LayoutParams GenerateDefaultLayoutParams() => new MarginLayoutParams(LayoutParams.MatchParent, LayoutParams.MatchParent);
    }
}

namespace Android.Support.V7.Widget
{
    public class RecyclerView : ViewGroup
    {
        Adapter adapter;
        LayoutManager layoutManager;
        readonly List<ViewHolder> holders = new List<ViewHolder>();
        readonly List<OnScrollListener> scrollListeners = new List<OnScrollListener>();
        readonly ItemAnimator itemAnimator = new DefaultItemAnimator();
        internal Helper.ItemTouchHelper TouchHelper;

        public RecyclerView(Context context, IAttributeSet attrs = null) : base(context, attrs) { }

        public bool HasFixedSize { get; set; }
        public void SetLayoutManager(LayoutManager layout) { layoutManager = layout; if (layout != null) layout.Recycler = this; }
        public LayoutManager GetLayoutManager() => layoutManager;
        public ItemAnimator GetItemAnimator() => itemAnimator;
        public Adapter GetAdapter() => adapter;
        public void AddOnScrollListener(OnScrollListener listener) => scrollListeners.Add(listener);
        internal IReadOnlyList<ViewHolder> Holders => holders;

        public void SetAdapter(Adapter value)
        {
            if (adapter != null) adapter.Recyclers.Remove(this);
            adapter = value;
            if (adapter != null) adapter.Recyclers.Add(this);
            foreach (var holder in holders) holder.Position = -1;
            holders.Clear();
            Refresh(-1);
        }

        /// <summary>Moves the first visible row and tells the scroll listeners.</summary>
        internal void ScrollTo(int first, int dy)
        {
            if (layoutManager != null) layoutManager.First = System.Math.Max(0, System.Math.Min(first, holders.Count - 1));
            foreach (var listener in scrollListeners.ToList()) listener.OnScrolled(this, 0, dy);
        }

        /// <summary>Creates (or reuses) and binds a holder for every item; `only` rebinds one row.</summary>
        internal void Refresh(int only)
        {
            if (!Phone.Current.IsUiThread) { Phone.Current.Post(() => Refresh(only)); return; }
            if (adapter == null) { RemoveAllViews(); holders.Clear(); return; }
            if (only >= 0 && only < holders.Count && holders[only].ItemViewType == adapter.GetItemViewType(only))
            {
                adapter.OnBindViewHolder(holders[only], only);
                return;
            }
            // Every item gets a holder and a bind, whatever the screen size, and even with no
            // layout manager set; the real RecyclerView binds only the rows its layout manager
            // lays out and shows nothing without a layout manager.
            int count = adapter.ItemCount;
            for (int i = 0; i < count; i++)
            {
                int type = adapter.GetItemViewType(i);
                if (i >= holders.Count || holders[i].ItemViewType != type)
                {
                    var holder = adapter.OnCreateViewHolder(this, type);
                    holder.ItemViewType = type;
                    if (i < holders.Count) { holders[i].Position = -1; holders[i] = holder; } else holders.Add(holder);
                }
                holders[i].Position = i;
                adapter.OnBindViewHolder(holders[i], i);
            }
            for (int i = holders.Count - 1; i >= count; i--) { holders[i].Position = -1; holders.RemoveAt(i); }
            RemoveAllViews();
            foreach (var holder in holders)
            {
                (holder.ItemView.Parent as ViewGroup)?.RemoveView(holder.ItemView);
                AddView(holder.ItemView);
            }
            ScrollTo(layoutManager?.First ?? 0, 0);
        }

        public abstract class Adapter : Java.Lang.Object
        {
            internal readonly List<RecyclerView> Recyclers = new List<RecyclerView>();

            public abstract int ItemCount { get; }
            public abstract ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType);
            public abstract void OnBindViewHolder(ViewHolder holder, int position);
            public virtual int GetItemViewType(int position) => 0;

            public void NotifyDataSetChanged() => Changed(-1);
            public void NotifyItemChanged(int position) => Changed(position);
            /// <summary>
            /// Inserts and removals rebuild every row like NotifyDataSetChanged, with no item
            /// animation; the real adapter updates only the affected range.
            /// </summary>
            public void NotifyItemInserted(int position) => Changed(-1);
            public void NotifyItemRemoved(int position) => Changed(-1);

            void Changed(int position)
            {
                foreach (var recycler in Recyclers.ToList()) recycler.Refresh(position);
            }
        }

        public abstract class ViewHolder : Java.Lang.Object
        {
            internal int Position = -1;
            protected ViewHolder(Views.View itemView) { ItemView = itemView; }
            public Views.View ItemView { get; }
            public int AdapterPosition => Position;
            public int ItemViewType { get; internal set; }
        }

        public abstract class LayoutManager : Java.Lang.Object
        {
            internal RecyclerView Recycler;
            internal int First;
            /// <summary>
            /// This stub always has ten rows on screen; the real layout manager's child count
            /// depends on the measured height of the list and its rows.
            /// </summary>
            internal const int Rows = 10;
            public int ItemCount => Recycler?.GetAdapter()?.ItemCount ?? 0;
            public int ChildCount => System.Math.Max(0, System.Math.Min(Rows, ItemCount - First));
        }

        public abstract class OnScrollListener : Java.Lang.Object
        {
            public virtual void OnScrolled(RecyclerView recyclerView, int dx, int dy) { }
        }

        public abstract class ItemAnimator : Java.Lang.Object
        {
        }
    }

    /// <summary>Lays rows out in a column; the phone's screen holds ten of them at a time.</summary>
    public class LinearLayoutManager : RecyclerView.LayoutManager
    {
        public LinearLayoutManager(Context context) { }

        public int FindLastVisibleItemPosition() => ItemCount == 0 ? -1 : First + ChildCount - 1;
    }

    public abstract class SimpleItemAnimator : RecyclerView.ItemAnimator
    {
        public bool SupportsChangeAnimations { get; set; } = true;
    }

    public class DefaultItemAnimator : SimpleItemAnimator
    {
    }

    public class CardView : FrameLayout
    {
        public CardView(Context context, IAttributeSet attrs = null, int defStyleAttr = 0) : base(context, attrs, defStyleAttr) { }
    }
}

namespace Android.Support.V7.Widget.Helper
{
    /// <summary>Hands a row the user swipes (the host's `swipe LIST N`) to its callback.</summary>
    public class ItemTouchHelper : Java.Lang.Object
    {
        public const int Left = 4;
        public const int Right = 8;

        internal readonly Callback TouchCallback;

        public ItemTouchHelper(Callback callback) { TouchCallback = callback; }

        public void AttachToRecyclerView(RecyclerView recyclerView)
        {
            // Only records the helper on the list; the real one registers touch and gesture
            // handling on the RecyclerView.
            if (recyclerView != null) recyclerView.TouchHelper = this;
        }

        public abstract class Callback : Java.Lang.Object
        {
            public abstract bool OnMove(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder, RecyclerView.ViewHolder target);
            public abstract void OnSwiped(RecyclerView.ViewHolder viewHolder, int direction);
        }

        public abstract class SimpleCallback : Callback
        {
            /// <summary>
            /// Both direction masks are ignored here; the real SimpleCallback keeps them and
            /// reports the allowed drag and swipe directions from them.
            /// </summary>
            protected SimpleCallback(int dragDirs, int swipeDirs) { }
        }
    }
}

namespace Android.Support.Design.Widget
{
    /// <summary>The tabs of a ViewPager: one per page, titled by the pager's adapter.</summary>
    public class TabLayout : FrameLayout
    {
        public TabLayout(Context context, IAttributeSet attrs = null) : base(context, attrs) { }
        internal V4.View.ViewPager Pager { get; private set; }
        /// <summary>
        /// Only remembers the pager; the real TabLayout builds one tab per adapter page from the
        /// page titles and keeps the selected tab and page in step.
        /// </summary>
        public void SetupWithViewPager(V4.View.ViewPager viewPager) => Pager = viewPager;
    }

    public class TextInputLayout : LinearLayout
    {
        public TextInputLayout(Context context, IAttributeSet attrs = null) : base(context, attrs)
        {
            Hint = (attrs as AttributeSet)?.Text("hint");
        }

        public string Hint { get; set; }
        public string Error { get; set; }
    }
}
