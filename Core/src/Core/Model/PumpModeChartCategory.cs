/*
 * Pump mode categories for charts, with None as the zero default.
 */
namespace CORE.Model
{
    public enum PumpModeChartCategory
    {
        None = 0,
        Automatic = 1,
        Constant = 2,
        MinMax = 3,
        Proportional = 4
    }
}
