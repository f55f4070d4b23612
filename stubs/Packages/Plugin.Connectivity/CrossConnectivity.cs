// Replacement of the Xam.Plugin.Connectivity package (not served): CrossConnectivity.Current
// looks at this machine's network interfaces and tries real TCP connections.
using System;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Plugin.Connectivity.Abstractions;

namespace Plugin.Connectivity.Abstractions
{
    public interface IConnectivity
    {
        bool IsConnected { get; }

        Task<bool> IsRemoteReachable(string host, int port = 80, int msTimeout = 5000);
    }
}

namespace Plugin.Connectivity
{
    public static class CrossConnectivity
    {
        public static IConnectivity Current { get; } = new NetworkConnectivity();
    }

    class NetworkConnectivity : IConnectivity
    {
        /// <summary>
        /// True when an interface other than loopback is up. When APP_SERVER_URL points the app at
        /// a server on this machine, loopback counts too (Linux reports it as Unknown, not Up).
        /// </summary>
        public bool IsConnected
        {
            get
            {
                var loopbackAllowed = !string.IsNullOrEmpty(Environment.GetEnvironmentVariable("APP_SERVER_URL"));
                return NetworkInterface.GetAllNetworkInterfaces().Any(network =>
                    network.NetworkInterfaceType == NetworkInterfaceType.Loopback
                        ? loopbackAllowed && network.OperationalStatus != OperationalStatus.Down
                        : network.OperationalStatus == OperationalStatus.Up);
            }
        }

        /// <summary>
        /// Opens a TCP connection to host:port within msTimeout.
        /// </summary>
        public async Task<bool> IsRemoteReachable(string host, int port = 80, int msTimeout = 5000)
        {
            using (var client = new TcpClient())
            using (var timeout = new CancellationTokenSource(msTimeout))
            {
                try
                {
                    await client.ConnectAsync(host, port, timeout.Token).ConfigureAwait(false);
                    return true;
                }
                catch (SocketException)
                {
                    return false;
                }
                catch (OperationCanceledException)
                {
                    return false;
                }
            }
        }
    }
}
