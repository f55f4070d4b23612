/*
 * Data holder for one assistance center: an integer center_id plus string title, address, city,
 * phone, description, position, email and reference.
 */
namespace Core.Dto
{
	// ReSharper disable once InconsistentNaming
	public class AssistanceCentersDto
	{
		public int center_id { get; set; }
		public string title { get; set; }
		public string address { get; set; }
		public string city { get; set; }
		public string phone { get; set; }
		public string description { get; set; }
		public string position { get; set; }
		public string email { get; set; }
		public string reference { get; set; }
	}
}
