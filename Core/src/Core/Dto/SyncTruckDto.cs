namespace Core.Dto
{
	// ReSharper disable once InconsistentNaming
	public class TruckDto
	{
		// ReSharper disable once InconsistentNaming
		public string cover_name { get; set; }

		// ReSharper disable once InconsistentNaming
		public string code { get; set; }

		// ReSharper disable once InconsistentNaming
		public string name_number { get; set; }

		// ReSharper disable once InconsistentNaming
		public string guid { get; set; }
	}

	// ReSharper disable once InconsistentNaming
	public class DeleteTruckDto
	{
		// ReSharper disable once InconsistentNaming
		public string code { get; set; }
	}
}
