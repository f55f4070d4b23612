/*
 * Holds four strings: telranex_version, telranex_firmware, ble_version and ble_firmware.
 */
namespace Core.Dto
{
	// ReSharper disable InconsistentNaming
	public class VersionRequestDto
	{
		public string telranex_version { get; set; }
		public string telranex_firmware { get; set; }
		public string ble_version { get; set; }
		public string ble_firmware { get; set; }
	}
}
