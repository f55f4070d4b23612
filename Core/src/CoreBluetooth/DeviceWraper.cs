/*
 * Pairs a Plugin.BLE device with a name that is stored separately from it.
 */
namespace CoreBluetooth
{
    public class DeviceWraper
    {
        public string Name { get; set; }
        public Plugin.BLE.Abstractions.Contracts.IDevice Device { get; set; }
    }
}
