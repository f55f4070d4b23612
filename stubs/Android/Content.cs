// Stand-in of Android.Content (Xamarin.Android): Context, Intent (extras, data, flags), the dialog button and
// permission enums, and Android.Content.Res (Resources read from the app's values, assets by name).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Android.Content
{
    /// <summary>What the app reaches the phone through; activities and the application are contexts.</summary>
    public class Context : Java.Lang.Object
    {
        public const string NotificationService = "notification";
        public const string LocationService = "location";

        public Res.Resources Resources => Phone.Current.Resources.Values;
        public Res.AssetManager Assets { get; } = new Res.AssetManager();
        public OS.Looper MainLooper => OS.Looper.MainLooper;

        public virtual void StartActivity(Intent intent) => Phone.Current.StartActivity(intent, this as App.Activity, -1);
        public void StartActivity(Type type) => StartActivity(new Intent(this, type));

        /// <summary>
        /// Only the notification and location services are known in this stub; any other name gives
        /// null, where Android returns the service it names.
        /// </summary>
        public Java.Lang.Object GetSystemService(string name) => name switch
        {
            NotificationService => Phone.Current.Notifications,
            LocationService => Phone.Current.Location,
            _ => null
        };
    }

    [Flags]
    public enum ActivityFlags { NoHistory = 0x40000000, NewTask = 0x10000000, ClearTop = 0x04000000 }

    public class ActivityNotFoundException : Exception
    {
    }

    public enum DialogButtonType { Positive = -1, Negative = -2 }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which) { Which = which; }
        public int Which { get; }
    }

    public interface IDialogInterface
    {
        void Dismiss();
        void Cancel();
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionGetContent = "android.intent.action.GET_CONTENT";
        public const string ActionChooser = "android.intent.action.CHOOSER";
        public const string ExtraIntent = "android.intent.extra.INTENT";
        public const string ExtraTitle = "android.intent.extra.TITLE";

        internal readonly Dictionary<string, object> Extras = new Dictionary<string, object>();

        public Intent() { }
        public Intent(string action) { Action = action; }
        public Intent(Context context, Type type) { Component = type; }

        public string Action { get; set; }
        public Net.Uri Data { get; set; }
        public string Type { get; set; }
        public ActivityFlags Flags { get; set; }
        internal Type Component { get; set; }

        public Intent SetFlags(ActivityFlags flags) { Flags = flags; return this; }
        public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }
        public Intent SetType(string type) { Type = type; return this; }
        public Intent SetData(Net.Uri data) { Data = data; return this; }
        public Intent SetDataAndType(Net.Uri data, string type) { Data = data; Type = type; return this; }

        public Intent PutExtra(string name, string value) { Extras[name] = value; return this; }
        public Intent PutExtra(string name, int value) { Extras[name] = value; return this; }
        public Intent PutExtra(string name, bool value) { Extras[name] = value; return this; }
        public Intent PutExtra(string name, Java.Lang.Object value) { Extras[name] = value; return this; }
        /// <summary>
        /// In this stub any stored value comes back as its ToString, so an int extra 5 reads as
        /// "5"; Android gives null when the extra is not a string.
        /// </summary>
        public string GetStringExtra(string name) => Extras.TryGetValue(name, out var v) ? v?.ToString() : null;
        public int GetIntExtra(string name, int defaultValue) => Extras.TryGetValue(name, out var v) && v is int i ? i : defaultValue;
        public bool GetBooleanExtra(string name, bool defaultValue) => Extras.TryGetValue(name, out var v) && v is bool b ? b : defaultValue;
        public Java.Lang.Object GetParcelableExtra(string name) => Extras.TryGetValue(name, out var v) ? v as Java.Lang.Object : null;

        public static Intent CreateChooser(Intent target, string title) => new Intent(ActionChooser).PutExtra(ExtraIntent, target).PutExtra(ExtraTitle, title);

        public override string ToString()
        {
            if (Component != null) return Component.Name;
            if (Action == ActionChooser && GetParcelableExtra(ExtraIntent) is Intent target) return target.ToString();
            var text = Action ?? "";
            if (Type != null) text += " " + Type;
            if (Data != null) text += " " + Data;
            foreach (var extra in Extras) text += $" {extra.Key}={extra.Value}";
            return text;
        }
    }
}

namespace Android.Content.PM
{
    public enum Permission { Granted = 0, Denied = -1 }

    public enum ScreenOrientation { Unspecified = -1, Landscape = 0, Portrait = 1 }

    [Flags]
    public enum ConfigChanges { Orientation = 128, ScreenSize = 1024 }
}

namespace Android.Content.Res
{
    /// <summary>The app's values (bools, colours, dimensions, strings) by resource id.</summary>
    public class Resources : Java.Lang.Object
    {
        readonly Phone.AppResources app;
        internal Resources(Phone.AppResources app) { this.app = app; }

        public Util.DisplayMetrics DisplayMetrics { get; } = new Util.DisplayMetrics();

        public bool GetBoolean(int id) => app.Value(id, "bool") == "true";
        public float GetDimension(int id) => app.Dimension(app.Value(id, "dimen"));
        public int GetColor(int id) => app.Color(app.Value(id, "color"));

        public class NotFoundException : Exception
        {
            public NotFoundException(string message) : base(message) { }
        }
    }

    /// <summary>The app's assets by path; fonts and images are not needed as files.</summary>
    public class AssetManager : Java.Lang.Object
    {
    }
}
