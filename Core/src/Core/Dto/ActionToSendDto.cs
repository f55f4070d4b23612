/*
 * Action record with a cover name, code, name_number, integer action and integer date.
 */
namespace Core.Dto
{
	// ReSharper disable once InconsistentNaming
	public class ActionToSendDto
	{
		public string cover_name { get; set; }
		public string code { get; set; }
		public string name_number { get; set; }
		public int action { get; set; }
		public int date { get; set; }
	}
}
