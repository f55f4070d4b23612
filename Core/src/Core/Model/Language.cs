/*
 * Display entry with a flag name, integer flag, label, sublabel and untyped Data payload.
 */
namespace Core.Model
{
	// ReSharper disable InconsistentNaming
	public class Language
	{
		public string FlagName { get; set; }
		public int Flag { get; set; }
		public string Label { get; set; }
		public string SubLabel { get; set; }
		public object Data { get; set; }
	}
}
