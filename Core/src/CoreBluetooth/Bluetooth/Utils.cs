/*
 * Switches on the Android default Bluetooth adapter when one exists and is disabled; otherwise it
 * does nothing.
 */
using Android.Bluetooth;
using Plugin.BLE;
using Plugin.BLE.Abstractions;

namespace CoreBluetooth.Bluetooth
{
    public static class Utils
    {
        public static void TurnBleOn()
        {
            var bluetoothAdapter = BluetoothAdapter.DefaultAdapter;

            if (bluetoothAdapter != null && !bluetoothAdapter.IsEnabled)
            {
                bluetoothAdapter.Enable();
            }
        }
    }
}
