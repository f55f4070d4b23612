namespace Core.Dto
{
	// ReSharper disable once InconsistentNaming
	public class HelplineDto
	{
		/// <summary>
		/// Snake_case names match the service fields, so do not rename them.
		/// </summary>
		public int helpline_id { get; set; }
		public string phone_number { get; set; }
	}
}
