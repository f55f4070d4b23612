/*
 * Sends account changes (PIN, login e-mail and sound setting) to the app service. On a non-null
 * reply, each method copies the new value into every local store that keeps it:
 * Settings.Data.OfflineLogin, Settings.Login and, for PIN and e-mail, CORE.Storage.Settings.
 * ChangePin and ChangeUsername return an observable of bool, and their local writes run inside
 * Select, so they happen only for replies delivered to a subscriber. ChangeSound subscribes by
 * itself and reports nothing back to the caller.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using Core.Dto;
using Core.Extensions;
using Core.Screens;
using Core.Services;
using Core.Storage;
using Splat;

namespace Core.ViewModels
{
    public class ChangeDataViewModel : BaseViewModel
    {
        private readonly IAppService _service = Locator.Current.GetService<IAppService>();

        public override void Update()
        {
            base.Update();
        }

        /// <summary>
        /// cPin is sent as old_pin. nPin fills both pin and pin_confirmation, so the confirmation
        /// always matches the new PIN.
        /// </summary>
        public IObservable<bool> ChangePin(string cPin, string nPin)
        {
            SetLoading(true);
            var resp = _service.ChangePin(new ChangePinDto()
                {
                    pin = nPin,
                    pin_confirmation = nPin,
                    old_pin = cPin,
                })
                .ParseResp<IList<ChangePinRequestDto>>()
                .CommandWrapper(OnError, SetLoading);

            return resp.Select((rsp) =>
            {
                // A null reply counts as failure and leaves every stored PIN unchanged.
                if (rsp == null)
                    return false;

                Settings.Data.OfflineLogin.Pin = nPin;
                Settings.Data.Save();
                Settings.Login.Pin = nPin;
                Settings.Login.Save();
                // The pump side's saved login, which the login screen uses, takes the new PIN too.
                var info = CORE.Storage.Settings.LoginInfo;
                info.Password = nPin;
                CORE.Storage.Settings.LoginInfo = info;

                return true;
            });
        }

        public IObservable<bool> ChangeUsername(string cPin, string email)
        {
            // The current PIN is checked locally before any request. On a mismatch the method
            // shows TLogin.WrongPin and emits a single false without calling the service.
            if (cPin != Core.Storage.Settings.Login.Pin)
            {
                ShowToast(TLogin.WrongPin);
                return Observable.Return(false);
            }

            SetLoading(true);
            var resp = _service.ChangeUsername(email)
                .ParseResp<IList<ChangePinRequestDto>>()
                .CommandWrapper(OnError, SetLoading);

            return resp.Select((rsp) =>
            {
                if (rsp == null)
                    return false;

                Settings.Data.OfflineLogin.Email = email;
                Settings.Data.Save();
                Settings.Login.Email = email;
                Settings.Login.Save();
                // The pump side's saved login and user take the new e-mail too.
                var info = CORE.Storage.Settings.LoginInfo;
                info.Username = email;
                CORE.Storage.Settings.LoginInfo = info;
                // When no user is stored, only the login info takes the new e-mail.
                var user = CORE.Storage.Settings.User;
                if (user != null)
                {
                    user.Email = email;
                    CORE.Storage.Settings.User = user;
                }

                return true;
            });
        }

        public void ChangeSound(bool sound)
        {
            IDisposable subscription = null;
            // The service receives the flag as 1 or 0.
            subscription = _service.ChangeSound(sound ? 1 : 0)
                .ParseResp<IList<ChangePinRequestDto>>()
                .CommandWrapper(OnError, SetLoading).Subscribe(rsp =>
            {
                if (rsp == null)
                    return;
                
                // The local sound setting changes only after a non-null reply, so a failed call
                // keeps the old value.
                Settings.Data.OfflineLogin.Sound = sound;
                Settings.Data.Save();
                Settings.Login.Sound = sound;
                Settings.Login.Save();
                subscription?.Dispose();
            });
        }
    }
}
