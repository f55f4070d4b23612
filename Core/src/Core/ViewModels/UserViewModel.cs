/*
 * Image display settings, an image-with-text pair, and static user account actions. Each action
 * checks its input in a fixed order and toasts the first rule that fails. It checks connectivity
 * where needed, calls the service (mostly through AppViewModel.Wrap, so server errors reach the
 * error stream), toasts on success and returns whether it succeeded. The login type and the user
 * are read from Storage.Settings on every access.
 */
using System;
using System.Threading.Tasks;
using CORE.Services;
using CORE.Services.Dto;
using Plugin.Settings;
using Splat;
using CORE.Extensions;
using CORE.Model;
using static Ralrarex.Common.Messages;

namespace CORE.ViewModels
{
    public class ImageViewModel : ReactiveUI.ReactiveObject
    {
        private float _cornerRadius;

        public float CornerRadius
        {
            get { return _cornerRadius; }
            // A non-zero radius switches Transform to RoundCorner; setting the radius back to zero
            // leaves Transform as it was.
            set
            {
                _cornerRadius = value;
                if (HaveRoundCorners)
                    Transform = ImageTransform.RoundCorner;
            }
        }

        /// <summary>
        /// Any radius whose magnitude exceeds float.Epsilon counts, so negative values round
        /// corners too.
        /// </summary>
        public bool HaveRoundCorners => Math.Abs(CornerRadius) > float.Epsilon;
        public bool CleanOnInvalid { get; set; }

        public string Url { get; set; }
        public StorageType Storage { get; set; }
        public bool HaveAlpha { get; set; }
        public ImageViewModel ErrorPlaceholder { get; set; }
        public ImageTransform Transform { get; set; }
        public int DownsampleHeight { get; set; }
        public int DownsampleWidth { get; set; }
        public float Rotation { get; set; }
    }
    public class ImageDetailViewModel
    {
        public string Text { get; set; }

        public ImageViewModel Image { get; set; }
    }
    public static class UserViewModel
    {
        /// <summary>
        /// Resolved from NetUtils on each use rather than held.
        /// </summary>
        private static IService Service => NetUtils.Service;

        public static UserModel User => Storage.Settings.User;

        public static bool IsAdmin => Type == LoginType.Admin;

        /// <summary>
        /// Read from settings on each access, so a changed login takes effect at once for IsAdmin
        /// and the PIN rules.
        /// </summary>
        public static LoginType Type => Storage.Settings.LoginType;

        /// <summary>
        /// Checks empty fields first, then PIN length for the login type, then that the
        /// confirmation matches; the length must equal the configured size exactly, not merely
        /// reach it.
        /// </summary>
        public static async Task<bool> TryChangePin(string currentPin, string newPin, string newPinC)
        {
            try
            {
                if (string.IsNullOrEmpty(currentPin) || string.IsNullOrEmpty(newPin) || string.IsNullOrEmpty(newPinC))
                {
                    AppViewModel.Toast(THome.SM_S_EmptyFielError);
                    return false;
                }
                if (Type == LoginType.User && newPin.Length != Builder.AppMinPinSize)
                {
                    AppViewModel.Toast(THome.SM_S_Pin4Length);
                    return false;
                }
                if (Type == LoginType.Admin && newPin.Length != Builder.EmployeeMinPinSize)
                {
                    AppViewModel.Toast(THome.SM_S_Pin6Length);
                    return false;
                }
                if (newPin != newPinC)
                {
                    AppViewModel.Toast(THome.SM_S_ErrorNewPIN);
                    return false;
                }

                bool changePinDone = false;

                // User PINs change on the server after a connection-and-login check; a null or
                // invalid Wrap result leaves changePinDone false.
                if (Type == LoginType.User)
                {
                    var hasInternet = await NetUtils.HasInternetAndLogin();
                    if (!hasInternet)
                    {
                        AppViewModel.Toast(TAlert.NoInternet);
                        return false;
                    }

                    var changePin = await AppViewModel.Wrap(Service.ChangePin(currentPin, newPin, ""));
                    changePinDone = changePin != null && changePin.IsValid;
                }

                if (Type == LoginType.Admin)
                {
                    // The admin path calls the service without Wrap, so its exceptions reach the
                    // catch below; a login type that is neither User nor Admin leaves
                    // changePinDone false.
                    var changePin = await Service.ChangePinAdmin(currentPin, newPin);
                    changePinDone = changePin;
                }

                if (!changePinDone)
                    return false;

                AppViewModel.Toast(THome.SM_S_PINChanged);

                return true;
            }
            catch (Exception ex)
            {
                // Unexpected failures are logged and reported, and the method then returns false.
                DeviceLog.Log(ex);
                AppViewModel.OnError(new AppException(ex));
            }
            return false;
        }

