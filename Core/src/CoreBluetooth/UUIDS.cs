/*
 * String UUIDs for the main GATT service and its characteristics, the over-the-air update service,
 * and standard Device Information entries, kept as constants for matching.
 */
namespace CoreBluetooth
{
    public static class UUIDS
    {
        // Service
        public const string Service = "a6f6a8e5-4ef6-47af-b108-fac27c878268";

        // Characteristic
        public const string CReadWrite = "c0d3ba2a-2935-41a1-983b-0d940ac3251a";
        /// <summary>
        /// CReadWrite and CControl differ only in their eighth hex digit, so they must be kept
        /// distinct when matching.
        /// </summary>
        public const string CControl = "c0d3ba21-2935-41a1-983b-0d940ac3251a";

        // Bluetooth Standard
        public const string NotifyDescriptorUUID = "00002902-0000-1000-8000-00805f9b34fb";

        /// <summary>
        /// UUIDs for the update service checked by IManager.HasOTAService.
        /// </summary>
        public static class BLE
        {
            // BLE Service
            public const string OTA_Service = "1d14d6ee-fd63-4fa1-bfa4-8f47b42119f0";

            // BLE Characteristic
            public const string C_OTA_Data = "984227f3-34fc-4045-a5d0-2c581f81a153";
            public const string C_OTA_Control = "f7bf3564-fb6d-4e53-88a4-5e37e0326063";
        }

        public static class DevInfo
        {
            /// <summary>
            /// These use the Bluetooth SIG base UUID form 0000xxxx-0000-1000-8000-00805f9b34fb.
            /// </summary>
            public const string DevInfo_Service = "0000180a-0000-1000-8000-00805f9b34fb";
            public const string DevInfo_Version = "00002a24-0000-1000-8000-00805f9b34fb";
        }
    }
}
