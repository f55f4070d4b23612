/*
 * Holds the single current pump device and its listener for the whole app. ChangeDevice swaps it,
 * first disconnecting the old one when it is connected. The other methods queue a connect,
 * disconnect, pause or resume on the thread pool and return at once, logging any exception through
 * DeviceLog instead of passing it on.
 */
using CORE;
using CORE.Utilities;
using System;
using System.Reactive.Linq;

namespace CoreBluetooth.Device {
    public static class ConnexionState
    {

        static IPumpDevice _device;
        public static IPumpDevice Device => _device;

        /// <summary>
        /// Null whenever no device has been set.
        /// </summary>
        public static PumpListener Listener => _device?.Listener;



        public static async System.Threading.Tasks.Task ChangeDevice(IPumpDevice device) {

            // The new device is stored only after the old one has finished disconnecting, so
            // during the await Device still returns the old one.
            if (_device != null && _device.Info.IsConnected) {
                await _device.Disconnect();
            }

            _device = device;
        }

        public static void DisconnectIfConnected() {
            System.Threading.ThreadPool.QueueUserWorkItem(async _ => {
                try {
                    // The device is read once, so a ChangeDevice meanwhile can't put another device
                    // between the checks and the call.
                    var device = _device;
                    if (device == null) return;
                    if (!device.Info.IsConnected) return;
                    await device.Disconnect();

                } catch(Exception e) {
                    DeviceLog.Log(e);
                }
            });
        }

        public static void ConnectToDeviceIfNotConnected() {
            // Queued like DisconnectIfConnected and copies the device the same way; a device
            // already connected is left alone.
            System.Threading.ThreadPool.QueueUserWorkItem(async _ => {
                try { 
                    var device = _device;
                    if (device == null) return;
                    if (device.Info.IsConnected) return;
                    await device.Connect();

                 } catch(Exception e) {
                    DeviceLog.Log(e);
                }
            });
        }

        public static void ResumeDeviceConnexion() {
            try {
                // Resume and Pause skip the connection check and act on any current device; the
                // outer catch covers a failure to queue the work.
                System.Threading.ThreadPool.QueueUserWorkItem(async _ => {
                    try { 
                        var device = _device;
                        if (device == null) return;
                        await device.ResumeConnexion();
                    } catch(Exception e) {
                        DeviceLog.Log(e);
                    }
                });
            }catch(Exception e) {
                DeviceLog.Log(e);
            }
        }

        public static void PauseDeviceConnexion() {
            try {
                System.Threading.ThreadPool.QueueUserWorkItem(async _ => {
                    try { 
                        var device = _device;
                        if (device == null) return;
                        await device.PauseConnexion();
                    } catch(Exception e) {
                        DeviceLog.Log(e);
                    }
                });
            } catch(Exception e) {
                DeviceLog.Log(e);
            }
        }
    }
}
