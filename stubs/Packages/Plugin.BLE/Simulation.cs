// Replacement of the Plugin.BLE 2.x package (not served), part 2: a stand-in for the phone's
// Bluetooth radio. CrossBluetoothLE.Current is on; its adapter knows the devices a simulator
// registered (subclasses of SimulatedDevice), advertises them while scanning, connects to them and
// passes reads, writes and notifications between them and the app.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;
using Plugin.BLE.Abstractions.Exceptions;
using Plugin.BLE.Simulation;

namespace Plugin.BLE
{
    public static class CrossBluetoothLE
    {
        public static IBluetoothLE Current => SimulatedBluetoothLE.Instance;
    }
}

namespace Plugin.BLE.Simulation
{
    public sealed class SimulatedBluetoothLE : IBluetoothLE
    {
        public static SimulatedBluetoothLE Instance { get; } = new SimulatedBluetoothLE();

        /// <summary>
        /// The radio stays on: the event is never raised.
        /// </summary>
        public event EventHandler<BluetoothStateChangedArgs> StateChanged { add { } remove { } }

        public BluetoothState State => BluetoothState.On;

        public bool IsAvailable => true;

        public bool IsOn => true;

        public SimulatedAdapter Adapter { get; } = new SimulatedAdapter();

        IAdapter IBluetoothLE.Adapter => Adapter;
    }

    public sealed class SimulatedAdapter : IAdapter
    {
        const int DefaultScanTimeout = 10000;

        readonly object _gate = new object();
        readonly List<SimulatedDevice> _devices = new List<SimulatedDevice>();
        ScanSession _scan;
        /// <summary>
        /// Notifications are delivered one after the other, in the order the devices sent them.
        /// </summary>
        Task _notifications = Task.CompletedTask;

        public event EventHandler<DeviceEventArgs> DeviceAdvertised;
        public event EventHandler<DeviceEventArgs> DeviceConnected;
        public event EventHandler<DeviceEventArgs> DeviceDisconnected;
        public event EventHandler<DeviceErrorEventArgs> DeviceConnectionLost;
        public event EventHandler ScanTimeoutElapsed;

        public bool IsScanning
        {
            get { lock (_gate) return _scan != null; }
        }

        public int ScanTimeout { get; set; } = DefaultScanTimeout;

        public ScanMode ScanMode { get; set; } = ScanMode.Balanced;

        public IReadOnlyList<SimulatedDevice> Devices
        {
            get { lock (_gate) return _devices.ToArray(); }
        }

        /// <summary>
        /// Puts a device in range. During a scan it is advertised at once.
        /// </summary>
        public void Register(SimulatedDevice device)
        {
            ScanSession scan;
            lock (_gate)
            {
                if (_devices.Any(known => known.Id == device.Id))
                    throw new InvalidOperationException($"A device with Id {device.Id} is already registered");
                _devices.Add(device);
                device.Adapter = this;
                scan = _scan;
            }
            if (scan != null)
                Advertise(scan, device);
        }

        public async Task StartScanningForDevicesAsync(Guid[] serviceUuids = null, Func<IDevice, bool> deviceFilter = null, bool allowDuplicatesKey = false, CancellationToken cancellationToken = default)
        {
            ScanSession scan;
            lock (_gate)
            {
                // A radio already scanning goes on with the scan it has.
                if (_scan != null)
                    return;
                scan = new ScanSession(serviceUuids, deviceFilter, cancellationToken);
                _scan = scan;
            }

            try
            {
                // The advertisements come from the radio's side, after the caller has its task.
                await Task.Run(() =>
                {
                    foreach (var device in Devices)
                        Advertise(scan, device);
                }, scan.Stop.Token);

                await Task.Delay(ScanTimeout, scan.Stop.Token);

                if (End(scan))
                    ScanTimeoutElapsed?.Invoke(this, System.EventArgs.Empty);
            }
            catch (OperationCanceledException)
            {
                // Stopped or cancelled: the scan ends without ScanTimeoutElapsed.
            }
            finally
            {
                End(scan);
                scan.Stop.Dispose();
            }
        }

        public Task StopScanningForDevicesAsync()
        {
            ScanSession scan;
            lock (_gate)
                scan = _scan;
            if (scan != null)
                End(scan);
            return Task.CompletedTask;
        }

        public Task ConnectToDeviceAsync(IDevice device, ConnectParameters connectParameters = default, CancellationToken cancellationToken = default)
        {
            cancellationToken.ThrowIfCancellationRequested();

            if (!(device is SimulatedDevice simulated) || simulated.Adapter != this)
                throw new DeviceConnectionException("Device not in range");
            if (simulated.State == DeviceState.Connected)
                return Task.CompletedTask;

            simulated.State = DeviceState.Connected;
            DeviceConnected?.Invoke(this, new DeviceEventArgs { Device = simulated });
            return Task.CompletedTask;
        }

