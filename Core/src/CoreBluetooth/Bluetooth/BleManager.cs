/*
 * Keeps one BLE connection and routes its traffic to the handler for the current mode. A static
 * shared instance owns the transport and the handlers, and incoming characteristic values are
 * dispatched by CurrentType. Resume sets the listener and mode, connects when needed and reports
 * the resulting connection state. Pause arms a timer that disconnects later, and Stop or a later
 * Resume cancels that timer. The handlers receive this instance and call back into it through
 * Init, Send and Listener.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Core.Extensions;
using Core.Screens;
using CoreBluetooth.Handlers;
using CoreBluetooth.Interfaces;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;

namespace CoreBluetooth.Bluetooth
{
    public class BleManager: IManager
    {
        /// <summary>
        /// Shared instance used by Instance and the static methods. Resume creates it with the
        /// caller's listener if it is missing, while Instance creates it with no listener.
        /// </summary>
        private static BleManager _bleManager;
        /// <summary>
        /// Pending delayed disconnect from Pause. Resume and Stop dispose it.
        /// </summary>
        private static Timer _pause_timer;

        public Ble Ble { get; private set; }
        public BleNormal BleNormal { get; private set; }
        public BleBootloader BleBootloader { get; private set; }
        public BleOTA BleOTA { get; private set; }
        public BleRename BleRename { get; private set; }

        public LastCmd LastCmd => BleNormal.LastCmd;

        public Device Device { get; private set; }
        public Type CurrentType { get; private set; }

        public IConnexion Listener { get; private set; }
        public string BleVersion { get; set; } = null;

        /// <summary>
        /// All three checks must hold, so a transport that still reports connected while its device
        /// is gone or not in the Connected state counts as disconnected.
        /// </summary>
        public bool IsConnected => Ble.IsConnected && Ble.Device != null && Ble.Device.State == DeviceState.Connected;
        public bool HasAppService => Ble.HasAppService;
        public bool HasOTAService => Ble.HasOTAService;
        public bool IsBluetoothOn => Ble.IBle.IsAvailable;

        /// <summary>
        /// Listener and mode are set first, and then the transport and each handler are built
        /// around this instance.
        /// </summary>
        public BleManager(IConnexion listener, Type type)
        {
            Init(listener, type);
            Ble = new Ble(this);
            BleNormal = new BleNormal(this);
            BleBootloader = new BleBootloader(this);
            BleOTA = new BleOTA(this);
            BleRename = new BleRename(this);
        }

        /// <summary>
        /// Initialize the listener and the type (used on resume)
        /// </summary>
        /// <param name="listener"></param>
        /// <param name="type">Mode Normal, Bootloader or Rename</param>
        public void Init(IConnexion listener, Type type)
        {
            Listener = listener;
            CurrentType = type;
        }

        /// <summary>
        /// Find device Id from device Name then start connexion
        /// </summary>
        /// <param name="device"></param>
        /// <returns></returns>
        public async Task<bool> StartConnexion(Device device)
        {
            // An empty Id is looked up from the device name, and the result is written back into
            // the Device that was passed in. If that lookup also yields an empty Id, no connection
            // is attempted.
            if (device.Id == Guid.Empty)
                device.Id = await GuidFinder.Find(device.Name);
            if (device.Id == Guid.Empty) return false; //can't find device

            Device = device;
            var ok = await Ble.Connect(Device.Id);
            return ok;
        }

        /// <summary>
        /// Function for sending a “Disconnect” command
        /// </summary>
        /// <returns></returns>
        public async Task<bool> StopConnexion()
        {
            LastCmd.ReadData = false;
            var ok = await Ble.Disconnect();
            return ok;
        }
        
        public async Task GetData()
        {
            await Task.Delay(1);
        }

        public void Characteristic_ValueUpdated(string uuid, byte[] value)
        {
            Listener?.Debug("[BLE]<- " + value.ToStr());
            // Only the handler for the current mode receives the value. Values in any other mode
            // are logged and dropped.
            switch (CurrentType)
            {
                case Type.Bootloader:
                    BleBootloader.OnReceiveBytes(uuid, value);
                    break;
                case Type.Rename:
                    BleRename.OnReceiveBytes(uuid, value);
                    break;
                case Type.Normal:
                    BleNormal.OnReceiveBytes(uuid, value);
                    break;
            }
        }

        public async Task<bool> Send(string uuid, byte[] bytes)
        {
            var ok = await Ble.Send(uuid, bytes);
            return ok;
        }

        public static BleManager Instance => _bleManager ?? (_bleManager = new BleManager(null, Type.Normal));

        /// <summary>
        /// Replaces the shared instance with a fresh one that has no listener. The previous
        /// instance's connection is not closed here.
        /// </summary>
        public static void ReInstantiate()
        {
            _bleManager = new BleManager(null, Type.Normal);
        }

        /// <summary>
        /// Start a connexion to a device
        /// </summary>
        /// <param name="listener"></param>
        /// <param name="device"></param>
        /// <param name="type">Mode Normal, Bootloader or Rename</param>
        /// <param name="forceStart">Force a reconnect</param>
        /// <returns></returns>
        public static async Task<bool> Resume(IConnexion listener, Device device, Type type, bool forceStart = false)
        {
            listener?.ShowLoading();
            // The result of the inner task is discarded. The method returns IsConnected read after
            // the task ends, so an early exit because Bluetooth is off still returns the current
            // connection state.
            await Task.Run(async () =>
            {
                Utils.TurnBleOn();
                //First init
                if (_bleManager == null)
                    _bleManager = new BleManager(listener, type);

                // Resuming cancels any pending disconnect from Pause before the new listener and
                // mode are set.
                _pause_timer?.Dispose();
                _pause_timer = null;
                _bleManager.Init(listener, type);

                //Reconnect?
                if (forceStart)
                {
                    await Stop();
                    await Task.Delay(1000);
                }
                if (!_bleManager.IsBluetoothOn)
                {
                    _bleManager.Listener?.ShowToast(THome.Dialog.BleNotOn);
                    return false;
                }
                // When already connected to an equal device, no reconnect happens and the listener
                // is told straight away.
                if (_bleManager.IsConnected && _bleManager.Device.Equals(device))
                {
                    listener?.Connected("fw");
                    return true;
                }

                var ok = await _bleManager.StartConnexion(device);
                return ok;
            });
            listener?.HideLoading();
            return _bleManager.IsConnected;
        }

        /// <summary>
        /// Pause Bluetooth with a timeout
        /// </summary>
        public static void Pause()
        {
            // Requires the shared instance to exist. The timer disconnects after
            // Const.ManagerTimeout if still connected, unless Resume or Stop disposes it first.
            _bleManager.LastCmd.ReadData = false;
            _pause_timer?.Dispose();
            _pause_timer = new Timer(async _ =>
            {
                if (_bleManager.IsConnected)
                    await _bleManager.StopConnexion();
            }, null, Const.ManagerTimeout , 0);
        }

        /// <summary>
        /// Stop a connexion to a device
        /// </summary>
        /// <returns></returns>
        public static async Task<bool> Stop()
        {
            if (_bleManager != null)
                _bleManager.LastCmd.ReadData = false;
            _pause_timer?.Dispose();
            _pause_timer = null;
            // With no shared instance there is nothing to close, so Stop reports success.
            if (_bleManager == null)
                return true;
            _bleManager.Listener?.ShowLoading();
            var ok = await _bleManager.StopConnexion();
            _bleManager.Listener?.HideLoading();
            return ok;
        }
    }
}
