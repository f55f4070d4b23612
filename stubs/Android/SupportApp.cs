// Stand-in of the Android support library's fragments and activities (Xamarin.Android.Support.v4 / v7 AppCompat):
// fragments run OnAttach -> OnCreate -> OnCreateView -> OnViewCreated -> OnStart -> OnResume as their host does,
// transactions and the back stack work, dialog fragments and AlertDialog become the phone's top window, and
// ActivityCompat / ContextCompat grant every permission and read colours from the app's values.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using Java.Lang;

namespace Android.Support.V4.App
{
    using View = Android.Views.View;

    public class Fragment : Java.Lang.Object
    {
        internal int State;
        internal bool Detached;
        internal FragmentManager Manager;
        internal ViewGroup Container;
        internal FragmentManager Children;

        public Fragment() { }
        public Fragment(IntPtr javaReference, Runtime.JniHandleOwnership transfer) { }

        public FragmentActivity Activity => Manager?.Activity;
        public Context Context => Activity;
        public Android.Content.Res.Resources Resources => Phone.Current.Resources.Values;
        public View View { get; private set; }
        public Bundle Arguments { get; set; }
        public FragmentManager ChildFragmentManager => Children ??= new FragmentManager(Manager?.Activity, this);

        public virtual void OnAttach(Context context) { }
        public virtual void OnCreate(Bundle savedInstanceState) { }
        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;
        public virtual void OnViewCreated(View view, Bundle savedInstanceState) { }
        public virtual void OnActivityCreated(Bundle savedInstanceState) { }
        public virtual void OnStart() { }
        public virtual void OnResume() { }
        public virtual void OnPause() { }
        public virtual void OnStop() { }
        public virtual void OnDestroyView() { }
        public virtual void OnDestroy() { }
        public virtual void OnDetach() { }

        /// <summary>Steps the fragment up or down its lifecycle, its child fragments with it.</summary>
        internal void MoveTo(int target)
        {
            while (State < target)
            {
                switch (State)
                {
                    case 0:
                        OnAttach(Manager.Activity);
                        OnCreate(null);
                        break;
                    case 1:
                        View = OnCreateView(LayoutInflater.FromContext(Manager.Activity), Container, null);
                        if (View != null && Container != null) Container.AddView(View);
                        if (View != null) OnViewCreated(View, null);
                        OnActivityCreated(null);
                        break;
                    case 2: OnStart(); break;
                    case 3: OnResume(); break;
                }
                State++;
                Children?.Dispatch(State);
            }
            while (State > target)
            {
                Children?.Dispatch(State - 1);
                switch (State)
                {
                    case 4: OnPause(); break;
                    case 3: OnStop(); break;
                    case 2:
                        OnDestroyView();
                        if (View?.Parent is ViewGroup parent) parent.RemoveView(View);
                        View = null;
                        break;
                    case 1:
                        OnDestroy();
                        OnDetach();
                        break;
                }
                State--;
            }
        }
    }

    public class FragmentManager : Java.Lang.Object
    {
        public const int PopBackStackInclusive = 1;

        internal readonly FragmentActivity Activity;
        readonly Fragment parent;
        internal readonly List<Fragment> Added = new List<Fragment>();
        readonly List<FragmentTransaction> backStack = new List<FragmentTransaction>();
        int state;

        internal FragmentManager(FragmentActivity activity, Fragment parent)
        {
            Activity = activity;
            this.parent = parent;
        }

        public FragmentTransaction BeginTransaction() => new FragmentTransaction(this);

        public void PopBackStack(string name, int flags) => Phone.Current.Post(() => Pop(name, flags));

        public bool PopBackStackImmediate()
        {
            if (backStack.Count == 0) return false;
            var last = backStack[backStack.Count - 1];
            backStack.RemoveAt(backStack.Count - 1);
            last.Reverse();
            return true;
        }

