using System.Threading.Tasks;
using CoreBluetooth.Bluetooth;
using CoreBluetooth.Handlers;

namespace CoreBluetooth.Interfaces
{
    /// <summary>
    /// Owns the link to one device and forwards events to Listener.
    /// </summary>
    public interface IManager
    {
        /// <summary>
        /// The Bluetooth mode.
        /// </summary>
        Type CurrentType { get; }

        /// <summary>
        /// The connexion with the rest of the app.
        /// </summary>
        IConnexion Listener { get; }

        /// <summary>
        /// The actual version of the Bluetooth module.
        /// </summary>
        string BleVersion { get; set; }

        /// <summary>
        /// Is the device connected (and valid).
        /// </summary>
        bool IsConnected { get; }

        /// <summary>
        /// Did the connected device has a main service.
        /// </summary>
        bool HasAppService { get; }

        /// <summary>
        /// Did the connected device has a updater service.
        /// </summary>
        bool HasOTAService { get; }

        /// <summary>
        /// The last command send to the device.
        /// </summary>
        LastCmd LastCmd { get; }

        /// <summary>
        /// The current bluetooth device.
        /// </summary>
        CoreBluetooth.Bluetooth.Device Device { get; }

        /// <summary>
        /// Initialize the connexion with the app.
        /// </summary>
        /// <param name="listener">The communication listener.</param>
        /// <param name="type">The initialization Type.</param>
        void Init(IConnexion listener, Type type);

        /// <summary>
        /// Request async data from the main characteristic.
        /// </summary>
        /// <returns>An indicator of a possible failure.</returns>
        Task GetData();

        /// <summary>
        /// Method used when the device characteristic is notified.
        /// </summary>
        /// <param name="uuid">The notified characteristic uuid.</param>
        /// <param name="value">The notified value.</param>
        void Characteristic_ValueUpdated(string uuid, byte[] value);

        /// <summary>
        /// Send bytes to a specific characteristic.
        /// </summary>
        /// <param name="uuid">The characteristic to write on.</param>
        /// <param name="value">The bytes to write.</param>
        /// <returns>Is the writing successful.</returns>
        Task<bool> Send(string uuid, byte[] value);
    }
}
