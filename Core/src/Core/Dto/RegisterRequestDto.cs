/*
 * Registration result entry; RegisterViewModel maps only the first element of the returned list to
 * RegisterRequestModel.
 */
namespace Core.Dto
{
	// ReSharper disable InconsistentNaming
	public class RegisterRequestDto
	{
		public int user_id { get; set; }
		public string email { get; set; }
		public string company_name { get; set; }
		public string address { get; set; }
		public string vta { get; set; }
		public string phone { get; set; }
		public string pin { get; set; }
	}
}
