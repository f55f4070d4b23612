// Stand-in of Android.App (Xamarin.Android): Application, Activity (its lifecycle is run by the phone's back stack),
// the manifest attributes, Dialog and DatePickerDialog (shown as the top window), notifications (printed) and the
// platform DialogFragment.
using System;
using System.Threading;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Android.App
{
    public enum Result { Canceled = 0, Ok = -1 }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ApplicationAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public bool NoHistory { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
    }

    /// <summary>The app's process: one application object and the UI thread's context.</summary>
    public class Application : Context
    {
        static Context context;
        static SynchronizationContext synchronizationContext;

        public static Context Context { get => context ??= new Application(); internal set => context = value; }
        public static SynchronizationContext SynchronizationContext
        {
            get => synchronizationContext ?? Phone.Current.SynchronizationContext;
            set => synchronizationContext = value;
        }

        public Application() { }
        public Application(IntPtr javaReference, Runtime.JniHandleOwnership transfer) { }
        public virtual void OnCreate() { }
    }

    public class Activity : Context
    {
        internal readonly FrameLayout Content;
        internal bool IsResumed;
        internal Activity Caller;
        internal int RequestCode = -1;
        internal Result ResultCode = Result.Canceled;
        internal Intent ResultData;

        public Activity()
        {
            Content = new FrameLayout(this);
        }

        public Intent Intent { get; set; }
        public Window Window { get; } = new Window();
        public ScreenOrientation RequestedOrientation { get; set; } = ScreenOrientation.Unspecified;
        public LayoutInflater LayoutInflater => LayoutInflater.FromContext(this);
        public FragmentManager FragmentManager { get; } = new FragmentManager();
        public bool IsFinishing { get; internal set; }

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnRestart() { }
        protected virtual void OnPostCreate(Bundle savedInstanceState) { }
        protected virtual void OnResume() { }
        protected virtual void OnPostResume() { }
        protected virtual void OnPause() { }
        protected virtual void OnStop() { }
        protected virtual void OnDestroy() { }
        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }
        public virtual void OnBackPressed() => Finish();
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults) { }

        internal bool IsStarted;

        /// <summary>
        /// OnCreate and OnPostCreate always get a null bundle in this stub, so no saved state is
        /// ever handed back, unlike Android when it recreates an activity.
        /// </summary>
        internal void PerformCreate() { OnCreate(null); OnStart(); IsStarted = true; OnPostCreate(null); StateChanged(3); }
        internal void PerformRestart() { if (IsStarted) return; OnRestart(); OnStart(); IsStarted = true; StateChanged(3); }
        internal void PerformResume() { if (IsResumed) return; IsResumed = true; OnResume(); OnPostResume(); StateChanged(4); Phone.Current.RequestLayout(); }
        internal void PerformPause() { if (!IsResumed) return; IsResumed = false; StateChanged(3); OnPause(); }
        internal void PerformStop() { if (!IsStarted) return; IsStarted = false; StateChanged(2); OnStop(); }
        internal void PerformDestroy() { StateChanged(0); OnDestroy(); }
        internal void PerformActivityResult(int requestCode, Result resultCode, Intent data) => OnActivityResult(requestCode, resultCode, data);
        internal void PerformRequestPermissionsResult(int requestCode, string[] permissions, Permission[] results) => OnRequestPermissionsResult(requestCode, permissions, results);

        /// <summary>Moves the fragments the activity hosts along with it (0 gone, 2 view, 3 started, 4 resumed).</summary>
        internal virtual void StateChanged(int state) { }

        public virtual void SetContentView(int layoutResID)
        {
            Content.RemoveAllViews();
            LayoutInflater.Inflate(layoutResID, Content, true);
        }

        public virtual void SetContentView(View view)
        {
            Content.RemoveAllViews();
            Content.AddView(view);
        }

        public View FindViewById(int id) => Content.FindViewById(id);
        public T FindViewById<T>(int id) where T : View => Content.FindViewById<T>(id);

        public void RunOnUiThread(Action action) => Phone.Current.RunOnUiThread(action);

        public void StartActivityForResult(Type type, int requestCode) => StartActivityForResult(new Intent(this, type), requestCode);
        public void StartActivityForResult(Intent intent, int requestCode) => Phone.Current.StartActivity(intent, this, requestCode);

        public void SetResult(Result resultCode) => SetResult(resultCode, null);
        public void SetResult(Result resultCode, Intent data) { ResultCode = resultCode; ResultData = data; }

        public void Finish() => Phone.Current.Finish(this);
    }

    /// <summary>A window over the activity; Show puts it on top of the phone's screen.</summary>
    public class Dialog : Java.Lang.Object, IDialogInterface
    {
        bool created;

        public Dialog(Context context) : this(context, 0) { }
        public Dialog(Context context, int themeResId)
        {
            Context = context;
            Content = new FrameLayout(context);
        }

        public Context Context { get; }
        public Window Window { get; } = new Window();
        public bool IsShowing { get; private set; }
        internal bool Cancelable { get; private set; } = true;
        internal FrameLayout Content { get; }
        internal Activity Owner => Context as Activity ?? Phone.Current.Activity;
        internal Support.V4.App.DialogFragment Fragment;

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnStop() { }

        public void SetContentView(int layoutResID) { Content.RemoveAllViews(); LayoutInflater.FromContext(Context).Inflate(layoutResID, Content, true); }
        public void SetContentView(View view) { Content.RemoveAllViews(); Content.AddView(view); }
        public T FindViewById<T>(int id) where T : View => Content.FindViewById<T>(id);
        public void SetCancelable(bool flag) => Cancelable = flag;
        /// <summary>
        /// The flag is ignored in this stub; on Android it decides whether a touch outside the
        /// dialog cancels it.
        /// </summary>
        public void SetCanceledOnTouchOutside(bool cancel) { }

        public virtual void Show()
        {
            if (!created) { created = true; OnCreate(null); }
            if (IsShowing) return;
            IsShowing = true;
            Phone.Current.ShowDialog(this);
            OnStart();
        }

        public virtual void Dismiss()
        {
            if (!IsShowing) return;
            IsShowing = false;
            Phone.Current.RemoveDialog(this);
            OnStop();
            if (Fragment != null) Fragment.Dismiss();
        }

        /// <summary>
        /// Cancel only dismisses in this stub; on Android it also calls the dialog's cancel
        /// listener before dismissing.
        /// </summary>
        public void Cancel() => Dismiss();

        /// <summary>What the back key does while the dialog is on top.</summary>
        public virtual void OnBackPressed()
        {
            if (Fragment?.Cancelable ?? Cancelable) Cancel();
        }

        /// <summary>The user's answer through the host's `dialog` command.</summary>
        internal virtual string Answer(string answer) => "this dialog has no buttons";

        /// <summary>Lines the screen shows for the dialog besides its views.</summary>
        internal virtual void Describe(System.Collections.Generic.List<string> lines) { }
    }

    public class DatePicker : Java.Lang.Object
    {
        public DateTime DateTime { get; internal set; }
        /// <summary>
        /// MinDate and MaxDate are only stored in this stub: a date answered through the dialog is
        /// not held to them, as Android's picker would hold it.
        /// </summary>
        public long MinDate { get; set; }
        public long MaxDate { get; set; }
        public void UpdateDate(int year, int month, int dayOfMonth) => DateTime = new DateTime(year, month + 1, dayOfMonth);
    }

    /// <summary>A date picker: `dialog YYYY-MM-DD` picks a day, `dialog positive` sets it.</summary>
    public class DatePickerDialog : Dialog
    {
        readonly EventHandler<DateSetEventArgs> callback;

        public DatePickerDialog(Context context, EventHandler<DateSetEventArgs> callBack, int year, int monthOfYear, int dayOfMonth) : base(context)
        {
            callback = callBack;
            DatePicker.UpdateDate(year, monthOfYear, dayOfMonth);
        }

        public DatePicker DatePicker { get; } = new DatePicker();

        internal override string Answer(string answer)
        {
            if (DateTime.TryParse(answer, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out var date))
            {
                DatePicker.DateTime = date.Date;
                return null;
            }
            if (answer == "negative") { Cancel(); return null; }
            if (answer != "positive") return "answer positive, negative or a date YYYY-MM-DD";
            Dismiss();
            callback?.Invoke(this, new DateSetEventArgs(DatePicker.DateTime));
            return null;
        }

        internal override void Describe(System.Collections.Generic.List<string> lines)
        {
            lines.Add("date " + DatePicker.DateTime.ToString("yyyy-MM-dd"));
            lines.Add("buttons: [positive] [negative]");
        }

        public class DateSetEventArgs : EventArgs
        {
            public DateSetEventArgs(DateTime date) { Date = date; }
            public DateTime Date { get; }
        }
    }

    /// <summary>The platform fragment manager: it only shows dialog fragments.</summary>
    public class FragmentManager : Java.Lang.Object
    {
    }

    public class DialogFragment : Java.Lang.Object
    {
        public Activity Activity { get; private set; }

        public virtual void OnCreate(Bundle savedInstanceState) { }
        public virtual Dialog OnCreateDialog(Bundle savedInstanceState) => new Dialog(Activity);

        /// <summary>
        /// The manager and tag are ignored in this stub. The fragment joins no manager, and the
        /// dialog is made and shown at once, whereas Android commits a fragment transaction and
        /// shows the dialog once that transaction runs.
        /// </summary>
        public void Show(FragmentManager manager, string tag)
        {
            Activity = Phone.Current.Activity;
            OnCreate(null);
            OnCreateDialog(null).Show();
        }
    }

    public class Notification : Java.Lang.Object
    {
        internal string Text;

        public class Builder : Java.Lang.Object
        {
            string title, text, progress;
            public Builder(Context context) { }
            public Builder SetContentTitle(string value) { title = value; return this; }
            public Builder SetContentText(string value) { text = value; return this; }
            public Builder SetProgress(int max, int value, bool indeterminate) { progress = max > 0 ? $" [{value}/{max}]" : null; return this; }
            /// <summary>
            /// The icon is ignored in this stub, as are the large icon and category below; the
            /// built notification keeps only its title, text and progress.
            /// </summary>
            public Builder SetSmallIcon(int icon) => this;
            public Builder SetLargeIcon(Graphics.Bitmap icon) => this;
            public Builder SetCategory(string category) => this;
            public Notification Build() => new Notification { Text = $"{title}: {text}{progress}" };
        }
    }

    public class NotificationManager : Java.Lang.Object
    {
        /// <summary>
        /// In this stub the notification is printed as one line instead of being posted, so the
        /// same id does not replace or update an earlier notification as it would on Android.
        /// </summary>
        public void Notify(int id, Notification notification) => Phone.Print($"notification {id}: {notification.Text}");
    }
}
