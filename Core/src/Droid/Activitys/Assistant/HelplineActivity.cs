/*
 * Shows the helpline screen: a title, an assistance text and a call button whose visibility,
 * enabled state, label and click are all driven by HelplineViewModel. Views are looked up in
 * InjectViews and texts are set in SetLang. The bindings are disposed with
 * SubscriptionDisposables.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using Core;
using Core.Screens;
using Core.ViewModels.Assistant;
using Droid.Activitys.Base;
using ReactiveUI;
using System.Reactive.Disposables;

namespace Droid.Activitys.Assistant
{
    [Activity(Label = "HelplineActivity", ScreenOrientation = ScreenOrientation.Portrait)]
    public class HelplineActivity : BaseMenuActivity<HelplineViewModel>
    {
        /// <summary>
        /// Maps the view model's bool to the button's visibility. False uses Gone, so the hidden
        /// button also gives up its layout space.
        /// </summary>
        private bool ButtonVisibility
        {
            get { return CallButton.Visibility == Android.Views.ViewStates.Visible; }
            set { CallButton.Visibility = value ? Android.Views.ViewStates.Visible : Android.Views.ViewStates.Gone; }
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.ActivityHelpline);

            ViewModel = new HelplineViewModel();
            RegisterViewModel(ViewModel);
        }

        protected override void SetLang()
        {
            base.SetLang();

            MenuTitle.Text = THelpline.Title;
            AssitanceTextView.Text = THelpline.Assistance;
        }

        protected override void SetupUserInterface()
        {
            base.SetupUserInterface();
        }

        protected override void SetupReactiveSubscriptions()
        {
            base.SetupReactiveSubscriptions();

            this.OneWayBind(ViewModel, vm => vm.ButtonVisible, v => v.ButtonVisibility)
                .DisposeWith(SubscriptionDisposables);

            // The button can be shown by ButtonVisible yet still be disabled when CanMakePhoneCall
            // is false, and the phone number itself serves as its label.
            this.OneWayBind(ViewModel, vm => vm.CanMakePhoneCall, v => v.CallButton.Enabled)
                .DisposeWith(SubscriptionDisposables);

            this.OneWayBind(ViewModel, vm => vm.Phone, v => v.CallButton.Text)
                .DisposeWith(SubscriptionDisposables);

            // Tapping the button runs the view model's Call command.
            this.BindCommand(ViewModel, vm => vm.Call, v => v.CallButton)
                .DisposeWith(SubscriptionDisposables);
        }

        private TextView AssitanceTextView { get; set; }
        private Button CallButton { get; set; }

        protected override void InjectViews()
        {
            base.InjectViews();

            // SetLang and the bindings read these two views, so they stay null until this lookup
            // runs.
            AssitanceTextView = FindViewById<TextView>(Resource.Id.AssitanceTextView);
            CallButton = FindViewById<Button>(Resource.Id.CallButton);
        }
    }
}
