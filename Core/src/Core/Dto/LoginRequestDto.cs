/*
 * Holds one login result entry: a token and its user record. LoginViewModel reads the token from
 * the first entry into AppService.Token, then maps that whole entry to LoginModel.
 */
namespace Core.Dto
{
	// ReSharper disable InconsistentNaming
	public class LoginRequestDto
	{
		public string token { get; set; }
		public UserDto user { get; set; }
	}

	public class UserDto
	{
		public int id { get; set; }
		public string email { get; set; }
		public string first_name { get; set; }
		public string last_name { get; set; }
		public string company_name { get; set; }
		public string street { get; set; }
		public string cap { get; set; }
		public string city { get; set; }
		public string nation { get; set; }
		public string vta { get; set; }
		public string phone { get; set; }
		public string pin { get; set; }
		/// <summary>
		/// language_id and deleted_at are typed object, so they take any value shape, including
		/// null; terms_and_cond, status and sound are plain ints.
		/// </summary>
		public object language_id { get; set; }
		public int status { get; set; }
		public int terms_and_cond { get; set; }
		public int sound { get; set; }
		public string created_at { get; set; }
		public string updated_at { get; set; }
		public object deleted_at { get; set; }
	}
}
