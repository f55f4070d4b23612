/*
 * A chart point with an X value and a Y range; the two-argument constructor sets only MaxY, so
 * MinY stays 0.
 */
namespace CORE.Model
{
	public class DataChart
	{
		public DataChart(double x, double maxY, double minY)
		{
			X = x;
			MaxY = maxY;
			MinY = minY;
		}

		public DataChart(double x, double Y)
		{
			X = x;
			MaxY = Y;
		}

		public double X { get; set; }
		public double MaxY { get; set; }
		public double MinY { get; set; }
	}
}
