// Stand-in of the phone itself: one UI thread with its message loop and SynchronizationContext, the activity back
// stack, the dialogs on top of it, focus, the layout pass, the location and the gallery the user hands things to,
// and the lines (toasts, notifications, intents to other apps) the user would see. Phone.Screen.cs holds the
// user's commands and the printed screen; Phone.Resources.cs reads the app's resources.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using ReactiveUI;

namespace Android
{
    public sealed partial class Phone
    {
        static Phone current;
        readonly object gate = new object();
        readonly List<(long due, long seq, Action action)> queue = new List<(long, long, Action)>();
        readonly List<Activity> stack = new List<Activity>();
        readonly List<Dialog> dialogs = new List<Dialog>();
        readonly List<string> log = new List<string>();
        readonly Queue<string> photos = new Queue<string>();
        (Activity from, int requestCode)? pick;
        Thread uiThread;
        long sequence, lastWork;
        bool busy, layoutPending, inLayout;
        AppResources resources;

        Phone()
        {
            SynchronizationContext = new UiContext(this);
        }

        /// <summary>The phone the app runs on (one per process, as the app's statics are).</summary>
        public static Phone Current
        {
            get
            {
                if (current == null) Interlocked.CompareExchange(ref current, new Phone(), null);
                return current;
            }
        }

        /// <summary>Where the lines the user sees outside the screen (toasts, notifications, intents) are written.</summary>
        public TextWriter Out { get; set; } = Console.Out;
        public IReadOnlyList<string> Log { get { lock (log) return log.ToList(); } }
        public SynchronizationContext SynchronizationContext { get; }
        public Activity Activity => stack.LastOrDefault();
        public bool IsUiThread => Thread.CurrentThread == uiThread;
        internal AppResources Resources => resources ??= new AppResources(null);
        internal NotificationManager Notifications { get; } = new NotificationManager();
        internal Locations.LocationManager Location { get; } = new Locations.LocationManager();
        internal View Focused { get; private set; }
        internal string Hud { get; set; }

        public static void Print(string line)
        {
            var phone = Current;
            lock (phone.log) phone.log.Add(line);
            lock (phone.Out) phone.Out.WriteLine(line);
        }

        /// <summary>The name of a resource id (drawable, raw, layout, view id...), as the app's Resource class has it.</summary>
        public static string ResourceName(int id) => Current.Resources.Name(id);

        /// <summary>Loads the app, creates its [Application], starts its MainLauncher activity and waits until it settles.</summary>
        public static Phone Start(Assembly app, TextWriter output = null)
        {
            var phone = Current;
            if (output != null) phone.Out = output;
            phone.Send(() => phone.Boot(app));
            phone.Settle();
            return phone;
        }

        void Boot(Assembly app)
        {
            foreach (var activity in Enumerable.Reverse(stack).ToList()) Remove(activity, false, true);
            dialogs.Clear();
            photos.Clear();
            pick = null;
            Hud = null;
            Focused = null;
            resources = new AppResources(app);
            Android.App.Application.SynchronizationContext = SynchronizationContext;
            RxApp.MainThreadScheduler = new System.Reactive.Concurrency.SynchronizationContextScheduler(SynchronizationContext);
            Type[] types;
            try { types = app.GetTypes(); }
            catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
            var appType = types.FirstOrDefault(t => t.IsDefined(typeof(ApplicationAttribute), false) && typeof(Android.App.Application).IsAssignableFrom(t));
            if (appType != null)
            {
                var ctor = appType.GetConstructor(new[] { typeof(IntPtr), typeof(Runtime.JniHandleOwnership) });
                var application = (Android.App.Application)(ctor != null ? ctor.Invoke(new object[] { IntPtr.Zero, Runtime.JniHandleOwnership.DoNotTransfer }) : Activator.CreateInstance(appType));
                Android.App.Application.Context = application;
                application.OnCreate();
            }
            var main = types.FirstOrDefault(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true)
                ?? throw new InvalidOperationException("No activity has [Activity(MainLauncher = true)]");
            StartActivity(new Intent(Android.App.Application.Context, main), null, -1);
        }

        // ---- the UI thread ----

        public void Post(Action action, long delayMillis = 0)
        {
            lock (gate)
            {
                long due = Environment.TickCount64 + Math.Max(0, delayMillis);
                int i = queue.Count;
                while (i > 0 && queue[i - 1].due > due) i--;
                queue.Insert(i, (due, ++sequence, action));
                Monitor.PulseAll(gate);
                if (uiThread == null)
                {
                    uiThread = new Thread(Loop) { IsBackground = true, Name = "main" };
                    uiThread.Start();
                }
            }
        }

        public void RunOnUiThread(Action action)
        {
            if (IsUiThread) action(); else Post(action);
        }

        /// <summary>Runs the action on the UI thread and waits for it.</summary>
        public void Send(Action action) => Send(() => { action(); return 0; });

