/*
 * Defines a fixed palette of colors as static get-only properties, grouped into text and
 * validation colors, three-stop gradients and chart colors. Each value is built once from red,
 * green and blue components when the class is first used, and it cannot be reassigned.
 */
using System.Drawing;

namespace CORE
{
    public static class Colors
    {
        /// <summary>
        /// FromArgb with three arguments sets alpha to 255, so every color here is fully opaque.
        /// </summary>
        public static Color Text { get; } = Color.FromArgb(61, 61, 61);
        public static Color Hint { get; } = Color.FromArgb(158, 158, 158);
        public static Color Background { get; } = Color.FromArgb(255, 255, 255);
        public static Color Green { get; } = Color.FromArgb(140, 198, 63);

        public static Color Gray { get; } = Color.FromArgb(110, 109, 115);
        public static Color InvalidColor { get; } = Color.FromArgb(255, 54, 2);
        public static Color ValidColor { get; } = Color.FromArgb(94, 93, 99);

        // Gradients
        public static Color BlueGradientStart { get; } = Color.FromArgb(0, 90, 163);
        /// <summary>
        /// Each gradient has start, center and end stops, and the center is not the midpoint: blue
        /// start green 90 and end green 156 average 123, while the center uses 125.
        /// </summary>
        public static Color BlueGradientCenter { get; } = Color.FromArgb(41, 125, 221);
        public static Color BlueGradientEnd { get; } = Color.FromArgb(0, 156, 250);

        public static Color OrangeGradientStart { get; } = Color.FromArgb(254, 50, 1);
        public static Color OrangeGradientCenter { get; } = Color.FromArgb(254, 56, 3);
        public static Color OrangeGradientEnd { get; } = Color.FromArgb(243, 135, 23);

        public static Color GreenGradientStart { get; } = Color.FromArgb(52, 165, 57);
        public static Color GreenGradientCenter { get; } = Color.FromArgb(89, 174, 52);
        public static Color GreenGradientEnd { get; } = Color.FromArgb(109, 180, 49);

        public static Color PurpleGradientStart { get; } = Color.FromArgb(107, 0, 166);
        public static Color PurpleGradientCenter { get; } = Color.FromArgb(147, 0, 125);
        public static Color PurpleGradientEnd { get; } = Color.FromArgb(186, 0, 90);

        // Charts
        public static Color ChartAxisLabel { get; } = Color.FromArgb(97, 97, 97);
        public static Color GeneralBlue { get; } = Color.FromArgb(0, 97, 135);

        /// <summary>
        /// These chart-area colors are separate values from the gradient stops, so editing a
        /// gradient leaves them unchanged.
        /// </summary>
        public static Color BlueChartArea { get; } = Color.FromArgb(0, 123, 206);
        public static Color OrangeChartArea { get; } = Color.FromArgb(250, 91, 12);
    }
}
