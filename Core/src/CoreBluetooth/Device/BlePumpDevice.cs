/*
 * Connects to one Bluetooth LE pump through the shared Plugin.BLE adapter, reads and subscribes to
 * its GATT characteristics, and turns their raw values into states and display strings on Info,
 * reporting progress, errors and debug text through Listener. Connect does its work on the thread
 * pool: up to three connection attempts under a timeout, then fetching the characteristics,
 * reading the device name, reading every value, subscribing to the non-read-only characteristics,
 * and reading once more. Commands such as mode changes, the padlock and renaming are byte frames
 * that Send writes to a single read/write characteristic. The pump's answers come back as
 * notifications on that same characteristic and are routed through OnNewAnswer and OnCmdError.
 * Adapter events and Bluetooth state events all lead to OnDisconnect, which resets the connection
 * state and stops every subscription. A pending rename shares the _tryRenameError hook with the
 * error path.
 */
using CORE;
using CORE.Extensions;
using CORE.Helpers;
using CORE.Language.Screens;
using CORE.ViewModels;
using CoreBluetooth.Helpers;
using Plugin.BLE;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;
using Plugin.BLE.Abstractions.Exceptions;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;

namespace CoreBluetooth.Device
{
    /// <summary>
    /// Implementation of IPumpDevice for Bluetooth Low Energy
    /// </summary>
    ///
    /// BT_4_0
    /// https://learn.adafruit.com/introduction-to-bluetooth-low-energy/gatt
    /// https://developer.xamarin.com/guides/android/advanced_topics/bluetooth-low-energy/
    /// https://developer.xamarin.com/guides/cross-platform/application_fundamentals/background_processing/ios_background_processing_walkthrough/
    public class BlePumpDevice : IPumpDevice
    {
        private const string TAG = "[BLE]";

        // ---------------------------------------------------------------------
        // Private fields
        // ---------------------------------------------------------------------

        private Action _tryRenameError;
        /// <summary>
        /// Holds the delayed disconnect that PauseConnexion schedules; ResumeConnexion removes it
        /// with Cancel.
        /// </summary>
        private readonly ITimeoutManager _timeoutManager = new TimeoutManager();
        // ---------------------------------------------------------------------
        // Public Fields / Properties
        // ---------------------------------------------------------------------
        public IDevice Device { get; private set; }

        /// <summary>
        /// Both come from the process-wide CrossBluetoothLE.Current, so every instance subscribes
        /// to the same adapter events, and the handlers below filter by device.
        /// </summary>
        public IBluetoothLE IBle { get; } = CrossBluetoothLE.Current;
        public IAdapter Adapter { get; } = CrossBluetoothLE.Current.Adapter;
        /// <summary>
        /// SubscribeToCharacteristics fills this with one listener per subscribed characteristic.
        /// ClearValueHandlers stops and empties it on each disconnect and before each
        /// characteristic fetch.
        /// </summary>
        public List<CharacteristicListener> ValueHandlers { get; } = new List<CharacteristicListener>();
        /// <summary>
        /// The command channel: Send writes to it, and its notifications carry the pump's answers.
        /// GetCharacteristics sets it and OnDisconnect sets it back to null.
        /// </summary>
        public ICharacteristic C_ReadWrite { get; private set; }

        public bool IsDemo => false;

        /// <summary>
        /// Becomes true once the characteristics have been fetched during Connect. The 15 s
        /// characteristic timer checks it to decide whether to give up, and OnDisconnect clears it.
        /// </summary>
        public bool IsStarted { get; protected set; }

        /// <summary>
        /// PauseConnexion sets this and ResumeConnexion reads it to decide whether a reconnect is
        /// owed; Connect clears it.
        /// </summary>
        public bool IsPaused { get; protected set; }

        public PumpListener Listener { get; }
        public PumpInfo Info { get; }

        // ---------------------------------------------------------------------
        // Construtors or instanceation
        // ---------------------------------------------------------------------

        #region Constructors

        public BlePumpDevice(IDevice device)
        {
            Device = device;
            Listener = new PumpListener();
            Info = new PumpInfo(Listener);


            // These handlers stay attached for the whole life of the instance and receive events
            // for any device on the shared adapter.
            IBle.StateChanged += OnStateChanged;
            Adapter.DeviceDisconnected += OnDeviceDisconnected;
            Adapter.DeviceConnectionLost += OnDeviceConnectionLost;
            Adapter.DeviceConnected += OnDeviceConnected;
        }

        /// <summary>
        /// Detaches the four handlers that the constructor attached.
        /// </summary>
        ~BlePumpDevice()
        {
            IBle.StateChanged -= OnStateChanged;
            Adapter.DeviceDisconnected -= OnDeviceDisconnected;
            Adapter.DeviceConnectionLost -= OnDeviceConnectionLost;
            Adapter.DeviceConnected -= OnDeviceConnected;
        }

        #endregion

        // ---------------------------------------------------------------------
        // Public Methods
        // ---------------------------------------------------------------------

        #region Public Methods

