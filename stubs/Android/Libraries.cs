// Stand-ins of the Android-only libraries the app calls, each doing the plain thing a phone would show:
// ShortcutBadger (launcher badge count), FFImageLoading (its image cache), AndHUD (the
// loading overlay the screen shows), Plugin.Vibrate, Plugin.CurrentActivity, Plugin.ExternalMaps (a line is printed)
// and Splat's Android colour conversion (ToNative).
using System;
using System.Threading.Tasks;
using Android;
using Android.Content;

namespace ME.Leolin.Shortcutbadger
{
    public static class ShortcutBadger
    {
        public static bool ApplyCount(Context context, int badgeCount) { Phone.Print("badge: " + badgeCount); return true; }
        public static bool RemoveCount(Context context) => ApplyCount(context, 0);
    }
}

namespace FFImageLoading.Transformations
{
    /// <summary>The app imports this namespace but uses nothing from it; this type only makes the namespace exist.</summary>
    static class NamespaceMarker
    {
    }
}

namespace FFImageLoading.Views
{
    /// <summary>The app imports this namespace but uses nothing from it; this type only makes the namespace exist.</summary>
    static class NamespaceMarker
    {
    }
}

namespace FFImageLoading.Cache
{
    public class ImageCache
    {
        public static ImageCache Instance { get; } = new ImageCache();
        public void Clear() { }
    }
}

namespace AndroidHUD
{
    public enum MaskType { Black = 3 }

    /// <summary>The loading overlay: the screen shows it until dismissed.</summary>
    public class AndHUD
    {
        public static AndHUD Shared { get; } = new AndHUD();

        public void Show(Context context, string status = null, int progress = -1, MaskType maskType = MaskType.Black)
            => Phone.Current.Hud = "loading" + (status != null ? " " + status : "") + (progress >= 0 ? $" {progress}%" : "");

        public void Dismiss(Context context = null) => Phone.Current.Hud = null;
    }
}

namespace Plugin.Vibrate
{
    public interface IVibrate
    {
        bool CanVibrate { get; }
        void Vibration(TimeSpan? duration = null);
    }

    public static class CrossVibrate
    {
        public static IVibrate Current { get; } = new Vibrator();

        sealed class Vibrator : IVibrate
        {
            public bool CanVibrate => true;
            public void Vibration(TimeSpan? duration = null) => Phone.Print($"vibrate: {(duration ?? TimeSpan.FromMilliseconds(500)).TotalMilliseconds} ms");
        }
    }
}

namespace Plugin.CurrentActivity
{
    public interface ICurrentActivity
    {
        Android.App.Activity Activity { get; }
    }

    public static class CrossCurrentActivity
    {
        public static ICurrentActivity Current { get; } = new Top();

        sealed class Top : ICurrentActivity
        {
            public Android.App.Activity Activity => Phone.Current.Activity;
        }
    }
}

namespace Plugin.ExternalMaps.Abstractions
{
    public enum NavigationType { Default }

    public interface IExternalMaps
    {
        Task<bool> NavigateTo(string name, double latitude, double longitude, NavigationType navigationType = NavigationType.Default);
        Task<bool> NavigateTo(string name, string street, string city, string state, string zip, string country, string countryCode, NavigationType navigationType = NavigationType.Default);
    }
}

namespace Plugin.ExternalMaps
{
    using Plugin.ExternalMaps.Abstractions;

    /// <summary>The maps app: the place asked for is printed.</summary>
    public static class CrossExternalMaps
    {
        public static bool IsSupported => true;
        public static IExternalMaps Current { get; } = new Maps();

        sealed class Maps : IExternalMaps
        {
            public Task<bool> NavigateTo(string name, double latitude, double longitude, NavigationType navigationType = NavigationType.Default)
            {
                Phone.Print(FormattableString.Invariant($"maps: {name} at {latitude},{longitude}"));
                return Task.FromResult(true);
            }

            public Task<bool> NavigateTo(string name, string street, string city, string state, string zip, string country, string countryCode, NavigationType navigationType = NavigationType.Default)
            {
                Phone.Print("maps: " + name + " at " + string.Join(", ", new[] { street, zip, city, state, country }).Replace(", , ", ", ").Trim(' ', ','));
                return Task.FromResult(true);
            }
        }
    }
}

namespace Splat
{
    public static class ColorExtensions
    {
        public static Android.Graphics.Color ToNative(this System.Drawing.Color color) => new Android.Graphics.Color(color.A, color.R, color.G, color.B);
    }
}