        void Pop(string name, int flags)
        {
            int index = name == null ? (flags == PopBackStackInclusive ? 0 : backStack.Count - 1) : backStack.FindLastIndex(t => t.Name == name);
            if (index < 0) return;
            if (name != null && flags != PopBackStackInclusive) index++;
            while (backStack.Count > index) PopBackStackImmediate();
        }

        internal int HostState => parent?.State ?? state;

        internal ViewGroup FindContainer(int id)
        {
            var view = parent != null ? parent.View?.FindViewById(id) : Activity.FindViewById(id);
            return view as ViewGroup ?? throw new InvalidOperationException($"No view found for id {Phone.ResourceName(id)} for fragment");
        }

        internal void Attach(Fragment fragment, ViewGroup container, int upTo = 4)
        {
            fragment.Manager = this;
            fragment.Container = container;
            if (!Added.Contains(fragment)) Added.Add(fragment);
            fragment.Detached = false;
            fragment.MoveTo(Math.Min(upTo, HostState));
        }

        /// <summary>Takes the fragment off the screen: kept (detached, as in the back stack) or destroyed.</summary>
        internal void Detach(Fragment fragment, bool destroy)
        {
            fragment.MoveTo(destroy ? 0 : 1);
            fragment.Detached = !destroy;
            if (destroy) Added.Remove(fragment);
        }

        internal void AddToBackStack(FragmentTransaction transaction) => backStack.Add(transaction);

        /// <summary>Moves every fragment here to the host's state.</summary>
        internal void Dispatch(int hostState)
        {
            state = hostState;
            foreach (var fragment in Added.ToList())
                if (!fragment.Detached || hostState < 1) fragment.MoveTo(hostState);
        }
    }

    public class FragmentTransaction : Java.Lang.Object
    {
        readonly FragmentManager manager;
        readonly List<(Fragment fragment, int containerId, bool remove)> ops = new List<(Fragment, int, bool)>();
        readonly List<(Fragment fragment, ViewGroup container)> replaced = new List<(Fragment, ViewGroup)>();
        internal string Name;
        bool toBackStack;

        internal FragmentTransaction(FragmentManager manager) { this.manager = manager; }

        /// <summary>
        /// The tag is ignored, whereas Android records it with the fragment.
        /// </summary>
        public FragmentTransaction Add(int containerViewId, Fragment fragment, string tag) { ops.Add((fragment, containerViewId, false)); return this; }
        public FragmentTransaction Replace(int containerViewId, Fragment fragment) => Replace(containerViewId, fragment, null);
        public FragmentTransaction Replace(int containerViewId, Fragment fragment, string tag) { ops.Add((null, containerViewId, true)); return Add(containerViewId, fragment, tag); }
        public FragmentTransaction AddToBackStack(string name) { toBackStack = true; Name = name; return this; }
        /// <summary>
        /// Always returns 0. Android returns the back stack entry's id, or a negative number when
        /// the transaction was not added to the back stack.
        /// </summary>
        public int Commit() { Phone.Current.Post(Run); return 0; }

        void Run()
        {
            foreach (var (fragment, containerId, remove) in ops)
            {
                var container = manager.FindContainer(containerId);
                if (remove)
                {
                    foreach (var f in manager.Added.Where(f => f.Container == container).ToList())
                    {
                        replaced.Add((f, f.Container));
                        manager.Detach(f, !toBackStack);
                    }
                }
                else manager.Attach(fragment, container);
            }
            if (toBackStack) manager.AddToBackStack(this);
        }

        /// <summary>Undoes the transaction when the back stack pops it.</summary>
        internal void Reverse()
        {
            foreach (var (fragment, _, remove) in Enumerable.Reverse(ops))
                if (!remove) manager.Detach(fragment, true);
            foreach (var (fragment, container) in Enumerable.Reverse(replaced))
                manager.Attach(fragment, container);
        }
    }

    /// <summary>A fragment shown as a dialog: its view (or the dialog it creates) becomes the phone's top window.</summary>
    public class DialogFragment : Fragment
    {
        public const int StyleNormal = 0;

