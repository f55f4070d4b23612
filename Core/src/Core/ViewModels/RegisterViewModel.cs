/*
 * Drives registration. A RegisterModel is restored from Storage under a fixed key, or created new,
 * and SaveModel and RemoveModel persist or drop it so entered data survives between screens.
 * GetTerms fetches the terms and manual links once and caches them in Settings. Register posts the
 * model only when both steps are flagged done. On success it maps the result to RequestModel and
 * saves email, pin and sound as offline login data with Remember false.
 */
using System;
using Splat;
using System.Linq;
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

namespace Core.ViewModels
{
	public class RegisterViewModel : BaseViewModel
	{
		private readonly IAppService _service = Splat.Locator.Current.GetService<IAppService>();
		private const string ModelKey = "ModelKey";

		public RegisterViewModel()
		{
			Model = Storage.Storage.Get<RegisterModel>(ModelKey) ?? new RegisterModel();
		}

		public RegisterModel Model { get; private set; }
		public RegisterRequestModel RequestModel { get; private set; }

		public override void Update()
		{
			base.Update();
		}

		/// <summary>
		/// Set only after a non-empty terms response; from then on GetTerms skips the request and
		/// just runs the callback.
		/// </summary>
		public bool _termsLoaded = false;
		public void GetTerms(Action callback, string code = "")
		{
			if (_termsLoaded)
			{
				callback?.Invoke();
				return;
			}
			SetLoading(true);
			IDisposable disposable = null;

			disposable = _service.GetTerms(code)
				.ParseResp<System.Collections.Generic.IList<TermsRequestDto>>()
				.CommandWrapper(ex =>
				{
					SetLoading(false);
					// Without internet the callback still runs so the flow can continue; with
					// internet the error is reported and the callback is skipped.
					if (Utils.HaveInternet())
					{
						OnError(ex);
						return;
					}
					callback?.Invoke();
				}, SetLoading)
				.Subscribe(rsp =>
				{
					SetLoading(false);
					var res = rsp?.FirstOrDefault();
					if (res != null)
					{
						_termsLoaded = true;
						Settings.Data.TermsAndConditionsLink = res.link;
						Settings.Data.ManualLink = res.manual;
						Settings.Data.Save();
					}
					callback?.Invoke();
					disposable?.Dispose();
				});
		}

		public IObservable<bool> Register()
		{
			// Both steps must be flagged complete; otherwise false is emitted without any request.
			if (!Model.FirstStep || !Model.SecondStep)
			{
				return Observable.Return(false);
			}

			SetLoading(true);
			var dto = Model.Map<Dto.RegisterDto>();

			return _service.Register(dto)
				.ParseResp<System.Collections.Generic.IList<RegisterRequestDto>>()
				.CommandWrapper(OnError, SetLoading)
				.Select(rsp =>
				{
					if (rsp == null)
					{
						return false;
					}
					RequestModel = rsp[0].Map<RegisterRequestModel>();
					SetLoading(false);

					// sound 1 maps to true and any other value to false; Remember is always false
					// here.
					Settings.Data.OfflineLogin = new LoginData
					{
						Email = dto.email,
						Pin = dto.pin,
						Remember = false,
						Sound = dto.sound == 1
					};
					Settings.Data.Save();

					return true;
				});
		}

		#region [Misc]

		public void SaveModel()
		{
			Storage.Storage.AddOrUpdate(ModelKey, Model);
		}

		public void RemoveModel()
		{
			// Removes the saved model under ModelKey; the in-memory Model is left as it is.
			Storage.Storage.Pop<RegisterModel>(ModelKey);
		}

		#endregion
	}
}
