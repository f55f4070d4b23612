/*
 * Runs Bluetooth LE scans through Plugin.BLE and publishes each newly seen device with its Android
 * name. Start clears the seen ids, emits a null that becomes a Demo entry, then scans until a
 * one-shot timer or the adapter timeout ends it. Both routes, and the early cancel when Bluetooth
 * is off, raise WhenDone. Stop clears the ids, drops the timer and halts a running scan.
 */
using Android.App;
using Android.Bluetooth;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using CoreBluetooth.Helpers;
using CORE;
using CORE.Storage;
using ReactiveUI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using Plugin.BLE;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;

namespace CoreBluetooth
{    
    public class BleScanner
    {
        readonly Subject<IDevice> subjectDeviceFound = new Subject<IDevice>();
        readonly Subject<Unit> subjectDone = new Subject<Unit>();
        /// <summary>
        /// Each device id passes once per scan. The seen-id list is shared by all subscriptions, so
        /// with two subscribers an id reaches only the one whose filter sees it first. The null
        /// from Start always passes and becomes (null, TPump.Demo).
        /// </summary>
        public IObservable<(IDevice, string)> WhenDeviceFound => subjectDeviceFound
                .AsObservable()
                .ObserveOn(RxApp.TaskpoolScheduler)
                .Where(device =>
                {
                    if (device == null) 
                        return true;
                    lock (_deviceList)
                    {
                        if (_deviceList.Contains(device.Id))
                          return false;
                        _deviceList.Add(device.Id);
                    }
                    return true;                    

                })
                .Select(device =>
                {
                    var name = device == null ? TPump.Demo : GetNativeName(device);
                    return (device, name);
                });
        public IObservable<Unit> WhenDone => subjectDone
                .AsObservable()
                .SubscribeOn(RxApp.TaskpoolScheduler)
                .ObserveOn(RxApp.TaskpoolScheduler);

        IAdapter Adapter { get; } = CrossBluetoothLE.Current.Adapter;

        /// <summary>
        /// Touched by the Where filter on the task pool and cleared by Start and Stop, each under a
        /// lock on the list.
        /// </summary>
        private readonly List<Guid> _deviceList = new List<Guid>();
        System.Threading.Timer _timer;
        Guid[] _allDevices = new Guid[0];
        /// <summary>
        /// Service filter used when Settings.IsFilterOn is true; the empty _allDevices array is
        /// passed otherwise.
        /// </summary>
        Guid[] _onlyPumpDevices = new Guid[] { Guid.Parse(UUIDS.Service) };

         public BleScanner()
        {
            Adapter.ScanTimeout = Constants.ScanTimeout;
            Adapter.ScanMode = Plugin.BLE.Abstractions.Contracts.ScanMode.LowLatency;
            // Advertisements go straight into the subject; duplicates are dropped later by the
            // Where in WhenDeviceFound.
            Adapter.DeviceAdvertised += (s, a) => subjectDeviceFound.OnNext(a.Device);
            Adapter.ScanTimeoutElapsed += (object sender, EventArgs e) =>
            {
                subjectDone.OnNext(Unit.Default);
            };
        }

        public static string GetNativeName(IDevice device) 
        {
            var nativeDevice = device?.NativeDevice as BluetoothDevice;
            return nativeDevice.Name;
        }

        public async void Start(Action bleIsDisableCallback)
        {
            lock (_deviceList) _deviceList.Clear();
            // Pushes the Demo entry at the start of each scan, after the seen list has been
            // cleared.
            subjectDeviceFound.OnNext(null);

            CancellationTokenSource cts = new CancellationTokenSource();
            CancellationToken ct = cts.Token;
            // On these paths WhenDone is raised by cancelling this token, either from the
            // off-state check or from the timer below.
            ct.Register(() => subjectDone.OnNext(Unit.Default));

            if ((Plugin.BLE.CrossBluetoothLE.Current.State == Plugin.BLE.Abstractions.Contracts.BluetoothState.Off) ||
                (Plugin.BLE.CrossBluetoothLE.Current.State == Plugin.BLE.Abstractions.Contracts.BluetoothState.TurningOff))
            {
                bleIsDisableCallback?.Invoke();
                cts.Cancel();
                return;
            }
            
            // A period of 0 makes the timer fire once after Constants.ScanTimeout; it disposes
            // itself and cancels only if the adapter is still scanning.
            _timer = new System.Threading.Timer(state =>
            {
                _timer?.Dispose();
                _timer = null;

                if (Adapter.IsScanning)
                {
                    cts?.Cancel();
                }
            }, null, Constants.ScanTimeout, 0);

            var serviceUuid = Settings.IsFilterOn ? _onlyPumpDevices : _allDevices;
            // IsDeviceNameValid is the scan's device filter, so devices without a native name are
            // screened out.
            await Adapter.StartScanningForDevicesAsync(serviceUuid, IsDeviceNameValid, false, ct);        
        }

        bool IsDeviceNameValid(IDevice device) 
        {
            if (device == null || string.IsNullOrEmpty(GetNativeName(device))) 
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Can be called with no scan running: the timer is disposed if present, and the scan is
        /// stopped only when active.
        /// </summary>
        public  async void Stop()
        {
            lock (_deviceList) _deviceList.Clear();
            _timer?.Dispose();
            _timer = null;
            if(Adapter.IsScanning)
             await Adapter.StopScanningForDevicesAsync();
        }
    }
}
