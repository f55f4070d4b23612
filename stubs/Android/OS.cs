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
    }

    /// <summary>The UI thread's message loop; the phone has only this one.</summary>
    public class Looper : Java.Lang.Object
    {
        Looper() { }
        public static Looper MainLooper { get; } = new Looper();
    }

    public class Handler : Java.Lang.Object
    {
        public Handler(Looper looper) { }
        public bool Post(Action action) { Phone.Current.Post(action); return true; }
    }

    public enum BuildVersionCodes { P = 28 }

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
