using CORE;
using CORE.Utilities;
using System;
using System.Reactive.Linq;

namespace CoreBluetooth.Device {
    /// <summary>
    /// Holds the one current pump device for the app.
    /// </summary>
    public static class ConnexionState
    {

        static IPumpDevice _device;
        public static IPumpDevice Device => _device;

        public static PumpListener Listener => _device?.Listener;



        public static async System.Threading.Tasks.Task ChangeDevice(IPumpDevice device) {

            // The previous device is disconnected before being replaced, so two devices are never
            // kept connected.
            if (_device != null && _device.Info.IsConnected) {
                await _device.Disconnect();
            }

            _device = device;
        }

        public static void DisconnectIfConnected() {
            // Runs on the thread pool so callers are not blocked; errors are logged, not thrown.
            System.Threading.ThreadPool.QueueUserWorkItem(async _ => {
                try {
                    if (_device == null) return;
                    if (!_device.Info.IsConnected) return;
                    await _device.Disconnect();

                } catch(Exception e) {
                    DeviceLog.Log(e);
                }
            });
        }

        public static void ConnectToDeviceIfNotConnected() {
            System.Threading.ThreadPool.QueueUserWorkItem(async _ => {
                try { 
                    if (_device == null) return;
                    if (_device.Info.IsConnected) return;
                    await _device.Connect();

                 } catch(Exception e) {
                    DeviceLog.Log(e);
                }
            });
        }

        public static void ResumeDeviceConnexion() {
            try {
                // The outer try only covers queuing the work; failures inside the async callback
                // are caught by the inner one.
                System.Threading.ThreadPool.QueueUserWorkItem(async _ => {
                    try { 
                        if (_device == null) return;
                        await _device.ResumeConnexion();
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
                        if (_device == null) return;
                        await _device.PauseConnexion();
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
