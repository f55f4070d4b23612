/*
 * Terms response entry; RegisterViewModel saves link and manual into Settings.Data.
 */
namespace Core.Dto
{
	// ReSharper disable InconsistentNaming
	public class TermsRequestDto
	{
		public string link { get; set; }
		public string manual { get; set; }
		public string cover_link { get; set; }
	}
}
