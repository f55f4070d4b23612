/*
 * Fixes the set of languages at five: the private constructor allows no other instances, so two
 * equal locales are the same object. ShortName names the language file.
 */
namespace Ralrarex.Core.Lang
{
    public sealed class Locale
    {
        public static readonly Locale Italian = new Locale("it");
        public static readonly Locale English = new Locale("en");
        public static readonly Locale Spanish = new Locale("es");
        public static readonly Locale French = new Locale("fr");
        public static readonly Locale German = new Locale("de");

        private Locale(string shortName)
        {
            ShortName = shortName;
        }

        public string ShortName { get; }
    }
}
