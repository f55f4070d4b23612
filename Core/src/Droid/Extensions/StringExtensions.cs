using System.Text.RegularExpressions;
using Android.Text;
using Java.Lang;

namespace Droid.Extensions
{
    public static class StringExtensions
    {
        /// <summary>
        /// The HTML text as the view shows it (links, markup).
        /// </summary>
        public static ICharSequence Formatted(this string html) => Html.FromHtml(html);

        /// <summary>
        /// A unit label with the digits after a letter raised, "m3/h" shown as m³/h.
        /// </summary>
        public static ICharSequence Sup_NR(this string text) => Formatted(Regex.Replace(text, "(?<=[a-zA-Z])([0-9])", "<sup>$1</sup>"));
    }
}
