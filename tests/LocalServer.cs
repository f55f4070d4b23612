/*
 * Starts the test server as a dotnet child process on the given loopback address. Every line of
 * its standard output and error goes into the caller's queue. The constructor blocks until the
 * port accepts a TCP connection, the process exits, or 30 seconds pass. In the last two cases it
 * throws with the collected lines. Dispose tries a graceful stop before killing the process tree.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Threading;

namespace Tests
{
    /// <summary>
    /// stubs/Server (copied beside the tests by LocalServer.targets) as a child process on the given
    /// loopback address, its output lines kept; stopped on Dispose.
    /// </summary>
    public sealed class LocalServer : IDisposable
    {
        readonly Process _server;

        public LocalServer(string url, string home, ConcurrentQueue<string> lines)
        {
            var folder = Path.Combine(AppContext.BaseDirectory, "server");
            // Uses the host named in DOTNET_HOST_PATH if it is set, otherwise dotnet from the
            // PATH.
            var start = new ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet")
            {
                WorkingDirectory = folder,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false
            };
            foreach (var argument in new[] { Path.Combine(folder, "Server.dll"), "--urls", url })
                start.ArgumentList.Add(argument);
            // The server gets its own HOME, which the caller chooses.
            start.Environment["HOME"] = home;
            _server = Process.Start(start);
            // A null Data marks the end of the stream and is not queued.
            _server.OutputDataReceived += (_, e) => { if (e.Data != null) lines.Enqueue(e.Data); };
            _server.ErrorDataReceived += (_, e) => { if (e.Data != null) lines.Enqueue(e.Data); };
            _server.BeginOutputReadLine();
            _server.BeginErrorReadLine();
            var clock = Stopwatch.StartNew();
            // Polls every 20 ms until the port answers, the process ends or 30 seconds have
            // passed.
            while (!_server.HasExited && !Reachable(url) && clock.Elapsed < TimeSpan.FromSeconds(30))
                Thread.Sleep(20);
            if (_server.HasExited || !Reachable(url))
                throw new InvalidOperationException("The server did not start: " + string.Join("\n", lines));
        }

        public static bool Reachable(string url)
        {
            using (var client = new TcpClient())
            {
                // Each check opens and closes one connection; a refused connection counts as not
                // reachable.
                try { client.Connect(new Uri(url).Host, new Uri(url).Port); return true; }
                catch (SocketException) { return false; }
            }
        }

        [DllImport("libc", SetLastError = true)]
        static extern int kill(int pid, int signal);

        /// <summary>Asks the server to stop (SIGTERM, so it removes its upload folder), else kills it.</summary>
        public void Dispose()
        {
            try
            {
                // Off Linux, or when the signal fails to send, or when the process hasn't exited
                // within 10 seconds, the whole process tree is killed.
                if (!_server.HasExited && (!OperatingSystem.IsLinux() || kill(_server.Id, 15) != 0 || !_server.WaitForExit(10000)))
                    _server.Kill(true);
            }
            catch (InvalidOperationException) { }
            // Reached even when stopping threw, so the process handle is always released.
            _server.Dispose();
        }
    }
}
