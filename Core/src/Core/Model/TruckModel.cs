/*
 * Truck record keyed by a device Guid, with cover name, code, name and a Skip flag.
 */
using System;

namespace Core.Model
{
	public class TruckModel
	{
		public Guid Device { get; set; }
		public string CoverName { get; set; }
		public string Code { get; set; }
		public string Name { get; set; }
		public bool Skip { get; set; }
	}
}
