using System.Globalization;

namespace CoreBluetooth.Extensions
{
    public static class IntExtensions
    {
        /// <summary>
        /// Zero-padded on the left to length digits, e.g. 16.StringFormated(5) gives "00016".
        /// </summary>
        public static string StringFormated(this int value, int length)
        {
            return value.ToString("D" + length, CultureInfo.InvariantCulture);
        }
    }

    public static class StringExtensions
    {
        /// <summary>
        /// Cut or padded with spaces on the right to exactly length characters; null counts as "".
        /// </summary>
        public static string StringFormated(this string value, int length)
        {
            value = value ?? "";
            return value.Length > length ? value.Substring(0, length) : value.PadRight(length);
        }

        /// <summary>
        /// Drops the NUL characters that pad a fixed-size device string; null stays null.
        /// </summary>
        public static string TrimNull(this string value)
        {
            return value?.Trim('\0');
        }
    }
}
