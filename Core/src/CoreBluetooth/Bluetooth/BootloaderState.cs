namespace CoreBluetooth.Bluetooth
{
    /// <summary>
    /// The step of a BleBootloader flash that is waiting for its answer.
    /// </summary>
    public enum BootloaderState
    {
        None,
        Ping,
        FlashEraseRegion,
        WriteMemory,
        WriteData,
        ReadMemory,
        ReadData,
        Reset
    }
}
