/*
 * Shows the helpline number and dials it. InitAsync fetches the number from the service and caches
 * it in Settings.Data. If the fetch fails, it falls back to the cached number. Phone then decides
 * both whether the call command can run and whether the call button is shown.
 */
using System.Reactive;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Plugin.Messaging;
using ReactiveUI;
using static Core.Screens.TGeneral;
using static Core.Storage.Settings;

namespace Core.ViewModels.Assistant
{
    public class HelplineViewModel : BaseViewModel
    {
        private string _phone = "";

        public HelplineViewModel()
        {
            // True whenever Phone is non-empty; used by both the command's can-execute check and
            // the button's visibility.
            var validate = this.WhenAnyValue(vm => vm.Phone, phone => !string.IsNullOrEmpty(phone));
            // The button also needs the device to be able to dial. CanMakePhoneCall is read on
            // each Phone change rather than observed, and the button starts hidden.
            _buttonVisible = validate.Select(visible => visible && CanMakePhoneCall).ToProperty(this, vm => vm.ButtonVisible, initialValue: false);
            Call = ReactiveCommand.Create(CallInternal, validate);
            WireCommand(Call);
        }

        public bool CanMakePhoneCall => CrossMessaging.Current.PhoneDialer.CanMakePhoneCall;

        public string Phone
        {
            get => _phone;
            set => this.RaiseAndSetIfChanged(ref _phone, value);
        }

        private ObservableAsPropertyHelper<bool> _buttonVisible;
        public bool ButtonVisible => _buttonVisible.Value;

        public ReactiveCommand<Unit, Unit> Call { get; }

        public override async Task InitAsync()
        {
            try
            {
                SetLoading(true);
                var rsp = await Service.GetHelplineAsync();
                if(!rsp.IsValid) throw rsp.AppException;

                // If data is null or empty, Phone becomes null without an exception, so the cached
                // number is neither updated nor used.
                Phone = rsp.data?.FirstOrDefault()?.phone_number;

                if (!string.IsNullOrEmpty(Phone))
                {
                    Core.Storage.Settings.Data.HelplinePhone = Phone;
                    Core.Storage.Settings.Data.Save();
                }
                
            }
            catch (System.Exception ex)
            {
                // The error is reported only when no number is cached; otherwise the cached number
                // is shown and the failure goes unreported.
                if (string.IsNullOrEmpty(Core.Storage.Settings.Data.HelplinePhone))
                {
                    OnError(ex);
                    return;
                }

                Phone = Core.Storage.Settings.Data.HelplinePhone;
                
            }
            finally
            {
                // Runs even after the early return in the catch block.
                SetLoading(false);
            }
        }

        private void CallInternal()
        {
            var phoneDialer = CrossMessaging.Current.PhoneDialer;
            phoneDialer.MakePhoneCall(Phone);
        }
    }
}