        public Task<bool> Connect()
        {
            // Calling Connect while already connected completes false at once and does not touch
            // the adapter.
            if (Info.IsConnected)
            {
                Listener.DebugMessage.Update($"{TAG} Already connected");
                return Task.FromResult(false);
            }

            Listener.DebugMessage.Update("#Start");
            Listener.LoadingState.Update(true);

            // Connect returns this task straight away and the work item below completes it. Every
            // path uses TrySetResult, so the first completion wins and later ones from the timeout
            // callback, the timer or the catch are ignored.
            var taskCompletionSource = new TaskCompletionSource<bool>();

            ThreadPool.QueueUserWorkItem( async o =>
                {
                    // Starts from the name reported by the scanner; ReadAndSetNameFromDevice may
                    // replace it once setup runs.
                    Info.Name = BleScanner.GetNativeName(Device);
                    IsPaused = false;
                    Info.IsConnected = false;

                    // Bounds the connection phase by Constants.BleConnectTimeout. The same token
                    // is passed to each ConnectToDeviceAsync attempt.
                    CancellationTokenSource cts = new CancellationTokenSource(Constants.BleConnectTimeout);
                    CancellationToken token = cts.Token;

                    // Runs when the token is cancelled, either by the timeout or by the explicit
                    // Cancel calls below. Once connected it does nothing, so it only tears down a
                    // connection that never came up.
                    token.Register(async () =>
                        {
                            if (Info.IsConnected) return;

                            Listener.DebugMessage.Update("[BLE] Disconnected");
                            await Disconnect();
                            taskCompletionSource.TrySetResult(false);
                            Listener?.LoadingState.Update(false);
                        }
                    );

                    try
                    {
                        // Cancelling here also runs the callback above. Because the device is not
                        // yet connected, that callback disconnects and completes false; either
                        // completion leaves the task at false.
                        if (IBle.State == BluetoothState.Off)
                        {
                            cts?.Cancel();
                            cts?.Dispose();
                            cts = null;

                            taskCompletionSource.TrySetResult(false);
                            Listener?.LoadingState.Update(false);
                            return;
                        }

                        Listener.DebugMessage.Update($"{TAG} Connecting");

                        int retry = 3;

                        // Pre-decrement gives exactly three attempts (retry 2, 1, 0). An attempt
                        // that fails (the adapter throws) or returns without a Connected state
                        // moves on to the next one.
                        while (--retry >= 0)
                        {
                            try
                            {
                                await Adapter.ConnectToDeviceAsync(Device, new ConnectParameters(false, true), token);
                            }
                            catch (DeviceConnectionException)
                            {
                                continue;
                            }

                            // An attempt that returns without throwing but leaves the device
                            // outside the Connected state counts as failed.
                            if (Device == null || Device.State != DeviceState.Connected) continue;

                            // Set before setup starts, so if the connect-timeout callback fires
                            // now it sees a connection and does nothing.
                            Info.IsConnected = true;
                            // Disposing the source stops its timeout, so from here on only the 15
                            // s timer below guards the setup.
                            cts?.Dispose();
                            cts = null;

                            IsStarted = false;

                            // The local is declared first so that the timer callback can capture
                            // and dispose the timer itself.
                            Timer getCharacteristicTimeout = null;

                            // A one-shot timer (due after 15000 ms, period 0). If
                            // GetCharacteristics has not finished by then, IsStarted is still
                            // false, so the link is dropped and Connect completes false.
                            getCharacteristicTimeout = new Timer(
                                async _ =>
                                {
                                    getCharacteristicTimeout?.Dispose();
                                    getCharacteristicTimeout = null;

                                    if (IsStarted) return;

                                    Listener.DebugMessage.Update("[BLE] Disconnected");
                                    await Disconnect();
                                    taskCompletionSource.TrySetResult(false);
                                    Listener?.LoadingState.Update(false);
                                },
                                null, 15000, 0);

                            // This await has no timeout of its own; the timer above is what bounds
                            // it.
                            var characteristics = await GetCharacteristics();

                            getCharacteristicTimeout?.Dispose();
                            getCharacteristicTimeout = null;

                            // Once this is set, a late timer callback returns without
                            // disconnecting.
                            IsStarted = true;
                            Listener.DebugMessage.Update($"{TAG} IsStarted");

                            // The name is read before the values, so Info.Name holds the device's
                            // own name while the values load.
                            await ReadAndSetNameFromDevice();

                            // Every readable characteristic is read once here, including the
                            // read-only ones that are never subscribed. This is where their values
                            // reach Info.
                            Listener?.LoadingState.Update(true);
                            await ReadFromCharacteristics(characteristics);
                            Listener?.LoadingState.Update(false);

                            await SubscribeToCharacteristics(characteristics);

                            // After a 2 s pause everything is read again, which refreshes values
                            // that may have changed while the subscriptions were set up.
                            await Task.Delay(2000);
                            await ReadFromCharacteristics(characteristics);

                            // Reports Info.IsConnected rather than true. A disconnect event during
                            // setup clears it in OnDisconnect, and Connect then ends false.
                            taskCompletionSource.TrySetResult(Info.IsConnected);
                            return;
                        }

                        // Reached only after all three attempts fail. Cancelling runs the callback
                        // above, which disconnects and completes false.
                        cts?.Cancel();
                        cts?.Dispose();
                        cts = null;

                        // This message is shown only when every attempt failed, not on the timeout
                        // path or the Bluetooth-off path.
                        Listener.ErrorMessage.Update(TPump.DevNotCon);
                        taskCompletionSource.TrySetResult(false);
                        Listener?.LoadingState.Update(false);
                    }
                    catch (Exception e)
                    {
                        DeviceLog.Log(e);
                        taskCompletionSource.TrySetResult(false);
                        Listener?.LoadingState.Update(false);
                    }
                }
            );

            return taskCompletionSource.Task;
        }

