/*
 * Launcher screen with a login form, remember-me restore, a PIN reset dialog, a registration link
 * and a demo entry. A successful login optionally shows the tutorial, awaiting its result through
 * a TaskCompletionSource that OnActivityResult completes, then shows loading and asks for
 * Bluetooth permission and a scan. The demo button skips login, sets demo mode and login type
 * None, then connects. Connection events come from BaseActivity, which returns an unauthorized
 * pump user to this screen.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Reactive.Linq;
using System.Reactive.Disposables;
using Android.App;
using Android.OS;
using Android.Support.V7.App;
using Android.Views;
using Android.Widget;
using Android.Content.PM;
using Android.Content;
using Android.Text;
using Ralrarex;
using Ralrarex.Droid.Utils;
using Droid.Helpers;
using FFImageLoading;
using FFImageLoading.Transformations;
using Droid.Extensions;
using CORE.Model;
using CORE.Storage;
using Storage = CORE.Storage;
using CORE;
using CORE.ViewModels;
using static Ralrarex.Common.Messages;

namespace Droid.Activitys
{
    /// <summary>
    /// Entry activity of the app; orientation and screen-size changes do not recreate it.
    /// </summary>
    [Activity(Label = "LoginActivity", Theme = "@style/Theme.Base", MainLauncher = true,
        ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class LoginActivity : BaseActivity
    {
        /// <summary>
        /// While this scanner dialog is showing, login taps are ignored.
        /// </summary>
        BleScannerDialog _dialog;
        /// <summary>
        /// When true, OnResume skips relabeling the controls.
        /// </summary>
        bool orientation_changing;

        EditTextHelper editEmail;
        EditTextHelper editPin;
        CheckBox cbRememberMe;
        Button btnLogin;
        Button btnResetPin;
        Button btnRegister;
        Button btnDemo;
        ScrollView _scrollView;


        /// <summary>
        /// Returns false here, and OnCreate sets AdjustResize on the window itself before the base
        /// OnCreate runs.
        /// </summary>
        public override bool SetSoftInputMode => false;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            // With TestMode false, remembered credentials are restored with the checkbox checked.
            bool TestMode = false;
            try
            {
                Window.SetSoftInputMode(SoftInput.AdjustResize);

                base.OnCreate(savedInstanceState);

                SetContentView(Resource.Layout.Login);

                InjectViews();

                // Caps the PIN length at the larger of the two minimum sizes; for example,
                // minimums of 4 and 6 allow at most 6 characters.
                IInputFilter[] inputfilter = new IInputFilter[] { new InputFilterLengthFilter(Math.Max(Builder.AppMinPinSize, Builder.EmployeeMinPinSize)) };
                editPin.SetFilters(inputfilter);

                btnLogin.Click += OnLogin;
                btnResetPin.OnTouch(OnResetPIN);
                btnRegister.OnTouch(() => { StartActivity(typeof(RegisterActivity)); });
                btnDemo.OnTouch(() => {
                    CORE.UserState.UserStateMode = UserStateMode.DemoWithoutLogin;
                    Storage.Settings.LoginType = LoginType.None;
                    ConnectToDeviceAndGoToHomePage();
                });

                // Focusing either field scrolls the form to the bottom so the field stays visible
                // above the keyboard.
                editPin.WhenFocused.Subscribe(EditTextFocus);
                editEmail.WhenFocused.Subscribe(EditTextFocus);

                RunOnUiThread(() =>
                {
                    LoginInfo info = Storage.Settings.LoginInfo;
                    // Saved username and PIN fill the fields only when remember-me was stored;
                    // otherwise the fields are left as they are and the box is unchecked.
                    if (info.RememberMe)
                    {
                        editEmail.Text = info.Username;
                        editPin.Text = info.Password;
                        cbRememberMe.Checked = !TestMode;
                    }
                    else
                    {
                        cbRememberMe.Checked = false;
                    }
                });
            }
            catch (Exception ex)
            {
                DeviceLog.Log(ex);
            }

        }

        protected override void OnResume()
        {
            base.OnResume();
            // Labels are refreshed on every other resume, so a language change takes effect on
            // returning to this screen.
            if (orientation_changing)
                return;
            SetLang();
        }

        void EditTextFocus(bool focus)
        {
            // Scrolls 500 ms after focus is gained; losing focus does nothing.
            if (focus) _scrollView.PostDelayed(() => _scrollView.ScrollTo(0, _scrollView.Bottom), 500);
        }

        void SetLang()
        {
            btnLogin.Text = CORE.TLogin.Login;
            editPin.Hint = CORE.TLogin.Pin;
            btnResetPin.Text = CORE.TLogin.ResetPin;
            btnRegister.Text = CORE.TLogin.Register;
            btnDemo.Text = CORE.TPump.Demo;
            cbRememberMe.Text = CORE.TLogin.RememberMe;
            editEmail.Hint = CORE.TLogin.Email;
        }

        public async void OnLogin(object sender, EventArgs e)
        {
            try
            {
                if (_dialog != null && _dialog.IsShowing)
                    return; //Attends le retour du scan.
                // The finally block re-enables the button on every exit, including a failed login
                // or an early return.
                btnLogin.Enabled = false;

                // A false result stops here, so no tutorial, loading or scan happens.
                bool result = await AppViewModel.Wrap(Usermanager.TryLogin(editEmail.Text, editPin.Text, cbRememberMe.Checked));
                if (!result) return;
                if (Storage.Settings.ShowTutorial)
                    await StartActivityForResultAsync(typeof(TutorialActivity), TutorialActivity.RESULT);

                Loading(true);
                // Loading is shown before the permission request and scan start.
                RequestBlePermissionAndStartScan(true);
            }
            catch (Exception ex)
            {
                DeviceLog.Log(ex);
            }
            finally
            {
                btnLogin.Enabled = true;
            }
        }

        private void OnResetPIN()
        {
            try
            {
                var builder = new Android.Support.V7.App.AlertDialog.Builder(this, Resource.Style.CustomAlertDialog);
                builder.SetTitleWithFont(this, CORE.TLogin.ResetPin);

                View layout = LayoutInflater.Inflate(Resource.Layout.CustomAlertDialog, null);

                var email = layout.FindViewById<EditText>(Resource.Id.txt_email);
                email.Hint = CORE.TLogin.Email;
                email.InputType = InputTypes.TextVariationEmailAddress;
                var ok = layout.FindViewById<Button>(Resource.Id.btn_ok);
                ok.Text = TAlert.Ok;
                var cancel = layout.FindViewById<Button>(Resource.Id.btn_cancel);
                cancel.Text = TAlert.Cancel;
                builder.SetView(layout);

                var dialog = builder.Create();

                // The dialog stays open when the reset fails; on success it is dismissed and the
                // local cleared, so a later cancel tap does nothing.
                ok.OnTouch(async () =>
                {
                    bool result = await AppViewModel.Wrap(UserViewModel.TryResetPin(email.Text));
                    if (result)
                    {
                        dialog?.Dismiss();
                        dialog = null;
                    }
                });

                cancel.OnTouch(() =>
                {
                    dialog?.Dismiss();
                    dialog = null;
                });

                dialog.ShowWithTheme(new int[] { (int)DialogButtonType.Positive, (int)DialogButtonType.Negative });
            }
            catch (Exception ex)
            {
                DeviceLog.Log(ex);
            }
        }

        /// <summary>
        /// Only one pending result exists at a time; a new call replaces it.
        /// </summary>
        TaskCompletionSource<Result> _activityResult;

        Task<Result> StartActivityForResultAsync(Type activity, int requestCode)
        {
            _activityResult = new TaskCompletionSource<Result>();
            StartActivityForResult(activity, requestCode);
            return _activityResult.Task;
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            // Any request code completes the pending task; TrySetResult avoids an error when the
            // task is already complete, and the null check covers results with nothing pending.
            _activityResult?.TrySetResult(resultCode);
        }

        void InjectViews()
        {
            // The helpers wrap the raw views to provide Text, Hint, SetFilters and the WhenFocused
            // stream.
            editEmail = EditTextHelper.Create(this.FindViewById(Resource.Id.txt_email));
            editPin = EditTextHelper.Create(this.FindViewById(Resource.Id.txt_pin));
            cbRememberMe = FindViewById<CheckBox>(Resource.Id.cb_remember_me);
            btnLogin = FindViewById<Button>(Resource.Id.btn_login);
            btnResetPin = FindViewById<Button>(Resource.Id.btn_resetpin);
            btnRegister = FindViewById<Button>(Resource.Id.btn_register);
            btnDemo = FindViewById<Button>(Resource.Id.btn_demo);
            _scrollView = FindViewById<ScrollView>(Resource.Id.scroll_presentation);

            SetFonts();
        }

        void SetFonts()
        {
            btnLogin.Typeface = FontManager.Get(Ralrarex.Common.Fonts.OpenSans_Bold);
            btnResetPin.Typeface = FontManager.Get(Ralrarex.Common.Fonts.OpenSans_Bold);
            btnRegister.Typeface = FontManager.Get(Ralrarex.Common.Fonts.OpenSans_Bold);
            btnDemo.Typeface = FontManager.Get(Ralrarex.Common.Fonts.OpenSans_Regular);
            cbRememberMe.Typeface = FontManager.Get(Ralrarex.Common.Fonts.OpenSans_SemiBold);
        }
    }
}
