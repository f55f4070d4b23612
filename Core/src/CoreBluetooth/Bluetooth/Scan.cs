/*
 * Scans for devices whose name starts with "CR" in any letter case and publishes each one through
 * WhenDeviceFound, with WhenDone marking the end of a scan. The adapter handlers are attached once
 * in the constructor and stay on the shared adapter for the life of the instance. WhenDone is
 * raised by the adapter's scan timeout, by the token cancellation from Start's timer, or at once
 * when Bluetooth is still off.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using Android.Content.PM;
using Plugin.BLE;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;
using Plugin.BLE.Abstractions.Extensions;

namespace CoreBluetooth.Bluetooth
{
    public class Scan
    {
        public IObservable<IDevice> WhenDeviceFound => subjectDeviceFound.AsObservable();
        public IObservable<Unit> WhenDone => subjectDone.AsObservable();
        readonly Subject<IDevice> subjectDeviceFound = new Subject<IDevice>();
        readonly Subject<Unit> subjectDone = new Subject<Unit>();

        Timer _timer;
        IAdapter Adapter { get; } = CrossBluetoothLE.Current.Adapter;

        public Scan()
        {
            // The timer in Start also uses Const.ScanTimeout, so the two limits change together.
            Adapter.ScanTimeout = Const.ScanTimeout;
            Adapter.ScanMode = ScanMode.LowLatency;

            Adapter.DeviceAdvertised += (s, a) =>
            {
                subjectDeviceFound.OnNext(a.Device);
            };

            Adapter.ScanTimeoutElapsed += (sender, e) =>
            {
                subjectDone.OnNext(Unit.Default);
            };
        }

        public async void Start()
        {
            Utils.TurnBleOn();

            var cts = new CancellationTokenSource();
            var token = cts.Token;
            // Raises WhenDone whenever this scan's token is cancelled, either on the Bluetooth-off
            // path just below or by the timer.
            token.Register(() => 
            {
                subjectDone.OnNext(Unit.Default); 
            });

            // Utils.TurnBleOn has already run, so this catches an adapter that is still off and
            // ends the scan right away.
            if (CrossBluetoothLE.Current.State == BluetoothState.Off)
            {
                cts.Cancel();
                return;
            }

            _timer = new Timer(state =>
            {
                _timer?.Dispose();
                _timer = null;
                
                // Cancels only a scan still running, so a scan that has already ended does not
                // raise WhenDone from here.
                if (Adapter.IsScanning)
                {
                    cts.Cancel();
                }
            }, null, Const.ScanTimeout, 0);

            await Adapter.StartScanningForDevicesAsync(null, IsDeviceNameValid, false, token);
        }

        bool IsDeviceNameValid(IDevice dev)
        {
            // Upper-casing makes the prefix test case-insensitive, e.g. "cr-01" becomes "CR-01"
            // and passes; devices without a name are rejected.
            return dev.Name != null && dev.Name.ToUpper().StartsWith("CR", StringComparison.InvariantCulture);
        }

        public async void Stop()
        {
            // Disposing the timer also stops the WhenDone that its cancellation would raise; Stop
            // does not raise WhenDone itself.
            _timer?.Dispose();
            _timer = null;

            if (Adapter.IsScanning)
            {
                await Adapter.StopScanningForDevicesAsync();
            }
        }

    }
}
