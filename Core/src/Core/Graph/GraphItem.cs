/*
 * Plain data for one graph entry: its values and label.
 */
namespace Core.Graph
{
	public class GraphItem
	{
		public int Value { get; set; }
		public int ValueOpen { get; set; }
		public int ValueClose { get; set; }
		public string Label { get; set; }
	}
}
