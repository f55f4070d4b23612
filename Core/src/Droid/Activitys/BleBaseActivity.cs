/*
 * Turns Bluetooth connection events into UI reactions for the activities derived from it. It
 * subscribes to the lost-connection, establishing, buffers-emptied and connection-state streams of
 * ConnexionState and adds each subscription to SubscriptionDisposables, so disposing that
 * container ends all of them. For each connection state it logs an event, usually clears the
 * loading indicator, and picks a connect-dialog state. Error-like states (junk, unauthorized,
 * busy, cancel, setting, failure, inaccurate) show their own dialog state only while the pairing
 * dialog is open, and hide the dialog otherwise. The askedToConnect flag makes only the first
 * SERVICES state wait for establishing to finish.
 */
using System;
using System.Linq;
using ReactiveUI;
using System.Reactive.Disposables;
using Android.OS;
using Android.Content;
using Android.Views;
using Android.Support.V7.App;
using CORE;
using CoreBluetooth.Device.ConnexionState;
using Droid.Dialogs;
using CORE.ViewModels;
using Device = CoreBluetooth.Device.ConnexionState.Device;
using Ralrarex.Droid.Bindings;
using System.Threading.Tasks;
using CORE.Resources;
using Microsoft.AppCenter.Analytics;
using Android.Content.PM;
using SE.Bluetooth.BluetoothClassic;
using CoreBluetooth.Device;

namespace Droid.Activitys
{
    /// <summary>
    /// Abstract base, so only subclasses such as LoginActivity and HomeActivity run these
    /// subscriptions, through the base activity's call to SetupReactiveSubscriptions.
    /// </summary>
    public abstract class BaseActivity : BleActivity
    {
        /// <summary>
        /// Its IsShowing value decides whether an error state is shown in detail or the dialog is
        /// simply hidden; a null dialog counts as not showing because of the "== true" checks.
        /// </summary>
        PumpPairingDialog _dialogPairing;
        /// <summary>
        /// Set to true on the first SERVICES state and not reset anywhere in this class, so later
        /// SERVICES states skip the wait.
        /// </summary>
        bool askedToConnect = false;

