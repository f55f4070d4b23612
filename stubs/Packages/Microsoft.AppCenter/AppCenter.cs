// Stand-in for the Microsoft.AppCenter, .Analytics and .Crashes packages (not served): nothing is
// sent anywhere; once started, what the app reports is written to the standard error stream.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        static readonly HashSet<Type> _started = new HashSet<Type>();

        public static void Start(string appSecret, params Type[] services)
        {
            lock (_started)
            {
                foreach (var service in services)
                    _started.Add(service);
            }
            Console.Error.WriteLine($"[appcenter] started {string.Join(", ", services.Select(service => service.Name))}");
        }

        internal static bool IsStarted(Type service)
        {
            lock (_started)
                return _started.Contains(service);
        }
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
        public static void TrackEvent(string name)
        {
            if (AppCenter.IsStarted(typeof(Analytics)))
                Console.Error.WriteLine($"[analytics] {name}");
        }
    }
}

namespace Microsoft.AppCenter.Crashes
{
    /// <summary>
    /// Only named when AppCenter starts; the app calls none of its members.
    /// </summary>
    public static class Crashes
    {
    }
}
