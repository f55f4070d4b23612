/*
 * Shared constants: a date-time text format and chart series label sets.
 */
namespace CORE
{
    public static class Utils
    {
        /// <summary>
        /// Two spaces separate the date and the 24-hour time.
        /// </summary>
        public const string DateTimeFormat = "dd/MM/yy  HH:mm";

        public static class Chart
        {
            public static string[] Constant = new string[] { "C1", "C2", "C3", "C4", "C5", "C6", "C7", "C8", "C9" };
            public static string[] Proportional = new string[] { "P1", "P2", "P3", "P4", "P5", "P6", "P7", "P8", "P9" };
        }
    }
}