        protected override void SetupReactiveSubscriptions()
        {
            // Base subscriptions are set up first, then these are added to the same
            // SubscriptionDisposables container.
            base.SetupReactiveSubscriptions();

            // A lost connection only refreshes the loading view, with a text holding the class
            // name and whether the connect dialog is showing.
            ConnexionState.UnexpectedConnectionLost.Subscribe(t =>
            {
                UpdateViewModelLoading(this.GetType().Name + " BaseActivity " + "ConnectionLost ConnectDialog.isShowing : " + IsConnectDialogShowing);
            }).DisposeWith(SubscriptionDisposables);

            ConnexionState.FoundDeviceIndex.Subscribe(index =>
            {
            }).DisposeWith(SubscriptionDisposables);

            // Each time the write buffers empty, the handler waits 500 ms and then hides loading,
            // tagged with the class name.
            Task.WhenAll(ConnexionState.EmptyWrittingBuffers.Subscribe(async t =>
            {
                await Task.Delay(500);
                DisableLoading(this.GetType().Name + " EmptyWrittingBuffers");
            }).DisposeWith(SubscriptionDisposables));

            Task.WhenAll(ConnexionState.ConnectionEstablishing.Subscribe(t =>
            {
                // The connect dialog opens on establishing only on tablets; on phones nothing
                // opens. When establishing ends, the dialog is hidden on every device with the
                // argument 100.
                if (t.Establishing && IsRuningOnTablet)
                {
                    ShowStateDialog(ConnectDialogState.SHOW);
                }
                else if(!t.Establishing)
                {
                    ShowStateDialog(ConnectDialogState.HIDE, 100);
                }
                     
            }).DisposeWith(SubscriptionDisposables));


            Task.WhenAll(ConnexionState.ConnectionStateChanged.Subscribe(async t =>
            {
                // States without a case here are ignored.
                switch (t)
                {
                    case ConnectionState.CONNECTING:
                    {
                        @event(this.GetType().Name + ".Connecting", logOnly: true);

                        // The loading view is updated without forcing it to show.
                        if (UpdateViewModelLoading(this.GetType().Name + " OnCreate ConnexionState.ConnectionState.Connecting", forceShow: false) || Device.Runtime.IsRuning)
                        {
                        }
                        break;
                    }

                    case ConnectionState.SERVICES:
                    {
                        @event(this.GetType().Name + ".Services", logOnly: true);

                             // Only the first SERVICES state waits, for the first
                             // ConnectionEstablishing value whose Establishing is false, before
                             // the dialog state is reset to NONE.
                             if (!askedToConnect)
                             {
                                 askedToConnect = true;
                                 LogHelper.Logs("Waiting for empty writting buffer");
                                 System.Diagnostics.Debug.WriteLine("SERVICES Waiting for connection establishing");
                                 await ConnexionState.ConnectionEstablishing.FirstOrDefaultAsync(x => !x.Establishing);
                                 LogHelper.Logs("Waiting for empty writting buffer finished");

                                 System.Diagnostics.Debug.WriteLine("SERVICES Waiting for connection establishing finished");
                             }

                        await ShowStateDialog(ConnectDialogState.NONE);

                        break;
                    }
                    case ConnectionState.USABLE:
                    {
                        @event(this.GetType().Name + ".Usable", logOnly: true);
                        // Loading is cleared on USABLE only while Device.Runtime.IsRuning is true;
                        // otherwise it is left as it is.
                        ConnectionHasSucceeded();

                        if (Device.Runtime.IsRuning)
                            disableLoading($"{GetType().Name}.Usable");

                        break;
                    }

                    case ConnectionState.JUNK:
                    {
                        @event(this.GetType().Name + ".Junk", logOnly: true);
                        disableLoading($"{GetType().Name}.Junk");

                        // Example: with the pairing dialog open, JUNK shows the JUNK dialog state;
                        // with it closed or null, the dialog is hidden. The same rule is repeated
                        // for BUSY, CANCEL, SETTING, FAILURE and INACCURATE.
                        var state = _dialogPairing?.IsShowing == true ? ConnectDialogState.JUNK : ConnectDialogState.HIDE;
                        await ShowStateDialog(state);
                        break;
                    }

                    case ConnectionState.UNAUTHORIZED:
                    {
                        @event(this.GetType().Name + ".Unauthorized", logOnly: true);
                        disableLoading($"{GetType().Name}.Unauthorized");
                            var state = _dialogPairing?.IsShowing == true ? ConnectDialogState.UNAUTHORIZED : ConnectDialogState.HIDE;
                            await ShowStateDialog(state);

                        // Only for the two pump model codes, an unauthorized state disconnects
                        // with forget set, opens LoginActivity and finishes this activity; for
                        // other models only the dialog state changes.
                        if (Device.Model.Code == BddCode.BDD_PUMP_CODE || Device.Model.Code == BddCode.BDD_PUMP_CODE_BLUEGSM)
                        {
                            @event(this.GetType().Name + "." + ConnectionState.UNAUTHORIZED);
                            Device.ConnexionState.Device.Disconnect(forget: true);

                            StartActivity(typeof(LoginActivity));
                            Finish();
                        }
                        break;
                    }

                    case ConnectionState.BUSY:
                    {
                        @event(this.GetType().Name + ".Busy", logOnly: true);
                        disableLoading($"{GetType().Name}.Busy");
                        var state = _dialogPairing?.IsShowing == true ? ConnectDialogState.BUSY : ConnectDialogState.HIDE;
                        await ShowStateDialog(state);
                        break;
                    }

                    case ConnectionState.CANCEL:
                    {
                        @event(this.GetType().Name + ".Cancel", logOnly: true);
                        disableLoading($"{GetType().Name}.Cancel");
                        var state = _dialogPairing?.IsShowing == true ? ConnectDialogState.CANCEL : ConnectDialogState.HIDE;
                        await ShowStateDialog(state);
                        break;
                    }

                    case ConnectionState.SETTING:
                    {
                        @event(this.GetType().Name + ".Setting", logOnly: true);
                        disableLoading($"{GetType().Name}.Setting");
                        var state = _dialogPairing?.IsShowing == true ? ConnectDialogState.SETTING : ConnectDialogState.HIDE;
                        await ShowStateDialog(state);
                        break;
                    }

                    case ConnectionState.FAILURE:
                    {
                        @event(this.GetType().Name + ".Failure", logOnly: true);
                        disableLoading($"{GetType().Name}.Failure");
                        var state = _dialogPairing?.IsShowing == true ? ConnectDialogState.FAILURE : ConnectDialogState.HIDE;
                        await ShowStateDialog(state);
                        break;
                    }

                    case ConnectionState.INACCURATE:
                    {
                        @event(this.GetType().Name + ".Inaccurate", logOnly: true);
                        disableLoading($"{GetType().Name}.Inaccurate");
                        var state = _dialogPairing?.IsShowing == true ? ConnectDialogState.INACCURATE : ConnectDialogState.HIDE;
                        await ShowStateDialog(state);
                        break;
                    }

                    case ConnectionState.DISCONNECTED:
                    {
                        @event(this.GetType().Name + ".Disconnected", logOnly: true);
                        // Clears the three control flags so subscribers, such as HomeActivity's
                        // padlock icon, stop showing the status of the lost device.
                        Device.Listener.IsControled.Update(false);
                        Device.Listener.IsPadlockOn.Update(false);
                        Device.Listener.IsRemoteControlled.Update(false);

                        disableLoading($"{GetType().Name}.Disconnected");

                        await ShowStateDialog(ConnectDialogState.NONE);

                        // With the pairing dialog open, it shows the DISCONNECTED pairing state.
                        // Otherwise it acts only when PumpDisconnected is true: during an
                        // ESTABLISHING intention it opens the pairing dialog, and in any other
                        // intention it shows the DISCONNECTED connect dialog without awaiting it.
                        if (_dialogPairing?.IsShowing == true )
                        {
                            ShowPairingState(PairingDialogState.DISCONNECTED);
                        }
                        else
                        {
                                if (Device.ConnexionState.PumpDisconnected)
                                {
                                    if (ConnexionState.IntentionState == IntentionState.ESTABLISHING)
                                    {  OnDisconnectOnPairing(); }
                                    else
                                    {  ShowStateDialog(ConnectDialogState.DISCONNECTED); }
                                }
                        }
                        break;
                    }
                }
            }).DisposeWith(SubscriptionDisposables)
            );
        }

        /// <summary>
        /// Empty by default; derived activities may override it.
        /// </summary>
        protected virtual void OnBluetoothDisabled()
        {

        }

        /// <summary>
        /// The early return keeps an already open pairing dialog from being shown a second time;
        /// otherwise the dialog is opened and set to its disconnected state.
        /// </summary>
        void OnDisconnectOnPairing()
        {
            if (_dialogPairing?.IsShowing == true)
                return;

            ShowPairingDialog();
            ShowPairingState(PairingDialogState.DISCONNECTED);
        }

        protected override bool ShouldClosePairingDialog()
        {
            // True only when the connection is USABLE, the pairing dialog is showing and the
            // intention is LOCATING or ESTABLISHING; any other intention, a closed dialog or a
            // non-usable state gives false.
            return ConnexionState.ConnectionState == ConnectionState.USABLE && (_dialogPairing?.IsShowing == true && (ConnexionState.IntentionState == IntentionState.LOCATING || ConnexionState.IntentionState == IntentionState.ESTABLISHING));
        }
    }
}
