/*
 * Changes the account e-mail after checking the current PIN. The PIN field is masked, and each tap
 * on Change calls ChangeDataViewModel.ChangeUsername and observes its result on the main thread. A
 * true result shows a confirmation that can't be dismissed by touching outside, and its button
 * goes to the home screen.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using Core.Screens;
using Core.ViewModels;
using Droid.Activitys.Base;
using Droid.Extensions;
using Droid.Fragments;
using Droid.Utils;
using ReactiveUI;
using Rx.Extensions;

namespace Droid.Activitys.User
{
    /// <summary>
    /// Changes the user's e-mail (the user name) after the current PIN is given.
    /// </summary>
    [Activity(Label = "ChangeUsernameActivity", ScreenOrientation = ScreenOrientation.Portrait)]
    public class ChangeUsernameActivity : BaseMenuActivity<ChangeDataViewModel>
    {
        private TextView Title { get; set; }
        private EditText Pin { get; set; }
        private EditText Email { get; set; }
        private Button Change { get; set; }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.ActivityChangeUsername);
        }

        protected override void InjectViews()
        {
            Title = FindViewById<TextView>(Resource.Id.Title);
            Pin = FindViewById<EditText>(Resource.Id.CPinText);
            Email = FindViewById<EditText>(Resource.Id.EmailEditText);
            Change = FindViewById<Button>(Resource.Id.Change);
        }

        protected override void SetupUserInterface()
        {
            base.SetupUserInterface();
            // Shows asterisks in place of the typed PIN digits.
            Pin.TransformationMethod = new AsteriskPasswordTransformationMethod();
            ViewModel = new ChangeDataViewModel();
            RegisterViewModel(ViewModel);
        }

        protected override void SetLang()
        {
            base.SetLang();
            Title.Text = TChangeUsername.Title;
            // The PIN hint reuses the change-PIN screen's current-PIN text.
            Pin.SetHintCompat(TChangePin.CPin);
            Email.SetHintCompat(TChangeUsername.Email);
            Change.Text = TChangeUsername.Change;
        }

        protected override void SetupReactiveSubscriptions()
        {
            base.SetupReactiveSubscriptions();
            Change.WhenClick(OnChangeClick).DisposeWith(SubscriptionDisposables);
        }

        /// <summary>
        /// Every tap starts a new call and subscription, kept in SubscriptionDisposables so it ends
        /// with the screen.
        /// </summary>
        private void OnChangeClick()
        {
            ViewModel.ChangeUsername(Pin.Text, Email.Text)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(rsp =>
                {
                    // A false result leaves the screen as it is, with no dialog.
                    if (!rsp)
                        return;
                    new DefaultDialog.Builder()
                        .SetImg(Resource.Drawable.check)
                        .SetTitle(TChangeUsername.Dialog.Message)
                        .SetButtonLeft(TChangeUsername.Dialog.Button, () => StartNewActivity(typeof(Menu.HomeActivity)))
                        .SetDismissOnOutsideTouch(false)
                        .Create()
                        .Show(SupportFragmentManager, "dialog_app");
                }).DisposeWith(SubscriptionDisposables);
        }
    }
}