        public Android.App.Dialog Dialog { get; private set; }
        public bool Cancelable { get; set; } = true;

        /// <summary>
        /// Style and theme are ignored, whereas Android's DialogFragment applies them to the dialog
        /// it creates.
        /// </summary>
        public void SetStyle(int style, int theme) { }
        public virtual Android.App.Dialog OnCreateDialog(Bundle savedInstanceState) => new Android.App.Dialog(Activity);

        public void Show(FragmentManager manager, string tag)
        {
            // The fragment is attached and brought up at once inside Show. Android adds it through
            // a transaction that is committed later on the UI thread.
            manager.Attach(this, null, 1);
            Dialog = OnCreateDialog(null);
            Dialog.Fragment = this;
            manager.Attach(this, Dialog.Content);
            Dialog.SetCancelable(Cancelable);
            Dialog.Show();
        }

        public void Dismiss()
        {
            if (Dialog == null) return;
            var dialog = Dialog;
            Dialog = null;
            dialog.Dismiss();
            Manager?.Detach(this, true);
        }
    }

    public abstract class FragmentPagerAdapter : V4.View.PagerAdapter
    {
        readonly FragmentManager manager;
        readonly Dictionary<int, Fragment> pages = new Dictionary<int, Fragment>();

        protected FragmentPagerAdapter(FragmentManager fm) { manager = fm; }

        public abstract Fragment GetItem(int position);

        public override Java.Lang.Object InstantiateItem(ViewGroup container, int position)
        {
            if (!pages.TryGetValue(position, out var fragment)) pages[position] = fragment = GetItem(position);
            manager.Attach(fragment, container);
            return fragment;
        }

        public override void DestroyItem(ViewGroup container, int position, Java.Lang.Object item)
        {
            manager.Detach((Fragment)item, !KeepsPages);
            if (!KeepsPages) pages.Remove(position);
        }

        internal virtual bool KeepsPages => true;
        internal override View PageView(Java.Lang.Object item) => ((Fragment)item).View;
    }

    public abstract class FragmentStatePagerAdapter : FragmentPagerAdapter
    {
        protected FragmentStatePagerAdapter(FragmentManager fm) : base(fm) { }
        internal override bool KeepsPages => false;
    }

    public class FragmentActivity : Android.App.Activity
    {
        FragmentManager supportFragmentManager;
        public FragmentManager SupportFragmentManager => supportFragmentManager ??= new FragmentManager(this, null);

        internal override void StateChanged(int state) => SupportFragmentManager.Dispatch(state);

        public override void OnBackPressed()
        {
            if (!SupportFragmentManager.PopBackStackImmediate()) base.OnBackPressed();
        }
    }

    /// <summary>The phone grants every permission the app asks for.</summary>
    public static class ActivityCompat
    {
        /// <summary>
        /// Every check reports Granted and no rationale is ever wanted, whatever the permission and
        /// whether or not it was requested; on Android these depend on what the user has allowed.
        /// </summary>
        public static Permission CheckSelfPermission(Context context, string permission) => Permission.Granted;
        public static bool ShouldShowRequestPermissionRationale(Android.App.Activity activity, string permission) => false;

        public static void RequestPermissions(Android.App.Activity activity, string[] permissions, int requestCode)
        {
            // No permission dialog appears: the result callback is posted with every permission
            // granted, whereas on Android the user may deny some of them.
            var results = permissions.Select(_ => Permission.Granted).ToArray();
            Phone.Current.Post(() => activity.PerformRequestPermissionsResult(requestCode, permissions, results));
        }
    }
}

namespace Android.Support.V4.Content
{
    public static class ContextCompat
    {
        /// <summary>
        /// Always Granted, as in ActivityCompat above, whatever the permission.
        /// </summary>
        public static Permission CheckSelfPermission(Context context, string permission) => Permission.Granted;
        public static int GetColor(Context context, int id) => Phone.Current.Resources.Values.GetColor(id);
    }
}

