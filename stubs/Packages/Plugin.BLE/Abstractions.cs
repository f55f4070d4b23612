// Replacement of the Plugin.BLE 2.x package (not served), part 1: the contracts, enums, event
// arguments and exceptions the app names. The radio behind them is in Simulation.cs.
using System;
using System.Threading;
using System.Threading.Tasks;
using Plugin.BLE.Abstractions.EventArgs;

namespace Plugin.BLE.Abstractions
{
    public enum DeviceState
    {
        Disconnected,
        Connected = 2
    }

    public struct ConnectParameters
    {
        public ConnectParameters(bool autoConnect = false, bool forceBleTransport = false)
        {
        }
    }
}

namespace Plugin.BLE.Abstractions.Contracts
{
    public enum BluetoothState
    {
        On = 4,
        TurningOff,
        Off
    }

    public enum ScanMode
    {
        Balanced = 2,
        LowLatency
    }

    public interface IBluetoothLE
    {
        event EventHandler<BluetoothStateChangedArgs> StateChanged;

        BluetoothState State { get; }

        bool IsAvailable { get; }

        bool IsOn { get; }

        IAdapter Adapter { get; }
    }

    public interface IAdapter
    {
        event EventHandler<DeviceEventArgs> DeviceAdvertised;

        event EventHandler<DeviceEventArgs> DeviceConnected;

        event EventHandler<DeviceEventArgs> DeviceDisconnected;

        event EventHandler<DeviceErrorEventArgs> DeviceConnectionLost;

        event EventHandler ScanTimeoutElapsed;

        bool IsScanning { get; }

        /// <summary>
        /// Milliseconds a scan lasts before ScanTimeoutElapsed.
        /// </summary>
        int ScanTimeout { get; set; }

        ScanMode ScanMode { get; set; }

        /// <summary>
        /// Completes when the scan ends: on timeout, on StopScanningForDevicesAsync or when the token
        /// is cancelled. Null or empty serviceUuids means any device.
        /// </summary>
        Task StartScanningForDevicesAsync(Guid[] serviceUuids = null, Func<IDevice, bool> deviceFilter = null, bool allowDuplicatesKey = false, CancellationToken cancellationToken = default);

        Task StopScanningForDevicesAsync();

        Task ConnectToDeviceAsync(IDevice device, ConnectParameters connectParameters = default, CancellationToken cancellationToken = default);

        Task<IDevice> ConnectToKnownDeviceAsync(Guid deviceGuid, ConnectParameters connectParameters = default, CancellationToken cancellationToken = default);

        Task DisconnectDeviceAsync(IDevice device);
    }

    public interface IDevice
    {
        Guid Id { get; }

        string Name { get; }

        /// <summary>
        /// The platform's own device object.
        /// </summary>
        object NativeDevice { get; }

        DeviceState State { get; }

        /// <summary>
        /// Null when the device has no such service.
        /// </summary>
        Task<IService> GetServiceAsync(Guid id);

        Task<int> RequestMtuAsync(int requestValue);
    }

    public interface IService
    {
        /// <summary>
        /// Null when the service has no such characteristic.
        /// </summary>
        Task<ICharacteristic> GetCharacteristicAsync(Guid id);
    }

    public interface ICharacteristic
    {
        event EventHandler<CharacteristicUpdatedEventArgs> ValueUpdated;

        Guid Id { get; }

        /// <summary>
        /// The Id written in lower case with dashes.
        /// </summary>
        string Uuid { get; }

        /// <summary>
        /// The last value read, written or notified.
        /// </summary>
        byte[] Value { get; }

        bool CanRead { get; }

        bool CanWrite { get; }

        bool CanUpdate { get; }

        Task<byte[]> ReadAsync(CancellationToken cancellationToken = default);

        Task<bool> WriteAsync(byte[] data);

        Task StartUpdatesAsync();

        Task StopUpdatesAsync();
    }
}

namespace Plugin.BLE.Abstractions.EventArgs
{
    using Plugin.BLE.Abstractions.Contracts;

    public class BluetoothStateChangedArgs : System.EventArgs
    {
        public BluetoothState NewState { get; }
    }

    public class DeviceEventArgs : System.EventArgs
    {
        public IDevice Device { get; set; }
    }

    public class DeviceErrorEventArgs : DeviceEventArgs
    {
    }

    public class CharacteristicUpdatedEventArgs : System.EventArgs
    {
        public CharacteristicUpdatedEventArgs(ICharacteristic characteristic)
        {
            Characteristic = characteristic;
        }

        public ICharacteristic Characteristic { get; }
    }
}

namespace Plugin.BLE.Abstractions.Exceptions
{
    public class DeviceConnectionException : Exception
    {
        public DeviceConnectionException(string message) : base(message)
        {
        }
    }
}

namespace Plugin.BLE.Abstractions.Extensions
{
    /// <summary>
    /// The app imports this namespace but calls nothing from it; this type only makes the
    /// namespace exist.
    /// </summary>
    static class NamespaceMarker
    {
    }
}
