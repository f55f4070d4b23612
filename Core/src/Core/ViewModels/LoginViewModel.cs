/*
 * Handles sign-in, sign-out and automatic sign-in against IAppService, keeping the signed-in user
 * in a static property. Login runs on the thread pool and completes a TaskCompletionSource. On
 * success it stores the token, maps the user, saves login and offline credentials in Settings,
 * then refreshes the truck list. When the request fails and there is no internet, it falls back to
 * the stored offline credentials. TryAutoLogin reuses Login with remembered credentials and gives
 * up with false after 30 seconds.
 */
using System;
using Splat;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Ralrarex.Core.Extensions;
using Core.Dto;
using Core.Extensions;
using Core.Model;
using Core.Services;
using Core.Storage;
using Core.Storage.Data;
using System.Threading.Tasks;
using System.Threading;
using Core.Screens;

namespace Core.ViewModels
{
	public class LoginViewModel : BaseViewModel
	{
		private readonly IAppService _service = Splat.Locator.Current.GetService<IAppService>();
		/// <summary>
		/// Set only after an online login maps a user; the offline fallback and TryLogout leave it
		/// unchanged.
		/// </summary>
		public static LoginModel User { get; private set; }
		public static bool IsLoggedIn => User != null;

		public override void Update()
		{
			base.Update();
		}

		public Task<bool> Login(string email, string pin, bool remember)
		{
			SetLoading(true);
			var tc = new TaskCompletionSource<bool>();

			ThreadPool.QueueUserWorkItem(_ =>
			{
				IDisposable disposable = null;

				// Offline path: succeeds only if the stored OfflineLogin matches email and pin
				// exactly, then restores Settings.Login from it; otherwise it shows the no-network
				// toast and yields false. With internet, the error is reported and the result is
				// false.
				System.Action<System.Exception> onError = ex =>
				{
					if (!Utils.HaveInternet())
					{
						bool TryLogin()
						{
							var data = Settings.Data?.OfflineLogin;

							if (data != null && data.Email == email && data.Pin == pin)
							{
								Settings.Login
									.Replace(data.Email, data.Pin, data.Remember, data.Sound);
								return true;
							}
							else ShowToast(TGeneral.NoNet);
							return false;

						}

						SetLoading(false);
						tc.TrySetResult(TryLogin());
						return;
					}

					OnError(ex);
					SetLoading(false);
					tc.TrySetResult(false);
				};

				var observableResponse = _service.Login(new LoginDto
				{
					email = email,
					pin = pin
				}).ParseResp<System.Collections.Generic.IList<Dto.LoginRequestDto>>();

				disposable = observableResponse.CommandWrapper(onError)
					.Subscribe(async (rsp) =>
					{
						// A null parsed response ends with false; disposing here ends the login
						// subscription.
						if (rsp == null)
						{
							disposable?.Dispose();
							SetLoading(false);
							tc.TrySetResult(false);
							return;
						}

						// The token is stored from the first entry before the user mapping is
						// checked, so it stays set even if mapping yields null.
						AppService.Token = rsp[0].token;

						var user = rsp[0].Map<LoginModel>();
						if (user == null)
						{
							disposable?.Dispose();
							SetLoading(false);
							tc.TrySetResult(false);
							return;
						}

						User = user;

						Settings.Login
							.Replace(email, pin, remember, User.Sound);

						// This record is what the offline fallback compares against on later
						// failed logins.
						Settings.Data.OfflineLogin = new LoginData
						{
							Email = email,
							Pin = pin,
							Remember = remember,
							Sound = User.Sound
						};

						Settings.Data.Save();

						// Truck refresh failures are reported, but the result stays true because
						// the login itself succeeded.
						try
						{
							TruckViewModel.TrucksData.Instance.CheckUser();
							await new TruckViewModel().GetTruckList();
						}
						catch (System.Exception ex)
						{
							OnError(ex);
						}
						SetLoading(false);
						tc.TrySetResult(true);
					});
			});

			// All completions use TrySetResult, so only the first outcome reaches the caller.
			return tc.Task;
		}

		/// <summary>
		/// Only clears the stored login settings on a pool thread; the result is always true.
		/// </summary>
		public Task<bool> TryLogout()
		{
			var tc = new TaskCompletionSource<bool>();

			ThreadPool.QueueUserWorkItem(_ =>
			{
				Settings.Login.Clear();
				tc.TrySetResult(true);
			});

			return tc.Task;
		}

		public Task<bool> TryAutoLogin()
		{
			var tc = new TaskCompletionSource<bool>();
			ThreadPool.QueueUserWorkItem(async _ =>
			{
				Timer timer = null;
				// One-shot guard: period 0 disables repeats, so after 30000 ms it forces false. A
				// later Login result is then ignored because the task is already complete.
				timer = new Timer(__ =>
				{
					timer?.Dispose();
					timer = null;
					tc.TrySetResult(false);
				}, null, 30000, 0);

				var loginData = Settings.Login;
				// With no stored login, or Remember false, no request is made and the result is
				// false.
				if (loginData == null ||
					!loginData.Remember)
				{
					timer?.Dispose();
					timer = null;
					tc.TrySetResult(false);
					return;
				}
				var result = await Login(
					loginData.Email,
					loginData.Pin,
					loginData.Remember);

				timer?.Dispose();
				timer = null;
				tc.TrySetResult(result);
			});
			return tc.Task;
		}
	}
}
