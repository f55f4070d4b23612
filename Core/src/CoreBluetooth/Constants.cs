/*
 * Bluetooth timing values in milliseconds as compile-time constants: a 100 ms write delay and
 * timeouts from three seconds up to one minute.
 */
namespace CoreBluetooth
{
    public static class Constants
    {
        public const int WriteToCharacteristicDelay = 100;

        public const int GetNameTimeout = 3000; // 3 sec
        public const int BleConnectTimeout = 15000;  // 15 sec
        public const int ScanTimeout = 20000;  // 20 sec
        public const int PauseConnexionTimeout = 60000; // 1 min
    }
}
