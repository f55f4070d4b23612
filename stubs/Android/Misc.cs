// Stand-ins of the smaller Android namespaces (Xamarin.Android): Manifest permissions, Android.Resource styles,
// Android.Net.Uri, Android.Media.MediaPlayer (a played sound is printed),
// Android.Locations (the position comes from the phone's user; addresses from what the user gave) and
// Android.Bluetooth (the radio is always present and on).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;

namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";
            public const string ReadExternalStorage = "android.permission.READ_EXTERNAL_STORAGE";
            public const string Bluetooth = "android.permission.BLUETOOTH";
            public const string BluetoothAdmin = "android.permission.BLUETOOTH_ADMIN";
            public const string AccessFineLocation = "android.permission.ACCESS_FINE_LOCATION";
            public const string AccessCoarseLocation = "android.permission.ACCESS_COARSE_LOCATION";
            public const string Internet = "android.permission.INTERNET";
        }
    }

    public static class Resource
    {
        public static class Style
        {
            public const int ThemeBlackNoTitleBarFullscreen = 16973831;
        }
    }
}

namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        readonly string text;
        Uri(string text) { this.text = text; }
        public static Uri Parse(string uriString) => new Uri(uriString);
        public static Uri FromFile(Java.IO.File file) => new Uri("file://" + file.AbsolutePath);
        public string Path => text.StartsWith("file://") ? text.Substring(7) : System.Uri.TryCreate(text, UriKind.Absolute, out var u) ? u.AbsolutePath : text;
        public override string ToString() => text;
    }
}

namespace Android.Provider
{
    /// <summary>The app imports this namespace but uses nothing from it; this type only makes the namespace exist.</summary>
    static class NamespaceMarker
    {
    }
}

namespace Android.Media
{
    public class MediaPlayer : Java.Lang.Object
    {
        readonly string name;
        MediaPlayer(string name) { this.name = name; }
        public static MediaPlayer Create(Context context, int resid) => new MediaPlayer(Phone.ResourceName(resid));
        public void Start() => Phone.Print("sound: " + name);
    }
}

namespace Android.Locations
{
    public enum Availability { }

    public interface ILocationListener
    {
        void OnLocationChanged(Location location);
        void OnProviderDisabled(string provider);
        void OnProviderEnabled(string provider);
        void OnStatusChanged(string provider, Availability status, Bundle extras);
    }

    public class Location : Java.Lang.Object
    {
        public Location(string provider) { Provider = provider; }
        public string Provider { get; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    /// <summary>Hands the position the phone's user gives (gps LAT LON) to the listeners that asked for one.</summary>
    public class LocationManager : Java.Lang.Object
    {
        public const string GpsProvider = "gps";
        public const string NetworkProvider = "network";

        readonly List<(string provider, ILocationListener listener)> waiting = new List<(string, ILocationListener)>();
        (double lat, double lon)? position;
        internal string Address { get; private set; }

        public bool IsProviderEnabled(string provider) => true;

        public void RequestSingleUpdate(string provider, ILocationListener listener, Looper looper)
        {
            lock (waiting) waiting.Add((provider, listener));
            if (position != null) Phone.Current.Post(Deliver);
        }

        public void RemoveUpdates(ILocationListener listener)
        {
            lock (waiting) waiting.RemoveAll(w => w.listener == listener);
        }

        internal void SetPosition(double lat, double lon, string address)
        {
            position = (lat, lon);
            Address = address;
            Phone.Current.Post(Deliver);
        }

        void Deliver()
        {
            // one request at a time: a listener that removed its updates in a callback gets no more
            while (true)
            {
                (string provider, ILocationListener listener) next;
                lock (waiting) { if (waiting.Count == 0) return; next = waiting[0]; waiting.RemoveAt(0); }
                next.listener.OnLocationChanged(new Location(next.provider) { Latitude = position.Value.lat, Longitude = position.Value.lon });
            }
        }
    }

    public class Address : Java.Lang.Object
    {
        readonly List<string> lines = new List<string>();
        internal Address(string line) { lines.Add(line); }
        public int MaxAddressLineIndex => lines.Count - 1;
        public string GetAddressLine(int index) => lines[index];
        public string CountryName { get; set; }
        public string CountryCode { get; set; }
    }

    /// <summary>Names a position: the address the phone's user gave with it, else its coordinates.</summary>
    public class Geocoder : Java.Lang.Object
    {
        public Geocoder(Context context) { }

        public Task<IList<Address>> GetFromLocationAsync(double latitude, double longitude, int maxResults)
        {
            var line = Phone.Current.Location.Address ?? string.Format(CultureInfo.InvariantCulture, "{0:f6}, {1:f6}", latitude, longitude);
            return Task.FromResult<IList<Address>>(new List<Address> { new Address(line) });
        }
    }
}

namespace Android.Bluetooth
{
    public class BluetoothAdapter : Java.Lang.Object
    {
        public static BluetoothAdapter DefaultAdapter { get; } = new BluetoothAdapter();
        public bool IsEnabled { get; private set; } = true;
        public bool Enable() { IsEnabled = true; return true; }
    }

    /// <summary>The native device behind a Plugin.BLE IDevice: its advertised name.</summary>
    public class BluetoothDevice : Java.Lang.Object
    {
        public BluetoothDevice(string name) { Name = name; }
        public string Name { get; }
    }
}