        public T Send<T>(Func<T> func)
        {
            if (IsUiThread) return func();
            T result = default;
            Exception error = null;
            using var done = new ManualResetEventSlim();
            Post(() =>
            {
                try { result = func(); }
                catch (Exception e) { error = e; }
                finally { done.Set(); }
            });
            done.Wait();
            if (error != null) ExceptionDispatchInfo.Capture(error).Throw();
            return result;
        }

        void Loop()
        {
            System.Threading.SynchronizationContext.SetSynchronizationContext(SynchronizationContext);
            while (true)
            {
                Action action;
                lock (gate)
                {
                    while (true)
                    {
                        if (queue.Count > 0)
                        {
                            long wait = queue[0].due - Environment.TickCount64;
                            if (wait <= 0) { action = queue[0].action; queue.RemoveAt(0); busy = true; break; }
                            Monitor.Wait(gate, (int)Math.Min(wait, int.MaxValue));
                        }
                        else Monitor.Wait(gate);
                    }
                }
                // An exception the app lets escape on the UI thread is caught here and reported,
                // and the loop keeps taking work; on Android such an uncaught exception on the
                // main thread ends the app's process.
                try { action(); }
                catch (Exception e) { Report(e); }
                lock (gate) { busy = false; lastWork = Environment.TickCount64; }
            }
        }

        /// <summary>An exception the app let through on the UI thread: printed, and the phone goes on.</summary>
        void Report(Exception e)
        {
            if (e is TargetInvocationException t && t.InnerException != null) e = t.InnerException;
            Print($"error: {e.GetType().Name}: {e.Message}");
            Console.Error.WriteLine(e);
        }

        /// <summary>Waits until the UI thread has had nothing to do for quietMillis (at most maxMillis).</summary>
        public void Settle(int quietMillis = 300, int maxMillis = 5000)
        {
            if (IsUiThread) return;
            long start = Environment.TickCount64;
            while (Environment.TickCount64 - start < maxMillis)
            {
                lock (gate)
                {
                    long now = Environment.TickCount64;
                    bool due = queue.Count > 0 && queue[0].due <= now;
                    if (!busy && !due && now - lastWork >= quietMillis) return;
                }
                Thread.Sleep(10);
            }
        }

        /// <summary>Waits until the condition (checked on the UI thread) holds; false when it timed out.</summary>
        public bool WaitFor(Func<bool> condition, int timeoutMillis = 10000)
        {
            long start = Environment.TickCount64;
            while (true)
            {
                if (Send(condition)) { Settle(100); return true; }
                if (Environment.TickCount64 - start > timeoutMillis) return false;
                Thread.Sleep(20);
            }
        }

        sealed class UiContext : System.Threading.SynchronizationContext
        {
            readonly Phone phone;
            public UiContext(Phone phone) { this.phone = phone; }
            public override void Post(SendOrPostCallback d, object state) => phone.Post(() => d(state));
            public override void Send(SendOrPostCallback d, object state) => phone.Send(() => d(state));
            public override System.Threading.SynchronizationContext CreateCopy() => this;
        }

        // ---- activities ----

        internal void StartActivity(Intent intent, Activity from, int requestCode) => Post(() => Launch(intent, from, requestCode));

        void Launch(Intent intent, Activity from, int requestCode)
        {
            if (intent.Component == null) { External(intent, from, requestCode); return; }
            if ((intent.Flags & ActivityFlags.ClearTop) != 0)
            {
                int index = stack.FindLastIndex(a => a.GetType() == intent.Component);
                if (index >= 0)
                    foreach (var old in stack.Skip(index).Reverse().ToList()) Remove(old, false);
            }
            var top = Activity;
            if (top != null && top.IsResumed) top.PerformPause();
            var activity = (Activity)Activator.CreateInstance(intent.Component);
            activity.Intent = intent;
            activity.Caller = requestCode >= 0 ? from : null;
            activity.RequestCode = requestCode;
            stack.Add(activity);
            activity.PerformCreate();
            if (Activity == activity && !activity.IsFinishing) activity.PerformResume();
            if (top != null && stack.Contains(top))
            {
                top.PerformStop();
                bool noHistory = (top.Intent?.Flags & ActivityFlags.NoHistory) != 0 || top.GetType().GetCustomAttribute<ActivityAttribute>()?.NoHistory == true;
                if (noHistory) Remove(top, false);
            }
        }

        internal void Finish(Activity activity)
        {
            activity.IsFinishing = true;
            Post(() => Remove(activity, true));
        }

        void Remove(Activity activity, bool resumeBelow, bool quiet = false)
        {
            int index = stack.IndexOf(activity);
            if (index < 0) return;
            bool wasTop = index == stack.Count - 1;
            if (activity.IsResumed) activity.PerformPause();
            stack.RemoveAt(index);
            dialogs.RemoveAll(d => d.Owner == activity);
            if (Focused != null && activity.Content.Contains(Focused)) Focused = null;
            if (pick?.from == activity) pick = null;
            if (activity.Caller != null && stack.Contains(activity.Caller))
                activity.Caller.PerformActivityResult(activity.RequestCode, activity.ResultCode, activity.ResultData);
            if (wasTop && resumeBelow && Activity is Activity below && !below.IsResumed)
            {
                below.PerformRestart();
                below.PerformResume();
            }
            activity.PerformStop();
            activity.PerformDestroy();
            if (stack.Count == 0 && !quiet) Print("(the app has closed its last screen)");
        }