        /// <summary>
        /// Runs the shared checks first, then either registers or saves an edit; pinC and privacy
        /// matter only when registering.
        /// </summary>
        public static async Task<bool> TryRegisterOrChangeUserData(RegisterDto userData, string pinC, bool privacy, bool register)
        {
            if (!Check())
                return false;

            if (register)
            {
                return await TryRegister(userData);
            }
            else
            {
                return await TryChangeUserData(userData);
            }

            // Rules are tried in order and only the first failure is toasted: company_name, name
            // and email format, then, for registration only, PIN length, PIN match and privacy
            // consent.
            bool Check()
            {
                if (string.IsNullOrEmpty(userData.company_name))
                {
                    AppViewModel.Toast(TRegister.Company + " " + TRegister.Mandatory);
                    return false;
                }
                if (string.IsNullOrEmpty(userData.name))
                {
                    AppViewModel.Toast(TRegister.Installer + " " + TRegister.Mandatory);
                    return false;
                }
                else if (!userData.email.IsValidEmail())
                {
                    AppViewModel.Toast(TRegister.ValidEmail);
                    return false;
                }
                else if (register && userData.pin.Length != Builder.AppMinPinSize)
                {
                    AppViewModel.Toast(TRegister.Length + 4);
                    return false;
                }
                else if (register && userData.pin != pinC)
                {
                    AppViewModel.Toast(TRegister.Match);
                    return false;
                }
                else if (register && !privacy)
                {
                    AppViewModel.Toast(TRegister.PrivacyCheck);
                    return false;
                }
                return true;
            }

        }

        /// <summary>
        /// Needs a connection and login, sends the editable fields from userData, and on success
        /// replaces the stored user with the first data item, so a valid reply must carry at least
        /// one.
        /// </summary>
        private static async Task<bool> TryChangeUserData(RegisterDto userData)
        {
            var hasInternet = await NetUtils.HasInternetAndLogin();
            if (!hasInternet)
            {
                AppViewModel.Toast(TAlert.NoInternet);
                return false;
            }

            ResponseDto<LoginRspDto> response = await AppViewModel.Wrap(Service.ChangeUserData(new ChangeDataDto
            {
                company_name = userData.company_name,
                nation = userData.nation,
                email = userData.email,
                name = userData.name
            }, ""));
            if (response != null && response.IsValid)
            {
                // Because User reads Storage.Settings, the new profile shows through
                // UserViewModel.User straight away.
                Storage.Settings.User = Converter.ToModel(response.data[0]);
                AppViewModel.Toast(TRegister.Updated);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Makes no connectivity check; Wrap returns null for any failure, so a non-null result
        /// means the server accepted the registration.
        /// </summary>
        private static async Task<bool> TryRegister(RegisterDto userData)
        {
            var processResult = await AppViewModel.Wrap(Service.Register(userData));
            if (processResult == null)
                return false;

            AppViewModel.Toast(TRegister.Registered);
            return true;
        }
        /// <summary>
        /// Checks for an empty address, then its format, and then tests the connection with
        /// CheckForInternetConn rather than HasInternetAndLogin.
        /// </summary>
        public static async Task<bool> TryResetPin(string email)
        {
            try
            {
                if (string.IsNullOrEmpty(email))
                {
                    AppViewModel.Toast(TLogin.Email + " " + TRegister.Mandatory);
                    return false;
                }
                if (!email.IsValidEmail())
                {
                    AppViewModel.Toast(TLogin.InvalidEmail);
                    return false;
                }
                var isInternet = await NetUtils.CheckForInternetConn();
                if (!isInternet)
                {
                    AppViewModel.Toast(TAlert.NoInternet);
                    return false;
                }
                var response = await AppViewModel.Wrap(Service.ResetPin(email));
                // Wrap already returns null for invalid replies, so this holds only on success.
                var success = response != null && response.IsValid;
                if (!success)
                    return false;

                AppViewModel.Toast(TLogin.PinReseted);
                return true;
            }
            catch (Exception ex)
            {
                DeviceLog.Log(ex);
                AppViewModel.OnError(new AppException(ex));
            }
            return false;
        }
    }
}
