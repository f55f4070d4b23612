/*
 * Shows the cover firmware version and runs its update. Without has_update the version is checked
 * on opening, and the state is redrawn when the check ends. The update is started with this screen
 * as the connection listener; its progress and end come back through the view model's streams on
 * the main thread. Only the connection's errors and loading calls do anything here.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using Core.Screens;
using Core.ViewModels;
using CoreBluetooth;
using CoreBluetooth.Interfaces;
using Droid.Activitys.Base;
using Droid.Service;
using ReactiveUI;
using Rx.Extensions;

namespace Droid.Activitys.Menu
{
    /// <summary>
    /// The cover's firmware version and its update. With the extra has_update the version was just
    /// checked (by HomeActivity); otherwise it is checked on opening.
    /// </summary>
    [Activity(Label = "UpdateActivity", ScreenOrientation = ScreenOrientation.Portrait)]
    public class UpdateActivity : BaseMenuActivity<UpdateViewModel>, IConnexion
    {
        private TextView Version { get; set; }
        private TextView State { get; set; }
        private ProgressBar Progress { get; set; }
        private Button UpdateButton { get; set; }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.ActivityUpdate);
        }

        protected override void InjectViews()
        {
            Version = FindViewById<TextView>(Resource.Id.update_version_tv);
            State = FindViewById<TextView>(Resource.Id.update_state_tv);
            Progress = FindViewById<ProgressBar>(Resource.Id.update_progress);
            UpdateButton = FindViewById<Button>(Resource.Id.update_btn);
        }

        /// <summary>
        /// When the await is reached, SetContentView carries on to SetLang, so ShowState first
        /// draws the state from before the check and then again after CheckVersion. With has_update
        /// set, no check runs and SetLang's ShowState is all that is drawn.
        /// </summary>
        protected override async void SetupUserInterface()
        {
            base.SetupUserInterface();
            ViewModel = new UpdateViewModel();
            RegisterViewModel(ViewModel);
            if (Intent.GetBooleanExtra("has_update", false))
                return;
            Loading(true);
            await ViewModel.CheckVersion();
            Loading(false);
            RunOnUiThread(ShowState);
        }

        protected override void SetLang()
        {
            base.SetLang();
            MenuTitle.Text = TUpdate.Title;
            UpdateButton.Text = TUpdate.Update;
            ShowState();
        }

        private void ShowState()
        {
            Version.Text = $"{TUpdate.Version} {ViewModel.Model?.CurrentTelranexVersion}";
            // No firmware shows NoFirmware, otherwise up to date or a new update; the button is
            // hidden only when IsUpToDate is true.
            State.Text = !ViewModel.HasFirmware ? TUpdate.NoFirmware : ViewModel.IsUpToDate ? TUpdate.UpToDate : TUpdate.NewUpdate;
            UpdateButton.Visibility = ViewModel.IsUpToDate ? ViewStates.Gone : ViewStates.Visible;
        }

        protected override void SetupReactiveSubscriptions()
        {
            base.SetupReactiveSubscriptions();
            // Gives the view model this screen's disposables, so its subscriptions end along with
            // the screen's.
            ViewModel.SetSubscriptionDisposables(SubscriptionDisposables);
            ViewModel.WhenUpdateProgressChanged.ObserveOn(RxApp.MainThreadScheduler).Subscribe(p =>
            {
                Progress.Progress = p;
                State.Text = TUpdate.UpdateInProgress;
            }).DisposeWith(SubscriptionDisposables);
            ViewModel.WhenUpdateDone.ObserveOn(RxApp.MainThreadScheduler).Subscribe(success =>
            {
                ShowState();
                // ShowState runs first to refresh version and button, and then its state text is
                // replaced by the update's result.
                State.Text = success ? TUpdate.UpdateCompleted : TUpdate.UpdateFaild;
                UpdateButton.Enabled = true;
            }).DisposeWith(SubscriptionDisposables);
            UpdateButton.WhenClick(() =>
            {
                // Disabled until WhenUpdateDone re-enables it, so a second tap cannot start
                // another update while one runs.
                UpdateButton.Enabled = false;
                ViewModel.Update(this, new Notify());
            }).DisposeWith(SubscriptionDisposables);
        }

        /// <summary>
        /// Connection errors are posted to the UI thread before the toast is shown.
        /// </summary>
        void IConnexion.Error(string err) => RunOnUiThread(() => ShowToast(err));
        void IConnexion.ShowLoading() => Loading(true);
        void IConnexion.HideLoading() => Loading(false);
        void IConnexion.Connected(string fw) { }
        void IConnexion.Disconnected() { }
        void IConnexion.MechanicalKey(bool off) { }
        void IConnexion.ReqUpdate() { }
        void IConnexion.Trouble() { }
        void IConnexion.EndCmd() { }
        void IConnexion.StatusTypeUpdate(StatusType type) { }
        void IConnexion.StatusUpdate(Status status, bool value) { }
        void IConnexion.CoverPercent(int percent) { }
        void IConnexion.Debug(string msg) { }
    }
}
