/*
 * RegisterInterventionPartsDto pairs a part_id with a name; RegisterInterventionDto describes one
 * intervention by part, code, name_number, long date, service name and notes.
 */
namespace Core.Dto
{
	// ReSharper disable InconsistentNaming
	public class RegisterInterventionPartsDto
	{
		public int part_id { get; set; }
		public string name { get; set; }
	}

	public class RegisterInterventionDto
	{
		public int part_id { get; set; }
		public string part_name { get; set; }
		public string code { get; set; }
		public string name_number { get; set; }
		public long date { get; set; }
		public string service_name { get; set; }
		public string notes { get; set; }
	}
}
