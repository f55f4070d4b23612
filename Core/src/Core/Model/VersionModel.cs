/*
 * Holds the latest version and firmware URL for two components, with their current versions shown
 * as "N/A" until assigned.
 */
namespace Core.Model
{
    public class VersionModel
    {
        public string TelranexVersion { get; set; }
        public string TelranexFirmwareUrl { get; set; }
        public string BleVersion { get; set; }
        public string BleFirmwareUrl { get; set; }
        public string CurrentTelranexVersion { get; set; } = "N/A";
        public string CurrentBleVersion { get; set; } = "N/A";
    }
}
