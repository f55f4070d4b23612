namespace Core.Dto
{
	// ReSharper disable InconsistentNaming
	public class LoginDto
	{
		/// <summary>
		/// Login request body; the pin travels as a string, exactly as entered.
		/// </summary>
		public string email { get; set; }
		public string pin { get; set; }
	}
}