        public async Task<IDevice> ConnectToKnownDeviceAsync(Guid deviceGuid, ConnectParameters connectParameters = default, CancellationToken cancellationToken = default)
        {
            SimulatedDevice device;
            lock (_gate)
                device = _devices.FirstOrDefault(known => known.Id == deviceGuid);
            if (device == null)
                throw new DeviceConnectionException("No device with this Id in range");

            await Task.Delay(device.ConnectDelay, cancellationToken);
            await ConnectToDeviceAsync(device, connectParameters, cancellationToken);
            return device;
        }

        public Task DisconnectDeviceAsync(IDevice device)
        {
            if (device is SimulatedDevice simulated && simulated.State == DeviceState.Connected)
            {
                simulated.Drop();
                DeviceDisconnected?.Invoke(this, new DeviceEventArgs { Device = simulated });
            }
            return Task.CompletedTask;
        }

        internal void RaiseConnectionLost(SimulatedDevice device)
        {
            DeviceConnectionLost?.Invoke(this, new DeviceErrorEventArgs { Device = device });
        }

        internal void Post(Action action)
        {
            lock (_gate)
                _notifications = _notifications.ContinueWith(_ => Deliver(action), TaskScheduler.Default);
        }

        static void Deliver(Action action)
        {
            try
            {
                action();
            }
            catch (Exception exception)
            {
                Console.Error.WriteLine($"[ble] a ValueUpdated handler failed: {exception}");
            }
        }

        void Advertise(ScanSession scan, SimulatedDevice device)
        {
            if (scan.Ended)
                return;
            if (scan.ServiceUuids != null && scan.ServiceUuids.Length > 0 && !scan.ServiceUuids.Any(device.HasService))
                return;
            if (scan.Filter != null && !scan.Filter(device))
                return;
            DeviceAdvertised?.Invoke(this, new DeviceEventArgs { Device = device });
        }

        /// <summary>
        /// False when this scan had already ended.
        /// </summary>
        bool End(ScanSession scan)
        {
            lock (_gate)
            {
                if (scan.Ended)
                    return false;
                scan.Ended = true;
                if (_scan == scan)
                    _scan = null;
            }
            scan.Stop.Cancel();
            return true;
        }

        sealed class ScanSession
        {
            public ScanSession(Guid[] serviceUuids, Func<IDevice, bool> filter, CancellationToken cancellationToken)
            {
                ServiceUuids = serviceUuids;
                Filter = filter;
                Stop = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
            }

            public Guid[] ServiceUuids { get; }

            public Func<IDevice, bool> Filter { get; }

            public CancellationTokenSource Stop { get; }

            public volatile bool Ended;
        }
    }

    /// <summary>
    /// Base of a simulated peripheral: build its services and characteristics with AddService,
    /// override OnRead/OnWrite to answer the app, call Notify to send a changed value, and register
    /// it with SimulatedBluetoothLE.Instance.Adapter.Register.
    /// </summary>
    public abstract class SimulatedDevice : IDevice
    {
        readonly List<SimulatedService> _services = new List<SimulatedService>();

        protected SimulatedDevice(Guid id, string name)
        {
            Id = id;
            Name = name;
        }

        public Guid Id { get; }

        public string Name { get; set; }

        /// <summary>
        /// What the app finds as the platform's device object (its Android BluetoothDevice).
        /// </summary>
        public object NativeDevice { get; set; }

        public DeviceState State { get; internal set; }

        /// <summary>
        /// Milliseconds a connect by Id takes before the link is up.
        /// </summary>
        public int ConnectDelay { get; set; }

        internal SimulatedAdapter Adapter { get; set; }

        public SimulatedService AddService(Guid id)
        {
            var service = new SimulatedService(this, id);
            lock (_services)
                _services.Add(service);
            return service;
        }

        /// <summary>
        /// The characteristic with this Id in any of the device's services, or null.
        /// </summary>
        public SimulatedCharacteristic Characteristic(Guid id)
        {
            lock (_services)
                return _services.Select(service => service.Find(id)).FirstOrDefault(found => found != null);
        }

        public Task<IService> GetServiceAsync(Guid id)
        {
            lock (_services)
                return Task.FromResult<IService>(_services.FirstOrDefault(service => service.Id == id));
        }

        public virtual Task<int> RequestMtuAsync(int requestValue) => Task.FromResult(requestValue);

        /// <summary>
        /// Sends a new value of a characteristic to the app (see SimulatedCharacteristic.Notify).
        /// </summary>
        public void Notify(Guid characteristicId, byte[] value)
        {
            var characteristic = Characteristic(characteristicId)
                ?? throw new ArgumentException($"The device has no characteristic {characteristicId}", nameof(characteristicId));
            characteristic.Notify(value);
        }

        /// <summary>
        /// The device ends the connection itself (it restarts, or goes out of range): the adapter
        /// raises DeviceConnectionLost.
        /// </summary>
        public void LoseConnection()
        {
            if (State != DeviceState.Connected)
                return;
            Drop();
            Adapter?.RaiseConnectionLost(this);
        }

