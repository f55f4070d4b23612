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
        /// <summary>A loopback address nothing listens on: the app finds no net there.</summary>
        public static readonly string ClosedUrl = "http://127.0.0.1:" + FreePort();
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

        static int FreePort()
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

        public static bool Reachable()
        {
            using (var client = new TcpClient())
            {
                try { client.Connect(new Uri(Url).Host, new Uri(Url).Port); return true; }
                catch (SocketException) { return false; }
            }
        }
    }

    /// <summary>
    /// Starts stubs/Server (copied beside the tests by the project) on the run's port, starts both
    /// cores, and records what the app shows; stops the server at the end of the run.
    /// </summary>
    public sealed class ServerFixture : IDisposable, IBaseViewModelListener
    {
        readonly Process _server;

        public ServerFixture()
        {
            Directory.CreateDirectory(TestRun.DataDir);
            var folder = Path.Combine(AppContext.BaseDirectory, "server");
            var start = new ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet")
            {
                WorkingDirectory = folder,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false
            };
            foreach (var argument in new[] { Path.Combine(folder, "Server.dll"), "--urls", TestRun.Url })
                start.ArgumentList.Add(argument);
            start.Environment["HOME"] = TestRun.Home;
            _server = Process.Start(start);
            _server.OutputDataReceived += (_, e) => { if (e.Data != null) TestRun.ServerLines.Enqueue(e.Data); };
            _server.ErrorDataReceived += (_, e) => { if (e.Data != null) TestRun.ServerLines.Enqueue(e.Data); };
            _server.BeginOutputReadLine();
            _server.BeginErrorReadLine();
            TestRun.Until(() => _server.HasExited || TestRun.Reachable(), "the server").GetAwaiter().GetResult();
            if (_server.HasExited)
                throw new InvalidOperationException("The server stopped: " + string.Join("\n", TestRun.ServerLines));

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

        [DllImport("libc", SetLastError = true)]
        static extern int kill(int pid, int signal);

        /// <summary>Asks the server to stop (SIGTERM, so it removes its upload folder), else kills it.</summary>
        public void Dispose()
        {
            try
            {
                if (!_server.HasExited && (!OperatingSystem.IsLinux() || kill(_server.Id, 15) != 0 || !_server.WaitForExit(10000)))
                    _server.Kill(true);
            }
            catch (InvalidOperationException) { }
            _server.Dispose();
            try { Directory.Delete(TestRun.DataDir, true); } catch (IOException) { }
        }
    }

    [CollectionDefinition("web")]
    public class WebCollection : ICollectionFixture<ServerFixture>
    {
    }
}
