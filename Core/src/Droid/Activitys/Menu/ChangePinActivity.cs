/*
 * Lets the user change their PIN through three masked fields: the current PIN, the new PIN and a
 * repeat of the new one. Eye icons beside the current and new fields show the plain digits only
 * while they are pressed. A tap on Change runs IsValid, disables the button and sends the current
 * and new PIN through ChangeDataViewModel.ChangePin. A true answer opens a success dialog that
 * leads to HomeActivity, and a false one shows a toast. Exceptions passed to Error become an error
 * dialog on the UI thread.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Ralrarex.Droid.Widgets;
using Ralrarex.Droid.Anim.Views;
using Ralrarex.Droid.Anim;
using Droid.Adapters;
using Droid.Activitys.Base;
using Droid.Extensions;
using Droid.Fragments;
using Droid.Utils;
using Rx.Extensions;
using System;
using Core.ViewModels;
using System.Reactive.Linq;
using Droid.Adpaters;
using System.Linq;
using Core.Screens;
using Plugin.ExternalMaps;
using Plugin.ExternalMaps.Abstractions;
using System.Reactive.Disposables;
using Android.Support.Design.Widget;

namespace Droid.Activitys.Menu
{
    [Activity(Label = "ChangePinActivity", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class ChangePinActivity : BaseMenuActivity
    {
        TextView Title { get; set; }
        Android.Widget.EditText CPinText { get; set; }
        Android.Widget.EditText NPinText { get; set; }
        Android.Widget.EditText VPinText { get; set; }
        Button Change { get; set; }
        ChangeDataViewModel ViewModel { get; set; }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.ActivityChangePin);
        }

        protected override void SetupUserInterface()
        {
            base.SetupUserInterface();

            // One masking instance is shared by all three fields and reused whenever a revealed
            // field is masked again.
            AsteriskPasswordTransformationMethod apt = new AsteriskPasswordTransformationMethod();

            // Caret position of the current PIN field, captured by the handler below; it is saved
            // before the transformation is swapped and restored after, so the caret stays where
            // the user left it.
            int _selectionC = 0;
            CPinView.Touch += (sernder, e) =>
            {
                switch (e.Event.ActionMasked)
                {
                    // Pressing the eye removes the mask, so the digits show while the finger is
                    // down.
                    case MotionEventActions.Down:
                        _selectionC = CPinText.SelectionStart;
                        CPinText.TransformationMethod = null;
                        CPinText.SetSelection(_selectionC);
                        break;
                    case MotionEventActions.Up:
                    // Cancel is handled like Up, so the field is masked again even when the
                    // gesture is taken away before release.
                    case MotionEventActions.Cancel:
                        _selectionC = CPinText.SelectionStart;
                        CPinText.TransformationMethod = apt;
                        CPinText.SetSelection(_selectionC);
                        break;
                }
            };

            // Gives the new PIN the same reveal-while-pressed handling; the repeat field has no
            // eye and stays masked.
            int _selectionN = 0;
            NPinView.Touch += (sernder, e) =>
            {
                switch (e.Event.ActionMasked)
                {
                    case MotionEventActions.Down:
                        _selectionN = NPinText.SelectionStart;
                        NPinText.TransformationMethod = null;
                        NPinText.SetSelection(_selectionN);
                        break;
                    case MotionEventActions.Up:
                    case MotionEventActions.Cancel:
                        _selectionN = NPinText.SelectionStart;
                        NPinText.TransformationMethod = apt;
                        NPinText.SetSelection(_selectionN);
                        break;
                }
            };

            // All three fields start masked.
            CPinText.TransformationMethod = apt;
            NPinText.TransformationMethod = apt;
            VPinText.TransformationMethod = apt;

            ViewModel = new ChangeDataViewModel();

            RegisterViewModel(ViewModel);
        }

        TextInputLayout CPinLayout { get; set; }
        ImageView CPinView { get; set; }
        TextInputLayout NPinLayout { get; set; }
        ImageView NPinView { get; set; }
        TextInputLayout VPinLayout { get; set; }

        protected override void SetLang()
        {
            base.SetLang();
            Title.Text = TChangePin.Title;
            CPinLayout.Hint = TChangePin.CPin;
            NPinLayout.Hint = TChangePin.NPin;
            VPinLayout.Hint = TChangePin.VPin;
            Change.Text = TChangePin.Change;
        }

        protected override void SetupReactiveSubscriptions()
        {
            base.SetupReactiveSubscriptions();
            // A pause drops an answer still pending, so the button is usable again on resume.
            Change.Enabled = true;
            Change.WhenClick(OnChangePinClick)
                .DisposeWith(SubscriptionDisposables);
        }

        /// <summary>
        /// When validation fails, the errors are shown on the fields and nothing is sent. The
        /// button is disabled before the request, so further taps can't send it again while it is
        /// pending.
        /// </summary>
        private void OnChangePinClick()
        {
            if (!IsValid())
                return;
            Change.Enabled = false;

            ViewModel.ChangePin(CPinText.Text, NPinText.Text)
                .Subscribe((rsp) =>
                {
                    // The button stays disabled until the server has answered.
                    RunOnUiThread(() => Change.Enabled = true);
                    // A false answer shows the general error toast and leaves the form as it is,
                    // so the user can try again.
                    if (!rsp)
                    {
                        ShowToast(TGeneral.GeneralError);
                        return;
                    }
                    // On success the dialog can't be closed by tapping outside it, so the user
                    // leaves through its button, which starts HomeActivity.
                    DefaultDialog dialog = new DefaultDialog.Builder()
                        .SetImg(Resource.Drawable.check)
                        .SetTitle(TChangePin.Dialog.Message)
                        .SetButtonLeft(TChangePin.Dialog.Button, () =>
                        {
                            this.StartNewActivity(typeof(HomeActivity));
                        })
                        .SetDismissOnOutsideTouch(false)
                        .Create();
                    dialog.Show(this.SupportFragmentManager, "dialog_app");
                }).DisposeWith(SubscriptionDisposables);
        }

        /// <summary>
        /// Turns an exception into a dialog, on the UI thread because the call may come from
        /// elsewhere. Exceptions that AppException marks as already handled show nothing. A Refit
        /// ApiException has its body read as ResponseDto and its error text shown. One whose Data
        /// holds the "app_ex" key shows its own message, and anything else shows the general error.
        /// </summary>
        public override void Error(Exception exception)
        {
            RunOnUiThread(() =>
            {
                try
                {
                    var appException = new Core.AppException(exception);
                    if (appException != null && appException.HasHandle)
                        return;

                    if (appException.Exception is Refit.ApiException apiException)
                    {
                        var response = apiException.GetContentAs<Core.Dto.ResponseDto<object>>();
                        ShowErrorDialog(response.ErrorOrGeneralError);
                    }
                    else if (appException.Exception.Data.Contains("app_ex"))
                    {
                        ShowErrorDialog(appException.Exception.Message);
                    }
                    else
                    {
                        ShowErrorDialog(TGeneral.GeneralError);
                    }

                }
                catch
                {
                    // Reached when reading the error fails, for example when a response body can't
                    // be read as ResponseDto, so the user still gets a message.
                    ShowErrorDialog(TGeneral.GeneralError);
                }
            });
        }

        /// <summary>
        /// Checks every field without stopping at the first failure, so all errors show at once,
        /// and clears the error of each field that passes so old messages go away. An empty field
        /// gets the required-field error, and a PIN shorter or longer than PinLength gets the
        /// length error.
        /// </summary>
        private bool IsValid()
        {
            bool isValid = true;
            if (CPinText.Text.Length == 0)
            {
                CPinLayout.Error = TGeneral.RequiredField;
                isValid = false;
            }
            else if (CPinText.Text.Length != Core.Constants.PinLength)
            {
                CPinLayout.Error = TRegister.PinLength;
                isValid = false;
            }
            else
                CPinLayout.Error = "";

            if (NPinText.Text.Length == 0)
            {
                NPinLayout.Error = TGeneral.RequiredField;
                isValid = false;
            }
            else if (NPinText.Text.Length != Core.Constants.PinLength)
            {
                NPinLayout.Error = TRegister.PinLength;
                isValid = false;
            }
            else
                NPinLayout.Error = "";
            // The repeat field is only compared with the new PIN, so its own length isn't checked;
            // any mismatch fails, including an empty repeat.
            if (VPinText.Text != NPinText.Text)
            {
                VPinLayout.Error = TRegister.MatchPin;
                isValid = false;
            }
            else
                VPinLayout.Error = "";
            return isValid;
        }

        /// <summary>
        /// Looks up every view that the other methods use; these must be set before
        /// SetupUserInterface and SetLang touch them.
        /// </summary>
        protected override void InjectViews()
        {
            Title = FindViewById<TextView>(Resource.Id.Title);
            CPinLayout = FindViewById<TextInputLayout>(Resource.Id.CPinLayout);
            CPinText = FindViewById<Android.Widget.EditText>(Resource.Id.CPinText);
            CPinView = FindViewById<ImageView>(Resource.Id.CPinView);
            NPinLayout = FindViewById<TextInputLayout>(Resource.Id.NPinLayout);
            NPinText = FindViewById<Android.Widget.EditText>(Resource.Id.NPinText);
            NPinView = FindViewById<ImageView>(Resource.Id.NPinView);
            VPinLayout = FindViewById<TextInputLayout>(Resource.Id.VPinLayout);
            VPinText = FindViewById<Android.Widget.EditText>(Resource.Id.VPinText);
            Change = FindViewById<Button>(Resource.Id.Change);
        }
    }
}
