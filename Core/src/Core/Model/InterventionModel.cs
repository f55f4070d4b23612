/*
 * Groups interventions by truck: InterventionModel holds a list of InterventionForTruck, each with
 * a code, a name and its own list of Intervention entries carrying a DateTime, parts, service name
 * and notes.
 */
using System.Collections.Generic;

namespace Core.Model
{
	public class InterventionModel
	{
		public IList<InterventionForTruck> Interventions { get; set; }
	}

	public class InterventionForTruck
	{
		public string Code { get; set; }
		public string Name { get; set; }
		public IList<Intervention> Interventions { get; set; }
	}

	public class Intervention
	{
		// ReSharper disable once InconsistentNaming
		public int Id { get; set; }

		public System.DateTime Date { get; set; }
		public string Parts { get; set; }
		public string ServiceName { get; set; }
		public string Notes { get; set; }
	}
}
