using System.Collections.Generic;

namespace Core.Dto
{
	// ReSharper disable once InconsistentNaming
	public class InterventionDto
	{
		// ReSharper disable once InconsistentNaming
		public string code { get; set; }

		// ReSharper disable once CollectionNeverUpdated.Global
		public List<InterventionItemDto> interventions { get; set; }
	}

	// ReSharper disable once InconsistentNaming
	public class InterventionItemDto
	{
		// ReSharper disable once InconsistentNaming
		public int intervention_id { get; set; }

		// ReSharper disable once InconsistentNaming
		public string name_parts { get; set; }

		// ReSharper disable once InconsistentNaming
		public string service_name { get; set; }

		/// <summary>
		/// Items sit under the code of the parent InterventionDto; notes, like the other fields, is
		/// taken as sent.
		/// </summary>
		public string notes { get; set; }

		// ReSharper disable once InconsistentNaming
		public int created_at { get; set; }
	}
}
