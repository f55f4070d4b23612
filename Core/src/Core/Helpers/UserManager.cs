/*
 * Signs the user in and out, choosing by the PIN's length between an online login through
 * IService, an offline match against stored credentials and an admin PIN check. Each successful
 * path writes Settings.LoginInfo, Settings.LoginType and UserState.UserStateMode. The online path
 * also sets the shared service token, which is what marks the session online. The
 * stored-credential overload wraps the credential overload with a timeout and mutes notifications
 * while it runs.
 */
using System;
using System.Threading.Tasks;
using CORE.Extensions;
using CORE.Language;
using CORE.Model;
using CORE.Services;
using CORE.Services.Dto;
using CORE.Storage;
using CORE.ViewModels;
using static Ralrarex.Common.Messages;

namespace CORE.Helpers
{
	public class UserManager
	{
		private IService _service => NetUtils.Service;

		/// <summary>
		/// Auto-login is only tried when the user chose to be remembered; otherwise this returns
		/// false without touching the network.
		/// </summary>
		public async Task<bool> GetIsLoggedAsync(int timeout = 5000)
		{
			var loginInfo = Settings.LoginInfo;

			if (!loginInfo.RememberMe)
			{
				return false;
			}

			var logged = await TryLogin(timeout);

			return logged;
		}

		public async Task<bool> TryLogin(int timeout = 5000)
		{
			var loginInfo = Settings.LoginInfo;

			if (!loginInfo.GetIsValid())
			{
				return false;
			}

			// The mode starts as Offline, so a failed attempt leaves it offline; only a successful
			// online login switches it to Online.
			UserState.UserStateMode = UserStateMode.Offline;

			try
			{
				AppViewModel.EnableNotifications = false;
				var tryLogin = TryLogin(loginInfo.Username, loginInfo.Password, loginInfo.RememberMe);
				// The login races a delay. On timeout the login task is not cancelled and keeps
				// running, so it can still change settings later.
				var taskCompleted = await Task.WhenAny(tryLogin, Task.Delay(timeout));

				var completed = taskCompleted == tryLogin;

				// The login result is awaited only if the login finished first. For example, with
				// a timeout of 5000 and a login that takes 7 seconds, this returns false.
				return completed && await tryLogin;
			}
			catch (Exception)
			{
				return false;
			}
			finally
			{
				AppViewModel.EnableNotifications = true;
			}
		}

		public Task LogoutAsync()
		{
			// Both branches reset LoginType; the remote logout runs only while a session is
			// online.
			if (!Service.IsOnline)
			{
				Settings.LoginType = LoginType.None;
				return Task.CompletedTask;
			}

			Settings.LoginType = LoginType.None;
			// The token is read before it is cleared, so the logout request can still send it
			// while the session already counts as offline.
			var token = Service.Token;
			Service.Token = null;
			return _service.LogoutAsync(new { param = token }, token);
		}

		public async Task<bool> TryLogin(string email, string password, bool rememberMe)
		{
			if (string.IsNullOrEmpty(email))
			{
				AppViewModel.Toast(TLogin.EmptyEmail);
				return false;
			}

			if (string.IsNullOrEmpty(password))
			{
				AppViewModel.Toast(TLogin.EmptyPin);
				return false;
			}

			if (!email.IsValidEmail())
			{
				AppViewModel.Toast(TLogin.InvalidEmail);
				return false;
			}

			// Dispatches on PIN length: the app PIN length means a user login, the employee length
			// means an admin login, and any other length is rejected.
			switch (password.Length)
			{
				case Builder.AppMinPinSize:
					var hasNet = await NetUtils.CheckForInternetConn();

					// Offline credentials are tried only when the server can't be reached; if they
					// don't match, the online login is still attempted.
					if (!hasNet && TryLoginOffline(email, password, rememberMe))
						return true;
					var result = await TryLoginAux(email, password, rememberMe);

					if (result)
						return true;

					break;
				case Builder.EmployeeMinPinSize:
					var admin = await TryLoginAdmin(email, password, rememberMe);
					return admin;
				default:
					Settings.LoginType = LoginType.WrongPin;
					AppViewModel.Toast(TLogin.WrongPin);
					break;
			}

			return false;
		}

		private async Task<bool> TryLoginAux(string email, string password, bool rememberMe)
		{
			// A null response from Wrap counts as a failure and leaves every stored setting
			// unchanged.
			var rsp = await AppViewModel.Wrap(_service.Login(password, email));

			if (rsp == null)
			{
				return false;
			}

			Settings.LoginInfo = new LoginInfo(email, password, rememberMe);
			// Only the first entry of the response supplies the token and the user.
			Service.Token = rsp.data[0].token;
			Settings.User = rsp.data[0].ToModel();
			Settings.LoginType = LoginType.User;
			UserState.UserStateMode = UserStateMode.Online;
			// The same login signs in to the truck API (its token and truck list).
			await new Core.ViewModels.LoginViewModel().Login(email, password, rememberMe);
			return true;
		}

		/// <summary>
		/// Succeeds only on an exact match with the stored username and password; the new
		/// remember-me choice replaces the stored one.
		/// </summary>
		private bool TryLoginOffline(string email, string password, bool rememberMe)
		{
			var loginInfo = Settings.LoginInfo;

			if (email == loginInfo.Username && password == loginInfo.Password)
			{
				Settings.LoginInfo = new LoginInfo(email, password, rememberMe);
				Settings.LoginType = LoginType.User;
				UserState.UserStateMode = UserStateMode.Offline;

				return true;
			}

			return false;
		}

		private async Task<bool> TryLoginAdmin(string email, string pin, bool rememberMe)
		{
			try
			{
				var rsp = await _service.LoginAdmin(pin);

				if (!rsp)
				{
					Settings.LoginType = LoginType.WrongPin;
					AppViewModel.Toast(TLogin.WrongPin);

					return false;
				}

				// Admin sessions have no user profile and stay offline; the PIN is kept as the
				// stored password.
				Settings.User = null;
				Settings.LoginType = LoginType.Admin;
				Settings.LoginInfo = new LoginInfo(email, pin, rememberMe);
				UserState.UserStateMode = UserStateMode.Offline;
				return true;
			}
			catch (Exception e)
			{
				// Any service error is logged and reported, then treated as a failed login.
				DeviceLog.Log(e);
				AppViewModel.OnError(new AppException(e));
				return false;
			}
		}
	}
}
