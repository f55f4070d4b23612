/*
 * Ties a truck to a manual link; Path is recomputed from Link on every read.
 */
using Core.Extensions;

namespace Core.Model
{
	public class ManualModel
	{
		public TruckModel Truck { get; set; }
		public string Link { get; set; }
		public string Path => Link.ToPath();

		public bool IsDownloaded { get; set; }
	}
}
