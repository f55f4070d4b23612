// Stand-in of Android.OS (Xamarin.Android): Bundle, the main Looper and its Handler (posts run on the phone's one
// UI thread), Build.VERSION and the public folders of Environment (under APP_DATA_DIR or the temp folder).
using System;
using System.Collections.Generic;
using System.IO;

namespace Android.OS
{
    public class Bundle : Java.Lang.Object
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();
        public void PutInt(string key, int value) => values[key] = value;
        public int GetInt(string key) => GetInt(key, 0);
        public int GetInt(string key, int defaultValue) => values.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public void PutString(string key, string value) => values[key] = value;
        public string GetString(string key) => values.TryGetValue(key, out var v) ? v as string : null;
        public void PutBoolean(string key, bool value) => values[key] = value;
        public bool GetBoolean(string key) => values.TryGetValue(key, out var v) && v is bool b && b;
        public bool ContainsKey(string key) => values.ContainsKey(key);
    }

    /// <summary>The UI thread's message loop; the phone has only this one.</summary>
    public class Looper : Java.Lang.Object
    {
        Looper() { }
        public static Looper MainLooper { get; } = new Looper();
        public static Looper MyLooper() => Phone.Current.IsUiThread ? MainLooper : null;
    }

    public class Handler : Java.Lang.Object
    {
        public Handler() { }
        public Handler(Looper looper) { }
        public bool Post(Action action) { Phone.Current.Post(action); return true; }
        public bool Post(Java.Lang.IRunnable runnable) { Phone.Current.Post(runnable.Run); return true; }
        public bool PostDelayed(Action action, long delayMillis) { Phone.Current.Post(action, delayMillis); return true; }
    }

    public enum BuildVersionCodes { Lollipop = 21, M = 23, N = 24, O = 26, P = 28 }

    public static class Build
    {
        public static class VERSION
        {
            public static BuildVersionCodes SdkInt => BuildVersionCodes.P;
        }
    }

    /// <summary>The phone's public folders, kept under APP_DATA_DIR (or the temp folder).</summary>
    public static class Environment
    {
        public const string DirectoryDownloads = "Download";
        public const string DirectoryPictures = "Pictures";

        public static Java.IO.File GetExternalStoragePublicDirectory(string type)
        {
            var root = System.Environment.GetEnvironmentVariable("APP_DATA_DIR");
            if (string.IsNullOrEmpty(root))
                root = Path.Combine(Path.GetTempPath(), "phone");
            var dir = Path.Combine(root, "storage", type);
            Directory.CreateDirectory(dir);
            return new Java.IO.File(dir);
        }
    }
}
