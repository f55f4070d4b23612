namespace Core.Dto
{
	// ReSharper disable InconsistentNaming
	public class NewOrderDto
	{
		// ReSharper disable once InconsistentNaming
		public string cover_code { get; set; }

		/// <summary>
		/// date is a long here, unlike the int dates in ActionsDto, and no value is converted
		/// between them.
		/// </summary>
		public long date { get; set; }

		// ReSharper disable once InconsistentNaming
		public string name_number { get; set; }

		// ReSharper disable once InconsistentNaming
		public string part_id { get; set; }

		// ReSharper disable once InconsistentNaming
		public string part_name { get; set; }

		public string description { get; set; }
	}
}
