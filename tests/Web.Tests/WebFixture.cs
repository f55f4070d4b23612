using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Core.ViewModels;
using CORE.ViewModels;
using Xunit;

namespace Web.Tests
{
    /// <summary>
    /// The test run's environment, set before any of the app's code runs (its statics read it once):
    /// settings, caches and downloads in a fresh folder, and every web address on the local server.
    /// </summary>
    static class TestRun
    {
        public static readonly string DataDir = Path.Combine(Path.GetTempPath(), "web-tests-" + Guid.NewGuid().ToString("N"));
        public static readonly string Home = Environment.GetEnvironmentVariable("HOME");
        public static readonly string Url = "http://127.0.0.1:" + FreePort();
        public static readonly TimeSpan Timeout = TimeSpan.FromSeconds(30);
        public static readonly ConcurrentQueue<string> ServerLines = new ConcurrentQueue<string>();
        public static readonly ConcurrentQueue<string> Seen = new ConcurrentQueue<string>();
        static int _users;

        [ModuleInitializer]
        internal static void Init()
        {
            Environment.SetEnvironmentVariable("APP_DATA_DIR", DataDir);
            Environment.SetEnvironmentVariable("HOME", DataDir);
            Environment.SetEnvironmentVariable("APP_SERVER_URL", Url);
        }

        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>What the app showed (toasts, errors) so far, for failure messages.</summary>
        public static string Shown => string.Join(" | ", Seen);

        public static string NewEmail() => $"user{System.Threading.Interlocked.Increment(ref _users)}.{Guid.NewGuid().ToString("N").Substring(0, 6)}@example.com";

        public static Task<T> Within<T>(Task<T> task) => task.WaitAsync(Timeout);

        public static Task Within(Task task) => task.WaitAsync(Timeout);

        public static async Task Until(Func<bool> condition, string what)
        {
            var clock = Stopwatch.StartNew();
            while (!condition())
            {
                if (clock.Elapsed > Timeout)
                    throw new TimeoutException("Waited in vain for " + what + ". Shown: " + Shown);
                await Task.Delay(20);
            }
        }

        /// <summary>The PIN the server mailed (printed) for this address after a reset.</summary>
        public static async Task<string> MailedPin(string email)
        {
            var pattern = new Regex("reset-pin: new PIN for " + Regex.Escape(email) + @" is (\d+)");
            string pin = null;
            await Until(() => (pin = ServerLines.Select(l => pattern.Match(l)).LastOrDefault(m => m.Success)?.Groups[1].Value) != null, "the mailed PIN");
            return pin;
        }
    }

    /// <summary>
    /// Starts stubs/Server (copied beside the tests by the project) on the run's port, starts both
    /// cores, and records what the app shows; stops the server at the end of the run.
    /// </summary>
    public sealed class ServerFixture : IDisposable, IBaseViewModelListener
    {
        readonly global::Tests.LocalServer _server;

        public ServerFixture()
        {
            Directory.CreateDirectory(TestRun.DataDir);
            _server = new global::Tests.LocalServer(TestRun.Url, TestRun.Home, TestRun.ServerLines);

            CORE.AppBootstrapper.Initialize();
            Core.AppBootstrapper.Initialize();
            BaseViewModel.SetListener(this);
            AppViewModel.WhenToast.Subscribe(Toast);
            AppViewModel.WhenError.Subscribe(e => Error(e.Exception ?? e));
        }

        public void Toast(string message) => TestRun.Seen.Enqueue("toast: " + message);
        public void Error(Exception ex) => TestRun.Seen.Enqueue("error: " + ((ex as Core.AppException)?.Exception ?? ex).Message);
        public void Loading(bool isLoading) { }
        public void Update(UpdateState state) { }

        /// <summary>Stops the server and removes the run's folder.</summary>
        public void Dispose()
        {
            _server.Dispose();
            try { Directory.Delete(TestRun.DataDir, true); } catch (IOException) { }
        }
    }

    [CollectionDefinition("web")]
    public class WebCollection : ICollectionFixture<ServerFixture>
    {
    }
}
