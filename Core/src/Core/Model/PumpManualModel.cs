/*
 * Holds one manual entry: its pump model, its language and the link Converter builds.
 */
using CORE.Language;

namespace CORE.Model
{
	public class ManualModel
	{
		public EModel Model { get; set; }

		public THome.Lang Language { get; set; }

		public string Link { get; set; }
	}
}
