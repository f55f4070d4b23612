namespace CoreBluetooth.Interfaces
{
    /// <summary>
    /// Parsed reply from the device, keeping the raw bytes alongside validity flags.
    /// </summary>
    public interface IAnswer
    {
        /// <summary>
        /// Is the data read contain an error byte.
        ///
        /// An error byte is 0xff or Ox00
        /// </summary>
        bool Error { get; }

        /// <summary>
        /// Is the data read has bad structure.
        /// </summary>
        bool FormatError { get; }

        /// <summary>
        /// The raw data read from the Bluetooth device.
        /// </summary>
        byte[] Raw { get; }
    }
}
