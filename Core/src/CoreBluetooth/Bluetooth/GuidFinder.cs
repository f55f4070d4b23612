/*
 * Looks for the first advertising device whose name equals the given name and resolves to its Id,
 * or to Guid.Empty when Bluetooth is off or nothing matches in time. The work runs on the thread
 * pool and the caller gets the task of a TaskCompletionSource. A match, the adapter's scan timeout
 * and a separate timer can each end the search; the last two only cancel the token, whose
 * registration removes the handlers and sets the empty result. Every path uses TrySetResult, so
 * the first result wins.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Plugin.BLE;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;

namespace CoreBluetooth.Bluetooth
{
    public static class GuidFinder
    {
        static IAdapter Adapter { get; } = CrossBluetoothLE.Current.Adapter;

        public static Task<Guid> Find(string name)
        {
            var taskCompletionSource = new TaskCompletionSource<Guid>();

            ThreadPool.QueueUserWorkItem(async (_) =>
            {
                var cts = new CancellationTokenSource();
                var token = cts.Token;

                // Checked before Utils.TurnBleOn, so an adapter that is off ends the search with
                // Guid.Empty instead of being switched on.
                if (CrossBluetoothLE.Current.State == BluetoothState.Off)
                {
                    taskCompletionSource.TrySetResult(Guid.Empty);
                    return;
                }

                Adapter.ScanTimeout = Const.ScanTimeout;
                Adapter.ScanMode = ScanMode.LowLatency;

                async void OnDeviceAdvertised(object s, DeviceEventArgs a)
                {
                    // Both handlers are removed first, so later adverts or the timeout cannot act
                    // for this search again.
                    Adapter.DeviceAdvertised -= OnDeviceAdvertised;
                    Adapter.ScanTimeoutElapsed -= OnScanTimeoutElapsed;

                    if (Adapter.IsScanning)
                    {
                        await Adapter.StopScanningForDevicesAsync();
                    }
                    taskCompletionSource.TrySetResult(a.Device.Id);
                }

                void OnScanTimeoutElapsed(object s, EventArgs a)
                {
                    Adapter.DeviceAdvertised -= OnDeviceAdvertised;
                    Adapter.ScanTimeoutElapsed -= OnScanTimeoutElapsed;

                    // Only cancels; Guid.Empty is set in the token registration.
                    cts.Cancel();
                }

                Adapter.DeviceAdvertised += OnDeviceAdvertised;
                Adapter.ScanTimeoutElapsed += OnScanTimeoutElapsed;

                Utils.TurnBleOn();

                token.Register(async () =>
                {
                    // The timer can cancel before the scan timeout fires: the handlers go here too,
                    // so none is left on the shared adapter to stop a later scan.
                    Adapter.DeviceAdvertised -= OnDeviceAdvertised;
                    Adapter.ScanTimeoutElapsed -= OnScanTimeoutElapsed;

                    // After a match the timer still fires; a scan running then is another one.
                    if (Adapter.IsScanning && !taskCompletionSource.Task.IsCompleted)
                    {
                        await Adapter.StopScanningForDevicesAsync();
                    }
                    taskCompletionSource.TrySetResult(Guid.Empty);
                });

                Timer t = null;

                // Backstop with the same limit as the adapter timeout; it fires once and cancels
                // the token.
                t = new Timer(state =>
                {
                    t?.Dispose();
                    t = null;
                    cts.Cancel();
                }, null, Const.ScanTimeout, 0);

                // The filter passes only devices whose name matches exactly, so the first advert
                // the handler sees is a match.
                await Adapter.StartScanningForDevicesAsync(null, dev => dev.Name == name, false, token);
            });

            return taskCompletionSource.Task;
        }
    }
}