        /// <summary>An intent for another app: printed; a picture request waits for the user's `photo PATH`.</summary>
        void External(Intent intent, Activity from, int requestCode)
        {
            // No other app is started: every intent without a component is only printed. A
            // for-result intent that is not a picture request is answered with Canceled at once,
            // whereas on Android the activity that handles it answers when it finishes. A picture
            // request waits in pick until a photo is queued or given.
            Print("intent: " + intent);
            bool picture = intent.Action == Intent.ActionGetContent;
            if (requestCode >= 0 && from != null && picture)
            {
                pick = (from, requestCode);
                if (from.IsResumed) from.PerformPause();
                if (photos.Count > 0) DeliverPhoto(photos.Dequeue());
            }
            else if (requestCode >= 0 && from != null)
                from.PerformActivityResult(requestCode, Result.Canceled, null);
        }

        void DeliverPhoto(string path)
        {
            var (from, requestCode) = pick.Value;
            pick = null;
            var data = new Intent().SetData(Net.Uri.FromFile(new Java.IO.File(path)));
            from.PerformActivityResult(requestCode, path == null ? Result.Canceled : Result.Ok, path == null ? null : data);
            if (Activity == from && !from.IsResumed) from.PerformResume();
        }

        // ---- windows, focus, layout ----

        internal void ShowDialog(Dialog dialog)
        {
            if (!IsUiThread) { Post(() => ShowDialog(dialog)); return; }
            if (!dialogs.Contains(dialog)) dialogs.Add(dialog);
            RequestLayout();
        }

        internal void RemoveDialog(Dialog dialog)
        {
            if (!IsUiThread) { Post(() => RemoveDialog(dialog)); return; }
            dialogs.Remove(dialog);
            if (Focused != null && dialog.Content.Contains(Focused)) Focused = null;
        }

        /// <summary>The dialogs over the top activity, lowest first.</summary>
        internal List<Dialog> Dialogs => dialogs.Where(d => d.Owner == Activity || !stack.Contains(d.Owner)).ToList();

        internal void SetFocus(View view)
        {
            if (Focused == view) return;
            var old = Focused;
            Focused = view;
            old?.DispatchFocus(false);
            view?.DispatchFocus(true);
        }

        internal void RequestLayout()
        {
            lock (gate)
            {
                if (layoutPending || inLayout) return;
                layoutPending = true;
            }
            Post(LayoutPass);
        }

        /// <summary>Gives every shown view a size and tells the views' layout observers.</summary>
        void LayoutPass()
        {
            lock (gate) { layoutPending = false; inLayout = true; }
            try
            {
                var roots = new List<View>();
                if (Activity != null) roots.Add(Activity.Content);
                roots.AddRange(Dialogs.Select(d => d.Content));
                var metrics = Resources.Values.DisplayMetrics;
                foreach (var root in roots) Measure(root, metrics.WidthPixels, metrics.HeightPixels);
                foreach (var root in roots) DispatchLayout(root);
            }
            finally { lock (gate) inLayout = false; }
        }

        static int Measure(View view, int width, int height)
        {
            var lp = view.LayoutParameters;
            view.Width = lp != null && lp.Width >= 0 ? lp.Width : width;
            int h = lp != null && lp.Height >= 0 ? lp.Height : lp == null || lp.Height == ViewGroup.LayoutParams.MatchParent ? height : -1;
            int content = 0;
            if (view is ViewGroup group)
                foreach (var child in group.Children.Where(c => c.Visibility != ViewStates.Gone))
                {
                    int ch = Measure(child, view.Width, h >= 0 ? h : height);
                    content = group is LinearLayout l && l.Orientation == Widget.Orientation.Vertical ? content + ch : Math.Max(content, ch);
                }
            // Sizes here are rough, unlike Android's measure pass. Width is the exact size or the
            // parent's width, never the content's. A leaf with a wrap_content height gets 144
            // pixels whatever it holds. A group gets the sum of its children's heights (vertical
            // LinearLayout) or their maximum. Padding, margins and weights play no part.
            view.Height = h >= 0 ? h : view is ViewGroup ? content : 48 * 3;
            // Bottom is set to the view's own height, not to an offset within its parent as on
            // Android.
            view.Bottom = view.Height;
            return view.Height;
        }

        static void DispatchLayout(View view)
        {
            view.ViewTreeObserver.DispatchGlobalLayout();
            if (view is ViewGroup group)
                foreach (var child in group.Children.ToList()) DispatchLayout(child);
        }
    }
}
