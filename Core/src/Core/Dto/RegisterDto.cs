/*
 * Registration payload that RegisterViewModel.Register maps from RegisterModel; its email, pin and
 * sound are reused there for the offline login record.
 */
namespace Core.Dto
{
	// ReSharper disable InconsistentNaming
	public class RegisterDto
	{
		public string company_name { get; set; }
		public string street { get; set; }
		public string cap { get; set; }
		public string city { get; set; }
		public string nation { get; set; }
		public string vta { get; set; }
		public string phone { get; set; }
		public string email { get; set; }
		public string pin { get; set; }
		public string pin_confirmation { get; set; }
		public int sound { get; set; }
		public int terms_and_cond { get; set; }
	}
}
