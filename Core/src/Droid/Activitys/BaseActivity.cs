/*
 * Provides the activity behaviour shared by the app's screens: it sets orientation by device size,
 * shows app-wide toasts, the loading view and error dialogs, and runs a Bluetooth permission flow
 * that opens a device scanner. The feedback subscriptions are created in OnResume and disposed in
 * OnPause, so they exist only while the activity is in the foreground.
 * RequestBlePermissionAndStartScan awaits the task returned by CheckBlePermision. That task is
 * completed by RequestBlePermissions, by its explanation dialog or by OnRequestPermissionsResult,
 * and a true result opens the scanner, whose pick leads to ConnectToDeviceAndGoToHomePage. The
 * generic subclass adds a typed view model that is activated only between resume and pause.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Droid;
using ReactiveUI.AndroidSupport;
using CORE.Services.Dto;
using CORE.ViewModels;
using Core.ViewModels;
using Plugin.BLE.Abstractions.Contracts;
using CORE.Helpers;
using Android.Views;
using Android.Support.V7.App;
using Android.Support.V4.Content;
using CORE;
using Android.Support.V4.App;
using Android.Widget;
using Droid.Extensions;
using System.Threading;
using System.Threading.Tasks;
using CoreBluetooth.Device;
using ReactiveUI;
using AlertDialog = Android.Support.V7.App.AlertDialog;

namespace Droid.Activitys
{
    public abstract class BaseActivity : ReactiveAppCompatActivity
    {
        /// <summary>
        ///     Composite disposable to handle subscriptions that are only
        ///     applicable when activity is either partially visible or in full view
        /// </summary>
        protected CompositeDisposable SubscriptionDisposables { get; private set; } = new CompositeDisposable();
        public UserManager Usermanager { get; } = new UserManager();
        public const ScreenOrientation Orientation = ScreenOrientation.Landscape;
        /// <summary>
        /// Request code passed to RequestPermissions; OnRequestPermissionsResult passes results
        /// with any other code to the base only.
        /// </summary>
        const int MY_PERMISSIONS_REQUEST_BLUETOOTH = 1234;

        /// <summary>
        /// Read from a boolean resource, so its value follows whichever resource qualifier set
        /// Android selects for the current device.
        /// </summary>
        protected bool IsRuningOnTablet => Resources.GetBoolean(Resource.Boolean.isTablet);

        //  PAGE LIFECYCLE
        public virtual bool SetSoftInputMode { get => true; }
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            try
            {
                // Tablets are held in landscape and other devices in portrait. Each assignment
                // happens only when the requested orientation differs, so a value that already
                // matches is left untouched. Overriding SetSoftInputMode to false keeps the window
                // out of pan mode.
                if (IsRuningOnTablet && RequestedOrientation != BaseActivity.Orientation) RequestedOrientation = BaseActivity.Orientation;
                if (!IsRuningOnTablet && RequestedOrientation != ScreenOrientation.Portrait) RequestedOrientation = ScreenOrientation.Portrait;
                if (SetSoftInputMode) Window.SetSoftInputMode(SoftInput.AdjustPan);
            }
            catch (Exception ex) { DeviceLog.Log(ex); }
            
        }
        protected override void OnResume()
        {
            base.OnResume();
            // Subscriptions are rebuilt on every resume because OnPause disposes all of them. A
            // subclass override must call the base, or toasts, the loading view and error dialogs
            // stop working.
            SetupReactiveSubscriptions();
        }
        protected override void OnPause()
        {
            base.OnPause();
            // A disposed CompositeDisposable immediately disposes anything added to it later, so a
            // fresh instance must be in place before the next OnResume adds subscriptions.
            SubscriptionDisposables.Dispose();
            SubscriptionDisposables = new CompositeDisposable();
        }

        protected void InitViewModel(BaseViewModel vm)
        {
            // The async lambda becomes a fire-and-forget action on the UI thread, so InitViewModel
            // returns before InitAsync finishes and the caller cannot see its completion or
            // failure.
            RunOnUiThread(async () => { await vm.InitAsync(); });
        }


        /// <summary>
        ///     Subscribe to observables not dependent on activity's visibility.
        /// </summary>
        protected virtual void SetupReactiveObservables() { }

        /// <summary>
        /// Each subscription is added to SubscriptionDisposables, so it lasts from this call until
        /// the next OnPause.
        /// </summary>
        protected virtual void SetupReactiveSubscriptions()
        {
            //  EXCEPTIONS
            AppViewModel.WhenToast.Subscribe(ShowToast).DisposeWith(SubscriptionDisposables);
            AppViewModel.WhenLoading.Subscribe(Loading).DisposeWith(SubscriptionDisposables);
            AppViewModel.WhenError.Subscribe(OnError).DisposeWith(SubscriptionDisposables);
            // The listener streams are subscribed only if a listener exists at resume time; a
            // listener set later is picked up on the following resume.
            if (ConnexionState.Listener != null)
            {
                ConnexionState.Listener.DebugMessage.WhenUpdated.Subscribe(Console.WriteLine).DisposeWith(SubscriptionDisposables);
                ConnexionState.Listener.Toast.WhenUpdated.Subscribe(ShowToast).DisposeWith(SubscriptionDisposables);
                // An error from the listener also hides the loading view before the toast, so a
                // pending loader does not stay on screen.
                ConnexionState.Listener.ErrorMessage.WhenUpdated.Subscribe((err) =>
                {
                    Loading(false);
                    ShowToast(err);
                }).DisposeWith(SubscriptionDisposables);
                ConnexionState.Listener.LoadingState.WhenUpdated.Subscribe(Loading).DisposeWith(SubscriptionDisposables);
            }
        }

        /// <summary>
        /// Affiche des infomation à l'utilisateur
        /// </summary>
        /// <param name="msg"></param>
        public void ShowToast(string msg)
        {
            Toast.MakeText(this, msg, ToastLength.Short).Show();
        }

        /// <summary>
        /// Affiche le loader
        /// </summary>
        public void Loading(bool show)
        {
            if (show) Droid.Loading.ShowLoadingView(this);
            else Droid.Loading.HideLoadingView(this);
        }

        protected void OnError(AppException ex)
        {
            AlertDialog.Builder d = new AlertDialog.Builder(this, Resource.Style.AlertDialogTheme);
            d.SetTitleWithFont(this, TAlert.Error);
            // Either ex or its inner Exception may be null, and then the dialog shows no message;
            // the OK button only closes it.
            d.SetMessage(ex?.Exception?.Message);
            d.SetPositiveButton(TAlert.Ok, (sender, e) => {});
            AlertDialog show = d.Create();
            show.ShowWithTheme((int)DialogButtonType.Positive);
        }

        /// <summary>
        /// async void: the caller cannot await this method, so every failure is caught and logged
        /// here. allowClose is passed straight to the scanner dialog.
        /// </summary>
        public async void RequestBlePermissionAndStartScan(bool allowClose = false)
        {
            try
            {
                // The loader stays up for the whole permission check, including any explanation
                // dialog or system prompt, and is hidden before either outcome is shown.
                Loading(true);

                var result = await CheckBlePermision();
                Loading(false);

                //Result
                if (result)
                {
                    try
                    {
                        // A scanner dialog left from an earlier call is dismissed first, so only
                        // one is open at a time.
                        _bleScanDialog?.Dismiss();
                        _bleScanDialog = new BleScannerDialog(this, ConnectToDeviceAndGoToHomePage, allowClose);
                        _bleScanDialog.Show();
                    }
                    catch (Exception ex) { DeviceLog.Log(ex); }
                }
                else
                {
                    //Echec
                    AlertDialog.Builder d = new AlertDialog.Builder(this, Resource.Style.AlertDialogTheme);
                    // The refusal dialog cannot be dismissed by back or by tapping outside it; its
                    // only button finishes the activity.
                    d.SetCancelable(false);
                    d.SetTitle(TAlert.Warning);
                    d.SetMessage(TPump.PermissionsErr);
                    d.SetPositiveButton(TAlert.Ok, (s1, e1) =>
                    {
                        Finish();
                    });
                    AlertDialog show = d.Create();
                    show.ShowWithTheme((int)DialogButtonType.Positive);
                }
            }
            catch (Exception ex) { DeviceLog.Log(ex); }
        }

        /// <summary>
        /// Shared by the request and every completion path. CheckBlePermision replaces it for each
        /// check, and all completions use TrySetResult, so only the first outcome counts and later
        /// ones are ignored.
        /// </summary>
        private TaskCompletionSource<bool> _checkPremissionTaskCompletionSource;
        private Task<bool> CheckBlePermision()
        {
            _checkPremissionTaskCompletionSource = new TaskCompletionSource<bool>();
            // The check starts on a thread-pool thread; the paths that show UI switch back with
            // RunOnUiThread, and the returned task completes from whichever path decides first.
            ThreadPool.QueueUserWorkItem((_) => RequestBlePermissions());
            return _checkPremissionTaskCompletionSource.Task;
        }

        public async void ConnectToDeviceAndGoToHomePage(IDevice device = null)
        {
            // A null device selects the demo pump instead of a Bluetooth one, so both go through
            // the same switch and navigation.
            IPumpDevice pumpDevice = device == null ? (IPumpDevice)new CoreBluetooth.Device.DemoPumpDevice() : new BlePumpDevice(device);
            // The device switch is awaited before HomeActivity starts so the home screen opens
            // with the new device already set; a failed switch is logged and opens nothing.
            try { await CoreBluetooth.Device.ConnexionState.ChangeDevice(pumpDevice); }
            catch (Exception ex) { DeviceLog.Log(ex); return; }
            Intent intent = new Intent(this, typeof(HomeActivity));
            StartActivity(intent); // Start new HomeActivity
        }

        BleScannerDialog _bleScanDialog;

        /// <summary>
        /// first is true on the initial call. The explanation dialog's OK button calls again with
        /// false, which skips the explanation check and goes straight to the system permission
        /// request.
        /// </summary>
        private void RequestBlePermissions(bool first = true)
        {
            try
            {
                //Checks Permition
                if (ActivityCompat.CheckSelfPermission(this, Manifest.Permission.WriteExternalStorage) == Permission.Granted
                    && ActivityCompat.CheckSelfPermission(this, Manifest.Permission.ReadExternalStorage) == Permission.Granted
                    && ActivityCompat.CheckSelfPermission(this, Manifest.Permission.Bluetooth) == Permission.Granted
                    && ActivityCompat.CheckSelfPermission(this, Manifest.Permission.BluetoothAdmin) == Permission.Granted
                    && ActivityCompat.CheckSelfPermission(this, Manifest.Permission.AccessFineLocation) == Permission.Granted
                    && ActivityCompat.CheckSelfPermission(this, Manifest.Permission.AccessCoarseLocation) == Permission.Granted
                    && ActivityCompat.CheckSelfPermission(this, Manifest.Permission.Internet) == Permission.Granted)
                {
                    // All seven permissions are already granted, so the check completes with true
                    // and no prompt is shown.
                    _checkPremissionTaskCompletionSource?.TrySetResult(true);
                    return;
                }

                //Request Permitions
                if (first && (ActivityCompat.ShouldShowRequestPermissionRationale(this, Manifest.Permission.WriteExternalStorage) ||
                                ActivityCompat.ShouldShowRequestPermissionRationale(this, Manifest.Permission.ReadExternalStorage) ||
                                ActivityCompat.ShouldShowRequestPermissionRationale(this, Manifest.Permission.Bluetooth) ||
                                ActivityCompat.ShouldShowRequestPermissionRationale(this, Manifest.Permission.BluetoothAdmin) ||
                                ActivityCompat.ShouldShowRequestPermissionRationale(this, Manifest.Permission.AccessFineLocation) ||
                                ActivityCompat.ShouldShowRequestPermissionRationale(this, Manifest.Permission.AccessCoarseLocation) ||
                                ActivityCompat.ShouldShowRequestPermissionRationale(this, Manifest.Permission.Internet)))
                {
                    //Request Explain to user
                    RunOnUiThread(() =>
                    {
                        AlertDialog.Builder d = new AlertDialog.Builder(this, Resource.Style.AlertDialogTheme);
                        d.SetCancelable(false);
                        d.SetTitle(TPump.Bluetooth);
                        d.SetMessage(TPump.PermissionsMsg);

                        if (first)
                        {
                            // OK asks again with first set to false, so the system prompt follows
                            // the explanation; Cancel completes the check with false.
                            d.SetPositiveButton(TAlert.Ok, (sender, e) =>
                            {
                                RequestBlePermissions(false);
                            });
                            d.SetNegativeButton(TAlert.Cancel, (sender, e) =>
                            {
                                _checkPremissionTaskCompletionSource?.TrySetResult(false);
                            });
                            AlertDialog show = d.Create();
                            show.ShowWithTheme((int)DialogButtonType.Positive, (int)DialogButtonType.Negative);
                        }
                        else
                        {
                            d.SetNegativeButton(TAlert.Close, (sender, e) =>
                            {
                                _checkPremissionTaskCompletionSource?.TrySetResult(false);
                            });
                            AlertDialog show = d.Create();
                            show.ShowWithTheme((int)DialogButtonType.Negative);
                        }
                    });
                }
                else
                {
                    //Request Permitions
                    ActivityCompat.RequestPermissions(this,
                    new System.String[]
                    {
                       Manifest.Permission.WriteExternalStorage,
                       Manifest.Permission.ReadExternalStorage,
                       Manifest.Permission.Bluetooth,
                       Manifest.Permission.BluetoothAdmin,
                       Manifest.Permission.AccessFineLocation,
                       Manifest.Permission.AccessCoarseLocation,
                       Manifest.Permission.Internet
                    }, MY_PERMISSIONS_REQUEST_BLUETOOTH);
                }
            }
            catch (Exception ex)
            {
                // A failure anywhere in the check completes it with false, so the awaiting caller
                // is not left waiting.
                DeviceLog.Log(ex);
                _checkPremissionTaskCompletionSource?.TrySetResult(false);
            }
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            try
            {
                base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
                // Results for other request codes go to the base only and leave the pending check
                // untouched.
                if (requestCode == MY_PERMISSIONS_REQUEST_BLUETOOTH)
                {
                    // Every returned grant must be Granted; an empty result array counts as a
                    // refusal.
                    if (CheckIfAppHasPermissions(grantResults))
                    {
                        _checkPremissionTaskCompletionSource?.TrySetResult(true);
                    }
                    else
                    {
                        _checkPremissionTaskCompletionSource?.TrySetResult(false);
                    }
                }
            }
            catch (Exception ex)
            {
                DeviceLog.Log(ex);
                _checkPremissionTaskCompletionSource?.TrySetResult(false);
            }
            
        }

        /// <summary>
        /// Check if all permissions are granted
        /// </summary>
        protected bool CheckIfAppHasPermissions(Android.Content.PM.Permission[] list)
        {
            // Example: [Granted, Granted] gives true, [Granted, Denied] returns false at the
            // second entry, and null or an empty array gives false.
            if (list == null || list.Length == 0) return false;
            foreach (var result in list) { if (result != Android.Content.PM.Permission.Granted) { return false; } }
            return true;
        }

    }

    /// <summary>
    /// Adds a typed view model for ReactiveUI bindings and drives that view model's activation from
    /// OnResume and OnPause.
    /// </summary>
    public abstract class BaseActivity<T> : BaseActivity, IViewFor<T>
        where T : ReactiveObject
    {
        /// <summary>
        /// True only between OnResume and OnPause; ActivateViewModel activates the view model only
        /// while this holds.
        /// </summary>
        bool _isActive;
        IDisposable _activatedDisp;

        public T ViewModel
        {
            get => _viewModel;
            set
            {
                // The old activation is disposed before the swap, so the previous view model is
                // deactivated; the new one is activated straight away if the activity is resumed.
                _activatedDisp?.Dispose();
                this.RaiseAndSetIfChanged(ref _viewModel, value);
                ActivateViewModel();
            }
        }
        T _viewModel;

        object IViewFor.ViewModel
        {
            get { return _viewModel; }
            // A value that is not a T throws an InvalidCastException here.
            set { ViewModel = (T)value; }
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        protected override void OnResume()
        {
            base.OnResume();
            // Set after base.OnResume, so the base subscriptions exist before the view model is
            // activated.
            _isActive = true;

            ActivateViewModel();
        }

        protected override void OnPause()
        {
            base.OnPause();
            _isActive = false;

            // With _isActive now false, this call only disposes the current activation.
            ActivateViewModel();
        }

        void ActivateViewModel()
        {
            _activatedDisp?.Dispose();

            if (ViewModel is IActivatableViewModel vmSupportingActivation
                && _isActive)
                _activatedDisp = vmSupportingActivation.Activator.Activate();
        }
    }
}