        /// <summary>
        /// Answers a read of the app. By default the characteristic's current Value.
        /// </summary>
        protected internal virtual byte[] OnRead(SimulatedCharacteristic characteristic) => characteristic.Value;

        /// <summary>
        /// Receives a write of the app, after Value was set to data. Returning false fails the
        /// write.
        /// </summary>
        protected internal virtual bool OnWrite(SimulatedCharacteristic characteristic, byte[] data) => true;

        internal bool HasService(Guid id)
        {
            lock (_services)
                return _services.Any(service => service.Id == id);
        }

        internal void Drop()
        {
            State = DeviceState.Disconnected;
            lock (_services)
            {
                foreach (var service in _services)
                    service.StopAllUpdates();
            }
        }
    }

    public sealed class SimulatedService : IService
    {
        readonly List<SimulatedCharacteristic> _characteristics = new List<SimulatedCharacteristic>();

        internal SimulatedService(SimulatedDevice device, Guid id)
        {
            Device = device;
            Id = id;
        }

        public SimulatedDevice Device { get; }

        public Guid Id { get; }

        public SimulatedCharacteristic AddCharacteristic(Guid id, bool canRead = true, bool canWrite = false, bool canUpdate = false, byte[] value = null)
        {
            var characteristic = new SimulatedCharacteristic(Device, id, canRead, canWrite, canUpdate, value);
            lock (_characteristics)
                _characteristics.Add(characteristic);
            return characteristic;
        }

        public Task<ICharacteristic> GetCharacteristicAsync(Guid id) => Task.FromResult<ICharacteristic>(Find(id));

        internal SimulatedCharacteristic Find(Guid id)
        {
            lock (_characteristics)
                return _characteristics.FirstOrDefault(characteristic => characteristic.Id == id);
        }

        internal void StopAllUpdates()
        {
            lock (_characteristics)
            {
                foreach (var characteristic in _characteristics)
                    characteristic.IsUpdating = false;
            }
        }
    }

    public sealed class SimulatedCharacteristic : ICharacteristic
    {
        internal SimulatedCharacteristic(SimulatedDevice device, Guid id, bool canRead, bool canWrite, bool canUpdate, byte[] value)
        {
            Device = device;
            Id = id;
            CanRead = canRead;
            CanWrite = canWrite;
            CanUpdate = canUpdate;
            Value = value ?? new byte[0];
        }

        public event EventHandler<CharacteristicUpdatedEventArgs> ValueUpdated;

        public SimulatedDevice Device { get; }

        public Guid Id { get; }

        public string Uuid => Id.ToString();

        /// <summary>
        /// The device may set it directly; the app sees it on its next read.
        /// </summary>
        public byte[] Value { get; set; }

        public bool CanRead { get; }

        public bool CanWrite { get; }

        public bool CanUpdate { get; }

        /// <summary>
        /// True between the app's StartUpdatesAsync and StopUpdatesAsync (or a disconnect).
        /// </summary>
        public bool IsUpdating { get; internal set; }

        public Task<byte[]> ReadAsync(CancellationToken cancellationToken = default)
        {
            cancellationToken.ThrowIfCancellationRequested();
            if (!CanRead)
                throw new InvalidOperationException($"Characteristic {Uuid} does not support read");
            if (Device.State != DeviceState.Connected)
                throw new InvalidOperationException($"Characteristic {Uuid}: the device is not connected");

            var value = Device.OnRead(this);
            Value = value;
            return Task.FromResult(value);
        }

        public Task<bool> WriteAsync(byte[] data)
        {
            if (!CanWrite)
                throw new InvalidOperationException($"Characteristic {Uuid} does not support write");
            if (Device.State != DeviceState.Connected)
                return Task.FromResult(false);

            Value = data;
            return Task.FromResult(Device.OnWrite(this, data));
        }

        public Task StartUpdatesAsync()
        {
            if (!CanUpdate)
                throw new InvalidOperationException($"Characteristic {Uuid} does not support notify");
            if (Device.State != DeviceState.Connected)
                throw new InvalidOperationException($"Characteristic {Uuid}: the device is not connected");

            IsUpdating = true;
            return Task.CompletedTask;
        }

        public Task StopUpdatesAsync()
        {
            IsUpdating = false;
            return Task.CompletedTask;
        }

        /// <summary>
        /// The device's value changes: on the radio's thread, in the order sent, Value is set and,
        /// while the app has updates started on a connected device, ValueUpdated is raised.
        /// </summary>
        public void Notify(byte[] value)
        {
            var adapter = Device.Adapter;
            if (adapter == null)
            {
                Value = value;
                return;
            }

            adapter.Post(() =>
            {
                Value = value;
                if (IsUpdating && Device.State == DeviceState.Connected)
                    ValueUpdated?.Invoke(this, new CharacteristicUpdatedEventArgs(this));
            });
        }
    }
}
