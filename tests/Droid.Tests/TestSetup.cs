using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using Android;
using Android.App;
using Android.OS;
using Android.Support.V7.App;
using Android.Views;
using Xunit;

// The phone and the app keep static state: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Droid.Tests
{
    static class TestSetup
    {
        public static readonly string DataDir = Path.Combine(Path.GetTempPath(), "droid-tests-" + Guid.NewGuid().ToString("N"));
        public static readonly string Home = System.Environment.GetEnvironmentVariable("HOME");
        public static readonly string ServerUrl = "http://127.0.0.1:" + FreePort();
        public static readonly ConcurrentQueue<string> ServerLines = new ConcurrentQueue<string>();
        static global::Tests.LocalServer _server;

        /// <summary>
        /// Settings and Core's cache go to a fresh folder for this test run.
        /// </summary>
        [ModuleInitializer]
        internal static void Init()
        {
            Directory.CreateDirectory(DataDir);
            System.Environment.SetEnvironmentVariable("APP_DATA_DIR", DataDir);
            System.Environment.SetEnvironmentVariable("HOME", DataDir);
            System.Environment.SetEnvironmentVariable("APP_SERVER_URL", ServerUrl);
            Devices.SimulatedDevices.Register();
        }

        /// <summary>
        /// The local server (stubs/Server) the app's addresses point at, started on first use, stopped at exit.
        /// </summary>
        public static void StartServer()
        {
            if (_server != null) return;
            _server = new global::Tests.LocalServer(ServerUrl, Home, ServerLines);
            AppDomain.CurrentDomain.ProcessExit += (s, e) => _server.Dispose();
        }

        static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }

    /// <summary>
    /// The phone with the app (Droid.dll) on it; a test shows its views in a screen of its own.
    /// </summary>
    static class App
    {
        static Phone _phone;

        public static Phone Phone
        {
            get
            {
                if (_phone == null)
                {
                    _phone = Phone.Start(typeof(Resource).Assembly, TextWriter.Null);
                }
                return _phone;
            }
        }

        public static HostActivity Show(Func<Activity, View> content)
        {
            HostActivity.Content = content;
            HostActivity.Shown = null;
            Phone.Send(() => Application.Context.StartActivity(typeof(HostActivity)));
            Assert.True(Phone.WaitFor(() => HostActivity.Shown != null));
            return HostActivity.Shown;
        }
    }

    public class HostActivity : AppCompatActivity
    {
        internal static Func<Activity, View> Content;
        internal static HostActivity Shown;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Content(this));
            Shown = this;
        }
    }
}