namespace Android.Support.V7.App
{
    /// <summary>
    /// Adds nothing to FragmentActivity in this stub, whereas AppCompat's class also brings the
    /// support action bar.
    /// </summary>
    public class AppCompatActivity : Android.Support.V4.App.FragmentActivity
    {
    }

    /// <summary>A message, a list or a custom view with up to three buttons; `dialog positive|negative|N` answers it.</summary>
    public class AlertDialog : Android.App.Dialog
    {
        internal string TitleText;
        internal View CustomTitle;
        internal string Message;
        internal string[] Items;
        internal int CheckedItem = -1;
        internal EventHandler<DialogClickEventArgs> ItemHandler;
        readonly Dictionary<int, (string text, EventHandler<DialogClickEventArgs> handler, Button button)> buttons = new Dictionary<int, (string, EventHandler<DialogClickEventArgs>, Button)>();

        internal AlertDialog(Context context) : base(context) { }

        // as Android's, the standard buttons exist (hidden) even when not set
        public Button GetButton(int whichButton) => buttons.TryGetValue(whichButton, out var b) ? b.button : whichButton is -1 or -2 ? new Button(Context) { Visibility = ViewStates.Gone } : null;

        internal void SetButton(int which, string text, EventHandler<DialogClickEventArgs> handler)
        {
            var button = new Button(Context) { Text = text };
            button.Click += (s, e) =>
            {
                handler?.Invoke(this, new DialogClickEventArgs(which));
                Dismiss();
            };
            buttons[which] = (text, handler, button);
        }

        internal override string Answer(string answer)
        {
            int which = answer switch { "positive" => -1, "negative" => -2, _ => int.TryParse(answer, out var n) ? n : -100 };
            if (which >= 0)
            {
                if (Items == null || which >= Items.Length) return "no item " + answer;
                CheckedItem = which;
                ItemHandler?.Invoke(this, new DialogClickEventArgs(which));
                return null;
            }
            if (!buttons.TryGetValue(which, out var b)) return "the dialog has no " + answer + " button";
            b.button.PerformClick();
            return null;
        }

        internal override void Describe(List<string> lines)
        {
            var title = TitleText ?? (CustomTitle as TextView)?.Text;
            if (title != null) lines.Add($"title \"{title}\"");
            if (Message != null) lines.Add($"message \"{Message}\"");
            if (Items != null) lines.Add("items: " + string.Join("  ", Items.Select((item, i) => (i == CheckedItem ? "(*) " : "( ) ") + i + " " + item)));
            if (buttons.Count > 0)
                lines.Add("buttons: " + string.Join(" ", buttons.OrderBy(b => -b.Key).Select(b => $"[{(b.Key == -1 ? "positive" : "negative")} \"{b.Value.text}\"]")));
        }

        public class Builder : Java.Lang.Object
        {
            readonly AlertDialog dialog;

            public Builder(Context context) : this(context, 0) { }
            /// <summary>
            /// The theme id is ignored, whereas Android styles the dialog with it.
            /// </summary>
            public Builder(Context context, int themeResId) { dialog = new AlertDialog(context); }

            public Builder SetTitle(string title) { dialog.TitleText = title; return this; }
            public Builder SetCustomTitle(View view) { dialog.CustomTitle = view; return this; }
            public Builder SetMessage(string message) { dialog.Message = message; return this; }
            public Builder SetCancelable(bool cancelable) { dialog.SetCancelable(cancelable); return this; }
            public Builder SetView(View view) { dialog.SetContentView(view); return this; }
            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) { dialog.SetButton(-1, text, handler); return this; }
            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) { dialog.SetButton(-2, text, handler); return this; }

            public Builder SetSingleChoiceItems(string[] items, int checkedItem, EventHandler<DialogClickEventArgs> handler)
            {
                dialog.Items = items;
                dialog.CheckedItem = checkedItem;
                dialog.ItemHandler = handler;
                return this;
            }

            public AlertDialog Create() => dialog;
        }
    }
}
