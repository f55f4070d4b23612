/*
 * Loads a key-to-text table for a locale from a text file embedded in the assembly that called
 * FromResource. If that file is missing it falls back to English, and then to an empty table.
 * Looking up a missing key returns the key itself.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Ralrarex.Core.Lang
{
    /// <summary>
    /// A text table read from the calling assembly's embedded file "Lang/&lt;short name&gt;.txt"
    /// (lines "key = text"); a locale with no file reads the English one.
    /// </summary>
    public class Language
    {
        private readonly Dictionary<string, string> _texts;

        private Language(Locale locale, Dictionary<string, string> texts)
        {
            Locale = locale;
            _texts = texts;
        }

        public Locale Locale { get; }

        /// <summary>
        /// A key with no text gives the key itself.
        /// </summary>
        public string this[string key] => _texts.TryGetValue(key, out var text) ? text : key;

        /// <summary>
        /// NoInlining keeps FromResource a real call, so GetCallingAssembly names the caller's
        /// assembly and not the one the method could be inlined into.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Language FromResource(Locale locale)
        {
            var assembly = Assembly.GetCallingAssembly();
            var texts = Read(assembly, locale) ?? Read(assembly, Locale.English) ?? new Dictionary<string, string>();
            return new Language(locale, texts);
        }

        private static Dictionary<string, string> Read(Assembly assembly, Locale locale)
        {
            // A resource matches by its suffix, for example ".Lang.it.txt" for Italian, and the
            // first match wins.
            var name = assembly.GetManifestResourceNames().FirstOrDefault(x => x.EndsWith($".Lang.{locale.ShortName}.txt"));
            if (name == null)
                return null;

            var texts = new Dictionary<string, string>();
            using (var reader = new StreamReader(assembly.GetManifestResourceStream(name)))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    var separator = line.IndexOf('=');
                    // Skips lines with no '=', lines that start with '=', and lines that start
                    // with '#' after any spaces.
                    if (separator <= 0 || line.TrimStart().StartsWith("#"))
                        continue;
                    // A later line with the same key overwrites the earlier one. For example,
                    // "title = Hi\nthere" gives the key "title" and a text with a real line break.
                    texts[line.Substring(0, separator).Trim()] = line.Substring(separator + 1).Trim().Replace("\\n", "\n");
                }
            }
            return texts;
        }
    }
}
