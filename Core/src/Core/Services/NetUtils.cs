/*
 * Gives access to the network layer: a lazily resolved IService, a reachability check against the
 * pumps server, and a check that, when the session isn't online, also tries a login from stored
 * credentials.
 */
using System;
using CORE.Extensions;
using CORE.Helpers;
using CORE.Language;
using CORE.Model;
using CORE.ViewModels;
using Plugin.Connectivity;
using Splat;
using System.Threading.Tasks;
using Plugin.Connectivity.Abstractions;

namespace CORE.Services
{
	public static class NetUtils
	{
		private static IService _service;

		public static IService Service
		{
			get
			{
				// Resolved through Splat on first use and then cached; if the lookup returns null,
				// it is tried again on the next access.
				if (_service == null)
				{
					_service = Locator.Current.GetService<IService>();
				}

				return _service;
			}
		}

		public static async Task<bool> CheckForInternetConn()
		{
			var connectivity = CrossConnectivity.Current;

			// The cheap connection flag is checked first; after that, the server's host and port
			// must answer within 5000 ms.
			if (!connectivity.IsConnected)
				return false;

			var pumps = new Uri(Core.Constants.OnServer("http://pumps.example/"));
			var isReachable = await connectivity.IsRemoteReachable(pumps.Host, pumps.Port, 5000);
			return isReachable;
		}

		public static async Task<bool> HasInternetAndLogin()
		{
			var hasInternet = await CheckForInternetConn();

			if (!hasInternet)
			{
				return false;
			}

			if (!CORE.Service.IsOnline)
			{
				var user = new UserManager();
				// TryLogin's result is ignored, so the online state is checked again after the
				// attempt.
				await user.TryLogin();

				if (!CORE.Service.IsOnline)
				{
					return false;
				}
			}

			return true;
		}
	}
}
