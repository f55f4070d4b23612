using System;
using Plugin.Connectivity;

namespace Core.Services
{
    public static class Utils
    {
        /// <summary>
        /// True when the device is online and the API's host answers.
        /// </summary>
        public static bool HaveInternet()
        {
            var connectivity = CrossConnectivity.Current;
            if (!connectivity.IsConnected)
                return false;

            var api = new Uri(Constants.Api);
            return connectivity.IsRemoteReachable(api.Host, api.Port, 5000).GetAwaiter().GetResult();
        }
    }
}
