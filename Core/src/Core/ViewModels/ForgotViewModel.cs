/*
 * Asks the app service to reset the PIN for an e-mail and maps the parsed reply to a bool: false
 * for a null reply and true otherwise. Loading is switched on before the request, and OnError and
 * SetLoading are handed to CommandWrapper.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using Core.Dto;
using Core.Extensions;
using Core.Services;
using Splat;

namespace Core.ViewModels
{
    public class ForgotViewModel : BaseViewModel
    {
        private readonly IAppService _service = Locator.Current.GetService<IAppService>();

        public override void Update()
        {
            base.Update();
        }

        public IObservable<bool> ResetPin(string email)
        {
            SetLoading(true);
            var resp = _service.ResetPin(new ResetPinDto()
                {
                    email = email
                })
                .ParseResp<IList<ResetPinRequestDto>>()
                .CommandWrapper(OnError, SetLoading);

            return resp.Select((rsp) =>
            {
                if (rsp == null)
                    return false;

                return true;
            });
        }
    }
}