        /// <summary>
        /// Resets local state through OnDisconnect before anything else, so Info and the
        /// subscriptions are cleared even when the adapter call is skipped or throws. Returns true
        /// when there is nothing to drop: no device, Bluetooth off, or not Connected. Returns false
        /// only when an exception escapes.
        /// </summary>
        public async Task<bool> Disconnect()
        {
            try
            {
                Listener.DebugMessage.Update("#Disconnect");

                OnDisconnect();

                if (Device == null || IBle.State == BluetoothState.Off || Device.State != DeviceState.Connected)
                {
                    return true;
                }

                await Adapter.DisconnectDeviceAsync(Device);

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Keeps the link up for Constants.PauseConnexionTimeout and then disconnects, unless
        /// ResumeConnexion cancels first. When not connected, it schedules nothing and returns
        /// false.
        /// </summary>
        public Task<bool> PauseConnexion()
        {
            if (!Info.IsConnected)
            {
                return Task.FromResult(false);
            }

            IsPaused = true;

            // If the link has already dropped when this fires, Info.IsConnected is false and
            // nothing happens. Exceptions from Disconnect are logged and not rethrown.
            _timeoutManager.SetTimeout(Constants.PauseConnexionTimeout, async () =>
                {
                    try
                    {
                        if (Info.IsConnected)
                        {
                            await Disconnect();
                        }
                    }
                    catch (Exception e)
                    {
                        DeviceLog.Log(e);
                    }
                }
            );

            return Task.FromResult(true);
        }

        /// <summary>
        /// Always cancels any pending pause timeout first. Then: not paused returns false; paused
        /// and still connected returns true without reconnecting; paused and dropped waits 100 ms
        /// and returns Connect's result.
        /// </summary>
        public async Task<bool> ResumeConnexion()
        {
            var wasPaused = IsPaused;
            IsPaused = false;
            _timeoutManager.Cancel();

            if (!wasPaused)
            {
                return false;
            }

            if (Info.IsConnected)
            {
                return true;
            }

            await Task.Delay(100);
            return await Connect();
        }

        /// <summary>
        /// Each SetMode method writes a Command.WI frame to the RemoteControl address through Send
        /// with retry 3, which means at most three writes. The bool from Send is handed back as a
        /// plain Task, so callers cannot see whether the write succeeded.
        /// </summary>
        public Task SetModeAutomatic()
        {
            return Send(Command.WI(Command.RemoteControl.Adr, Command.RemoteControl.Auto), 3);
        }

        public Task SetModeConstant(int curve)
        {
            return Send(Command.WI(Command.RemoteControl.Adr, Command.RemoteControl.GetConstant(curve)), 3);
        }

        public Task SetModeDisable()
        {
            return Send(Command.WI(Command.RemoteControl.Adr, Command.RemoteControl.Disable), 3);
        }

        public Task SetModeMinMax(int percent)
        {
            return Send(Command.WI(Command.RemoteControl.Adr, Command.RemoteControl.GetMinMax(percent)), 3);
        }

        public Task SetModeProportional(int curve)
        {
            return Send(Command.WI(Command.RemoteControl.Adr, Command.RemoteControl.GetProportional(curve)), 3);
        }

        /// <summary>
        /// The task completes when TryRename settles. A successful rename then triggers a
        /// disconnect and reconnect in the background.
        /// </summary>
        public Task<bool> SetName(string name)
        {
            return TryRename(name);
        }

        /// <summary>
        /// Returns false while the pump is under remote control. Otherwise it returns true whether
        /// or not the write went through; only Info.IsPadlockOn depends on success.
        /// </summary>
        public async Task<bool> TooglePadlock()
        {
            if (Info.IsRemoteControlled)
            {
                return false;
            }

            // Register "040" value 2 is sent when the padlock is on and 1 when it is off.
            // Info.IsPadlockOn is set locally to the written state only after a successful write,
            // and C_AppStatus notifications (which can come before the write returns) report the
            // pump's own state.
            var operation = Info.IsPadlockOn ? Command.RemoteControl.Unlock : Command.RemoteControl.Lock;

            var success = await Send(Command.WI(Command.RemoteControl.Adr, operation), 3);

            if (success)
            {
                Info.IsPadlockOn = operation == Command.RemoteControl.Lock;
            }

            return true;
        }

        #endregion

        // ---------------------------------------------------------------------
        // Events
        // ---------------------------------------------------------------------

        #region Events

        private void OnStateChanged(object sender, BluetoothStateChangedArgs e)
        {
            try
            {
                Listener.DebugMessage.Update($"{TAG} OnStateChanged");
                Listener.DebugMessage.Update($"{TAG} The bluetooth state changed to {e.NewState}");

                // Only Off is acted on; when Bluetooth turns back on, nothing reconnects.
                switch (e.NewState)
                {
                    case BluetoothState.Off:
                        OnDisconnect();
                        break;
                }
            }
            catch (Exception exception)
            {
                DeviceLog.Log(exception);
            }
        }

        /// <summary>
        /// Filters by Id, so disconnects of other devices on the shared adapter are ignored. With
        /// no Device set, every event clears the state.
        /// </summary>
        private void OnDeviceDisconnected(object sender, DeviceEventArgs e)
        {
            try
            {
                Listener.DebugMessage.Update($"{TAG} OnDeviceDisconnected");

                if (Device != null && e.Device.Id != Device.Id)
                {
                    return; // FIX for Android: Another mobile was created on the same device
                }

                OnDisconnect();
            }
            catch (Exception exception)
            {
                DeviceLog.Log(exception);
            }
        }

        /// <summary>
        /// Applies the same filter and reset as OnDeviceDisconnected, but for an unexpected link
        /// loss.
        /// </summary>
        private void OnDeviceConnectionLost(object sender, DeviceErrorEventArgs e)
        {
            try
            {
                Listener.DebugMessage.Update($"{TAG} OnDeviceConnectionLost");

                if (Device != null && e.Device.Id != Device.Id)
                {
                    return; // FIX for Android: Another mobile was created on the same device
                }

                OnDisconnect();
            }
            catch (Exception exception)
            {
                DeviceLog.Log(exception);
            }
        }

        /// <summary>
        /// Compares device objects by reference, not by Id as the two handlers above do. It only
        /// sets the connected flag; characteristic setup stays with Connect.
        /// </summary>
        private void OnDeviceConnected(object sender, DeviceEventArgs e)
        {
            try
            {
                Listener.DebugMessage.Update($"{TAG} OnDeviceConnected");

                if (e.Device != Device)
                {
                    return; // FIX for Android: Another mobile was created on the same device
                }

                Listener.DebugMessage.Update("#ProfileState.Connected");
                Info.IsConnected = true;
            }
            catch (Exception exception)
            {
                DeviceLog.Log(exception);
            }
        }

        /// <summary>
        /// The single reset point, used by Disconnect and by the adapter and state handlers.
        /// Afterwards IsSendValid fails on Info.IsConnected, so Send refuses to write until Connect
        /// runs again.
        /// </summary>
        private void OnDisconnect()
        {
            try
            {
                Listener.DebugMessage.Update("#ProfileState.Disconnected");

                Info.IsConnected = false;
                Info.Name = null;
                IsStarted = false;
                C_ReadWrite = null;

                ClearValueHandlers();
            }
            catch (Exception exception)
            {
                DeviceLog.Log(exception);
            }
        }

        #endregion

        // ---------------------------------------------------------------------
        // Communication - Initialisation, notifications and disconnections
        // ---------------------------------------------------------------------

        #region Communication - Initialisation, notifications and disconnections

        private void ClearValueHandlers()
        {
            // Each listener is stopped before the list is cleared, so no handler keeps firing
            // against an old connection. A copy is walked, as the connect thread may still be
            // adding subscriptions.
            foreach (var valueHandler in ValueHandlers.ToArray())
            {
                valueHandler?.StopUpdates();
            }

            ValueHandlers.Clear();
        }

        /// <summary>
        /// Clears old listeners so that resubscribing cannot double them. It then looks up the
        /// pump's service and builds the characteristic map. If the service is missing, it stops
        /// the loading indicator and returns null.
        /// </summary>
        private async Task<Dictionary<ICharacteristic, (Action<CharacteristicListener.Args> handler, int size, bool
            readOnly)>> GetCharacteristics()
        {
            Listener.DebugMessage.Update($"{TAG} GetCharacteristics");
            ClearValueHandlers();

            var service = await Device.GetServiceAsync(Guid.Parse(UUIDS.Service));

            if (service == null)
            {
                Listener.LoadingState.Update(false);
                return null;
            }

            // Kept on the instance as well as in the map, because Send uses it outside Connect.
            C_ReadWrite = await service?.GetCharacteristicAsync(Guid.Parse(UUIDS.CReadWrite));

            // Maps each characteristic to its value handler, a size passed to
            // CharacteristicListener.Create, and a flag. Entries with the flag set are read but
            // never subscribed. A lookup that returns null would make the key null and throw from
            // the dictionary.
            var characteristics = new Dictionary<ICharacteristic, (Action<CharacteristicListener.Args> handler, int size, bool
                readOnly)>
            {
                {
                    await service?.GetCharacteristicAsync(Guid.Parse("c0d3ba32-2935-41a1-983b-0d940ac3251a")),
                    (C_PumpModel_ValueUpdated,
                    2, readOnly: true)
                },
                {
                    await service?.GetCharacteristicAsync(Guid.Parse("c0d3ba37-2935-41a1-983b-0d940ac3251a")),
                    (C_Vel_RIF_ValueUpdated,
                    2, readOnly: true)
                },
                {
                    await service?.GetCharacteristicAsync(Guid.Parse("c0d3ba25-2935-41a1-983b-0d940ac3251a")),
                    (C_PumpMode_ValueUpdated,
                    2, readOnly: false)
                },
                {
                    await service?.GetCharacteristicAsync(Guid.Parse("c0d3ba22-2935-41a1-983b-0d940ac3251a")),
                    (C_Volume_ValueUpdated,
                    2, readOnly: false)
                },
                {
                    await service?.GetCharacteristicAsync(Guid.Parse("c0d3ba24-2935-41a1-983b-0d940ac3251a")),
                    (C_Pressure_ValueUpdated,
                    2, readOnly: false)
                },
                {
                    await service?.GetCharacteristicAsync(Guid.Parse("c0d3ba21-2935-41a1-983b-0d940ac3251a")),
                    (C_Power_ValueUpdated,
                    2, readOnly: false)
                },
                {
                    await service?.GetCharacteristicAsync(Guid.Parse("c0d3ba23-2935-41a1-983b-0d940ac3251a")),
                    (C_Rotation_ValueUpdated,
                    2, readOnly: false)
                },
                {
                    await service?.GetCharacteristicAsync(Guid.Parse("c0d3ba26-2935-41a1-983b-0d940ac3251a")),
                    (C_RealTime_ValueUpdated,
                    4, readOnly: false)
                },
                {
                    await service?.GetCharacteristicAsync(Guid.Parse("c0d3ba29-2935-41a1-983b-0d940ac3251a")),
                    (C_ShutDown_ValueUpdated,
                    4, readOnly: true)
                },
                {
                    await service?.GetCharacteristicAsync(Guid.Parse("c0d3ba27-2935-41a1-983b-0d940ac3251a")),
                    (C_WattOra_ValueUpdated,
                    4, readOnly: false)
                },
                {
                    await service?.GetCharacteristicAsync(Guid.Parse("c0d3ba28-2935-41a1-983b-0d940ac3251a")),
                    (C_AirDetect_ValueUpdated,
                    2, readOnly: false)
                },
                {
                    await service?.GetCharacteristicAsync(Guid.Parse("c0d3ba33-2935-41a1-983b-0d940ac3251a")),
                    (C_RIFE_cStatus_ValueUpdated,
                    2, readOnly: false)
                },
                {
                    await service?.GetCharacteristicAsync(Guid.Parse("c0d3ba36-2935-41a1-983b-0d940ac3251a")),
                    (C_AppStatus_ValueUpdated,
                    2, readOnly: false)
                },
                {
                    await service?.GetCharacteristicAsync(Guid.Parse("c0d3ba35-2935-41a1-983b-0d940ac3251a")),
                    (C_PumpModelName_ValueUpdated,
                    32, readOnly: true)
                },
                {
                    await service?.GetCharacteristicAsync(Guid.Parse("c0d3ba34-2935-41a1-983b-0d940ac3251a")),
                    (C_SerialCode_ValueUpdated,
                    32, readOnly: true)
                },
                {
                    await service?.GetCharacteristicAsync(Guid.Parse("c0d3ba31-2935-41a1-983b-0d940ac3251a")),
                    (C_UnderOver_ValueUpdated,
                    4, readOnly: false)
                },

                {
                    await service?.GetCharacteristicAsync(Guid.Parse("c0d3ba30-2935-41a1-983b-0d940ac3251a")),
                    (C_Blocco_ValueUpdated,
                    4, readOnly: false)
                },
                {C_ReadWrite, (C_ReadWrite_ValueUpdated, 1,
                false)}
            };

            return characteristics;
        }

        /// <summary>
        /// Reads each readable characteristic in turn, with a 100 ms gap before each read and a 5 s
        /// limit per read. The bytes go straight to that characteristic's handler on this thread. A
        /// failed or timed-out read is logged and the loop moves on, so one bad characteristic does
        /// not stop the rest.
        /// </summary>
        private async Task ReadFromCharacteristics(
            Dictionary<ICharacteristic, (Action<CharacteristicListener.Args> handler, int size, bool
                readOnly)>
                characteristics)
        {
            foreach (var (c, (handler, _, _)) in characteristics)
            {
                try
                {
                    if (!c.CanRead) continue;

                    await Task.Delay(100);

                    using (var cts = new CancellationTokenSource(5000))
                    {
                        var bytes = await c.ReadAsync(cts.Token);
                        handler?.Invoke(new CharacteristicListener.Args(bytes));
                    }
                }
                catch (Exception e)
                {
                    Listener.DebugMessage.Update($"Error reading :{c.Id}");
                    Console.WriteLine($"Error reading :{e}");
                }
            }
        }

        /// <summary>
        /// Creates a listener from each entry's handler and size. A null from
        /// CharacteristicListener.Create is skipped, so ValueHandlers holds only listeners that
        /// were created.
        /// </summary>
        private async Task SubscribeToCharacteristics(
            Dictionary<ICharacteristic, (Action<CharacteristicListener.Args> handler, int size, bool
                readOnly)>
                characteristics)
        {
            foreach (var (characteristic, (handler, size, readOnly)) in characteristics)
            {
                // Flagged characteristics are read only, never subscribed: subscribing to them
                // froze the app.
                if (readOnly) continue; // reading those will freeze the app

                var bleCharacteristicListener =
                    await CharacteristicListener.Create(characteristic, handler, size);
                if (bleCharacteristicListener != null)
                {
                    ValueHandlers.Add(bleCharacteristicListener);
                }
            }
        }

        #endregion

        // ---------------------------------------------------------------------
        // Get device name
        // ---------------------------------------------------------------------

        #region Get device name

        private async Task ReadAndSetNameFromDevice()
        {
            // An empty or unreadable name falls back to the scanner's native name, so every call
            // sets Info.Name.
            var name = await GetName();

            if (string.IsNullOrEmpty(name))
            {
                name = BleScanner.GetNativeName(Device);
            }

            Info.Name = name;
        }

        /// <summary>
        /// Reads the standard GATT Generic Access service (0x1800) and its Device Name
        /// characteristic (0x2A00). A missing service or characteristic, or any exception, yields
        /// null. Bytes are decoded as ASCII, so any byte above 0x7F comes out as '?'.
        /// </summary>
        private async Task<string> GetName()
        {
            try
            {
                var service = await Device.GetServiceAsync(Guid.Parse("00001800-0000-1000-8000-00805f9b34fb"));

                if (service == null) return null;

                var characteristic = await service?.GetCharacteristicAsync(Guid.Parse("00002a00-0000-1000-8000-00805f9b34fb"));

                if (characteristic == null || !characteristic.CanRead) return null;

                var bytes = await characteristic.ReadAsync();

                return System.Text.Encoding.ASCII.GetString(bytes);
            }
            catch (Exception e)
            {
                DeviceLog.Log(e);
            }

            return null;
        }

        #endregion

        // ---------------------------------------------------------------------
        // Try Rename
        // ---------------------------------------------------------------------

        #region Try Rename

        private Task<bool> TryRename(string name)
        {
            // Per-call state captured by the local functions below. errorCount counts rename errors
            // reported through _tryRenameError.
            var tryRenameTcs = new TaskCompletionSource<bool>();
            // Kept apart, as a failed first send can null tryRenameTcs before this method returns.
            var tryRenameTask = tryRenameTcs.Task;
            // At most one error gets a retry. A second error (errorCount > 1) ends the rename as
            // failed.
            var errorCount = 0;

            // The loading indicator stays on for the whole rename; InternalTryRenameSuccess turns
            // it off.
            Listener?.LoadingState.Update(true);

            // Ends the rename: hides the loading indicator, completes the task and detaches
            // _tryRenameError so later command errors no longer count against it. On success the
            // link is dropped and, after 1 s, Connect rebuilds it and reads the name again. On
            // failure an error toast is shown.
            async void InternalTryRenameSuccess(bool success)
            {
                Listener?.LoadingState.Update(false);

                tryRenameTcs?.TrySetResult(success);
                tryRenameTcs = null;

                _tryRenameError = null;

                if (success)
                {
                    await Disconnect();
                    await Task.Delay(1000);
                    await Connect();
                }
                else
                {
                    Listener?.Toast.Update(TAlert.Error);
                }
            }

            async Task<bool> TryRenameInternal()
            {
                Console.WriteLine("TryRename:");
                /*
                 * size | read | pos | type | len |            data           | checksum |
                 * 1    | 0    | 2   | byte | byte| name                      | byte     |
                 * header                                                   |  end     |
                 */
                var header = (byte) 2;
                var end = (byte) 3;
                var data = System.Text.Encoding.ASCII.GetBytes(name);
                // The length is cast to a byte, so a name of 256 or more bytes wraps around; for
                // example, 256 becomes 0.
                var size = (byte) data.Length;

                var list = new List<byte>();
                list.Add(size);
                list.AddRange(data);
                // The checksum covers the size byte and the name only, not the header or the end
                // byte. For "AB": the checksum is 0xFF^0x02^0x41^0x42 = 0xFE, and the final frame
                // is 02 02 41 42 FE 03.
                var chk = GetCHK(list);
                list.Add(chk);
                list.Add(end);
                list.Insert(0, header);

                // Uses Send's default three tries. A failed send completes the rename as false
                // straight away.
                var success = await Send(list.ToArray());

                if (!success)
                {
                    InternalTryRenameSuccess(false);
                }

                return success;
            }

            // Called from OnCmdError, and moves its work to the thread pool, keeping the resend
            // and its 1 s wait off the caller's thread. On the first error it resends once and
            // succeeds if no further error arrives within 1 s. On a second error it fails the
            // rename.
            void OnTryRenameError()
            {
                ThreadPool.QueueUserWorkItem(async o =>
                    {
                        Console.WriteLine("_tryRenameError:");

                        errorCount++;

                        if (errorCount > 1)
                        {
                            InternalTryRenameSuccess(false);
                            return;
                        }

                        var success = await TryRenameInternal();

                        if (!success)
                        {
                            return;
                        }

                        Thread.Sleep(1000);

                        if (tryRenameTcs != null && errorCount == 1)
                        {
                            InternalTryRenameSuccess(true);
                        }
                    }
                );
            }

            // This hook is the only link between a pending rename and OnCmdError. It stays set
            // until InternalTryRenameSuccess clears it, and a new rename call replaces it.
            _tryRenameError = OnTryRenameError;

            // The first attempt runs off the caller's thread. The returned task is completed from
            // here, from the error path, or from a failed send.
            ThreadPool.QueueUserWorkItem(async o =>
                {
                    var success = await TryRenameInternal();

                    if (!success)
                    {
                        return;
                    }

                    // Same 1 s window: the first attempt succeeds only if no error was reported
                    // during it (errorCount == 0).
                    Thread.Sleep(1000);

                    if (tryRenameTcs != null && errorCount == 0)
                    {
                        InternalTryRenameSuccess(true);
                    }
                }
            );

            return tryRenameTask;
        }

        #endregion

        // ---------------------------------------------------------------------
        // Common functions
        // ---------------------------------------------------------------------

        #region Common functions

        /// <summary>
        /// Return checksum data
        /// XOR = 255
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns></returns>
        private byte GetCHK(List<byte> bytes)
        {
            // Starts from 255 and XORs every byte, so an empty list gives 255. For [0x02, 0x41]:
            // 0xFF^0x02 = 0xFD, and 0xFD^0x41 = 0xBC.
            var result = (byte) 255;

            foreach (var t in bytes)
            {
                result = (byte) (result ^ t);
            }

            return result;
        }

        #endregion

        // ---------------------------------------------------------------------
        // Characteristics - Getters
        // ---------------------------------------------------------------------

        #region Characteristics - Getters

        private void C_ReadWrite_ValueUpdated(CharacteristicListener.Args args)
        {
            var message = args.StringValue;
            Listener.DebugMessage.Update($"<= {args.StringValue}");

            // Messages of three characters or fewer are only logged. Longer ones are parsed into
            // an Answer and dispatched.
            if (message.Length <= 3)
            {
                return;
            }

            OnNewAnswer(new Answer(message));
        }

        /// <summary>
        /// The value is truncated to int, stored as Info.Mode, and also chooses the alarm. 2 and 3
        /// each get their own alarm. 128–143 (0x80–0x8F) get a generic alarm labelled with the hex
        /// code, for example 130 gives "0x82". Any other value only clears the alarms. The list is
        /// cleared in every case.
        /// </summary>
        private void C_PumpMode_ValueUpdated(CharacteristicListener.Args args)
        {
            var mode = (int) args.SFloatValue;

            Info.Mode = (PumpModeChartType)mode;

            switch (mode)
            {
                case 2:
                    Info.ClearAlarms();
                    Info.AddAlarms(new AlarmViewModel(TAlarms.X02, "0x02"));
                    break;
                case 3:
                    Info.ClearAlarms();
                    Info.AddAlarms(new AlarmViewModel(TAlarms.X03, "0x03"));
                    break;
                default:
                    switch (mode)
                    {
                        case int z when (128 <= z && z <= 143):
                            Info.ClearAlarms();
                            Info.AddAlarms(new AlarmViewModel(TAlarms.Other , $"0x{mode.ToString("x2")}"));
                            break;
                        default:
                            Info.ClearAlarms();
                            break;
                    }

                    break;
            }
        }

        /// <summary>
        /// The raw value is divided by 3.88 and shown with up to two decimals, followed by THome.W;
        /// for example, 388 gives "100".
        /// </summary>
        private void C_Power_ValueUpdated(CharacteristicListener.Args args)
        {
            var value = args.SFloatValue;

            var power = value / 3.88f;

            Info.Power = $"{power.ToString("0.##", CultureInfo.InvariantCulture)} {THome.W}";
        }

        /// <summary>
        /// rpm = value / 7.876 × 60, rounded to a whole number; for example, 393.8 gives 3000.
        /// </summary>
        private void C_Rotation_ValueUpdated(CharacteristicListener.Args args)
        {
            var value = args.SFloatValue;

            var rpm = value / 7.876f * 60;

            Info.Rotation = $"{rpm.ToString("0", CultureInfo.InvariantCulture)} {THome.Rpm}";
        }

        /// <summary>
        /// The value is divided by ten before Head.FromMCA; for example, 45 becomes 4.5.
        /// </summary>
        private void C_Pressure_ValueUpdated(CharacteristicListener.Args args)
        {
            var value = args.SFloatValue;

            var bar = value / 10.0f;

            Info.Head = Head.FromMCA(bar);
        }

        /// <summary>
        /// The value is multiplied by 16 and passed to Flow.FromLH; for example, 50 becomes 800.
        /// </summary>
        private void C_Volume_ValueUpdated(CharacteristicListener.Args args)
        {
            var value = args.SFloatValue;

            var lh = value * 16.0f;

            Info.Flow = Flow.FromLH(lh);
        }

        /// <summary>
        /// The value counts seconds. Hours are total hours and do not wrap at a day; for example,
        /// 90061 gives "25h 1m 1s".
        /// </summary>
        private void C_RealTime_ValueUpdated(CharacteristicListener.Args args)
        {
            var value = args.Int32Value;

            var timeSpan = TimeSpan.FromSeconds(value);

            Info.Workhours = $"{(int) timeSpan.TotalHours}h {timeSpan.Minutes}m {timeSpan.Seconds}s";
        }

        /// <summary>
        /// The value is divided by 1000 and shown with up to two decimals, followed by THome.kWh;
        /// for example, 12340 gives "12.34".
        /// </summary>
        private void C_WattOra_ValueUpdated(CharacteristicListener.Args args)
        {
            var value = args.Int32Value;

            double kw = value / 1000f;

            Info.Energy = $"{kw.ToString("0.##", CultureInfo.InvariantCulture)} {THome.kWh}";
        }

        private void C_ShutDown_ValueUpdated(CharacteristicListener.Args args)
        {
            var value = args.Int32Value;

            Info.Shutdowns = $"{value}";
        }

        /// <summary>
        /// The value carries two 16-bit halves: the left half is shown as RotorBlocks and the right
        /// half as StepLosses.
        /// </summary>
        private void C_Blocco_ValueUpdated(CharacteristicListener.Args args)
        {
            var left = args.Int16LeftValue;
            var right = args.Int16RightValue;

            Info.RotorBlocks = $"{left}";
            Info.StepLosses = $"{right}";
        }

        /// <summary>
        /// Only exactly 1 means air is detected; 0 or any other value gives false.
        /// </summary>
        private void C_AirDetect_ValueUpdated(CharacteristicListener.Args args)
        {
            var value = args.Int8Value;

            Info.AirDetect = value == 1;
        }

        /// <summary>
        /// ModelName is taken from the model only while it still holds "--", so a name set by
        /// C_PumpModelName_ValueUpdated is not overwritten.
        /// </summary>
        private void C_PumpModel_ValueUpdated(CharacteristicListener.Args args)
        {
            var value = args.Int8Value;

            Info.Model = (EModel) value;

            if (Info.ModelName == "--")
            {
                Info.ModelName = Info.Model.GetName();
            }
        }

        /// <summary>
        /// After truncation to int, any value other than 12 marks the pump as remotely controlled,
        /// and that blocks TooglePadlock.
        /// </summary>
        private void C_RIFE_cStatus_ValueUpdated(CharacteristicListener.Args args)
        {
            var value = args.SFloatValue;

            // Active RIF -> enabled
            Info.IsRemoteControlled = (int) value != 12;
        }

        /// <summary>
        /// The left half is shown as UnderVolt and the right half as OverVolt.
        /// </summary>
        private void C_UnderOver_ValueUpdated(CharacteristicListener.Args args)
        {
            var left = args.Int16LeftValue;
            var right = args.Int16RightValue;

            Info.UnderVolt = $"{left}";
            Info.OverVolt = $"{right}";
        }

        /// <summary>
        /// Any positive value means the padlock is on. TooglePadlock uses this state to choose
        /// between lock and unlock.
        /// </summary>
        private void C_AppStatus_ValueUpdated(CharacteristicListener.Args args)
        {
            var value = args.Int8Value;

            Info.IsPadlockOn = value > 0;
        }

        /// <summary>
        /// Only the left 16-bit half is used; GetMinMaxSelector maps it to Info.MotorSpeed.
        /// </summary>
        private void C_Vel_RIF_ValueUpdated(CharacteristicListener.Args args)
        {
            var value = args.Int16LeftValue;

            Info.MotorSpeed = Command.RemoteControl.GetMinMaxSelector(value);
        }

        /// <summary>
        /// This characteristic is read but never subscribed, so the value only changes on the reads
        /// during Connect.
        /// </summary>
        private void C_PumpModelName_ValueUpdated(CharacteristicListener.Args args)
        {
            var value = args.StringValue;

            Info.ModelName = value;
        }

        private void C_SerialCode_ValueUpdated(CharacteristicListener.Args args)
        {
            var value = args.StringValue;

            Info.SerialNumber = value;
        }

        #endregion

        // ---------------------------------------------------------------------
        // Characteristics - Setters
        // ---------------------------------------------------------------------

        #region Characteristics - Setters

        private async Task<bool> Send(byte[] bytes, int retry = 3)
        {
            // Returns false when IsSendValid fails. A false from WriteAsync is retried after 100
            // ms. With retry 3: a failure leaves 2 and retries, another leaves 1 and retries, a
            // third leaves 0 and returns false, so three writes in all. An exception returns false
            // at once, with no retry.
            try
            {
                if (!IsSendValid())
                {
                    return false;
                }

                if (!C_ReadWrite.CanWrite)
                {
                    Listener.DebugMessage.Update($"{TAG} ERR CanWrite(C_ReadWrite) ");
                }

                var success = await C_ReadWrite.WriteAsync(bytes);

                if (!success)
                {
                    Listener.DebugMessage.Update($"{TAG} ERR(C_ReadWrite)  {bytes.ToStr()} ");
                    retry--;

                    if (retry > 0)
                    {
                        await Task.Delay(100);
                        return await Send(bytes, retry);
                    }

                    return false;
                }

                return true;
            }
            catch (Exception e)
            {
                Listener.DebugMessage.Update($"{TAG} ERR Exception:{e} (C_ReadWrite) ");
                return false;
            }
        }

        /// <summary>
        /// Bluetooth must be on and Info.IsConnected must be set. OnDisconnect clears the latter,
        /// so commands fail at once after any disconnect.
        /// </summary>
        private bool IsSendValid()
        {
            if (!IBle.IsOn)
            {
                Listener.DebugMessage.Update($"{TAG} Bluetooth is off #");
                return false;
            }

            if (!Info.IsConnected)
            {
                Listener.DebugMessage.Update($"{TAG} Connexion not started #");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Error answers go only to OnCmdError and are never dispatched by type. RI answers and
        /// RS/WI/WS answers go to separate handlers.
        /// </summary>
        private void OnNewAnswer(Answer answer)
        {
            if (answer.Error != CmdError.None)
            {
                OnCmdError(answer.Error);
                return;
            }

            switch (answer.Type)
            {
                case AnswerType.RI:
                    OnNewAnswerRI(answer);
                    break;
                case AnswerType.RS:
                case AnswerType.WI:
                case AnswerType.WS:
                    OnNewAnswerRS(answer);
                    break;
            }
        }

        private void OnNewAnswerRI(Answer answer)
        {
            var addr = answer.Addr;
        }

        private void OnNewAnswerRS(Answer answer)
        {
            var addr = answer.Addr;
            var success = addr == "000";
        }

        private void OnCmdError(string error)
        {
            // While a rename is pending, an error is the pump refusing it: the rename retries once,
            // then fails.
            _tryRenameError?.Invoke();

            // Only CmdError.NotFound produces a user-visible message; other errors reach only the
            // rename hook above.
            switch (error)
            {
                case CmdError.NotFound:
                {
                    Listener.ErrorMessage.Update(TPump.NoAddr);
                    break;
                }
            }
        }

        #endregion
    }

}
