// Replacement of the I18NPortable package (not served): I18N.Current loads the text files embedded
// in the assembly given to Init (resources named "*.Locales.<locale>.txt", lines "key = value")
// and "key".Translate() looks the key up in the current locale.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace I18NPortable
{
    public interface II18N
    {
        /// <summary>
        /// The locale whose texts are in use; setting a locale with no file loads the fallback.
        /// </summary>
        string Locale { get; set; }

        II18N SetNotFoundSymbol(string symbol);

        II18N SetFallbackLocale(string locale);

        II18N SetThrowWhenKeyNotFound(bool enabled);

        II18N Init(Assembly hostAssembly);

        string Translate(string key);
    }

    public class I18N : II18N
    {
        const string LocalesPart = ".Locales.";
        const string FileEnding = ".txt";

        public static II18N Current { get; } = new I18N();

        readonly object _gate = new object();
        Assembly _assembly;
        /// <summary>
        /// Resource name of each locale's file, by locale.
        /// </summary>
        Dictionary<string, string> _files = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        Dictionary<string, string> _texts = new Dictionary<string, string>();
        string _locale;
        string _notFoundSymbol = "?";
        string _fallbackLocale;
        bool _throwWhenKeyNotFound;

        public string Locale
        {
            get => _locale;
            set
            {
                lock (_gate)
                {
                    if (_assembly == null)
                        throw new InvalidOperationException("I18N: call Init before setting the locale");

                    var locale = _files.ContainsKey(value ?? string.Empty) ? value : _fallbackLocale;
                    if (locale == null || !_files.ContainsKey(locale))
                        throw new KeyNotFoundException($"I18N: no text file for locale '{value}' nor for the fallback '{_fallbackLocale}'");

                    _texts = Load(_files[locale]);
                    _locale = locale;
                }
            }
        }

        public II18N SetNotFoundSymbol(string symbol)
        {
            _notFoundSymbol = symbol ?? string.Empty;
            return this;
        }

        public II18N SetFallbackLocale(string locale)
        {
            _fallbackLocale = locale;
            return this;
        }

        public II18N SetThrowWhenKeyNotFound(bool enabled)
        {
            _throwWhenKeyNotFound = enabled;
            return this;
        }

        /// <summary>
        /// Finds the locale files among the assembly's embedded resources and loads the fallback
        /// locale until another one is set.
        /// </summary>
        public II18N Init(Assembly hostAssembly)
        {
            lock (_gate)
            {
                _assembly = hostAssembly;
                _files = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                foreach (var name in hostAssembly.GetManifestResourceNames())
                {
                    var start = name.LastIndexOf(LocalesPart, StringComparison.Ordinal);
                    if (start < 0 || !name.EndsWith(FileEnding, StringComparison.OrdinalIgnoreCase))
                        continue;
                    start += LocalesPart.Length;
                    var locale = name.Substring(start, name.Length - FileEnding.Length - start);
                    if (locale.Length > 0)
                        _files[locale] = name;
                }

                _texts = new Dictionary<string, string>();
                _locale = null;
                if (_fallbackLocale != null && _files.ContainsKey(_fallbackLocale))
                {
                    _texts = Load(_files[_fallbackLocale]);
                    _locale = _fallbackLocale;
                }
            }

            return this;
        }

        public string Translate(string key)
        {
            var texts = _texts;
            if (key != null && texts.TryGetValue(key, out var text))
                return text;
            if (_throwWhenKeyNotFound)
                throw new KeyNotFoundException($"I18N: key '{key}' not found in locale '{_locale}'");
            return _notFoundSymbol + key;
        }

        /// <summary>
        /// Lines are "key = value"; blank lines and lines starting with # are skipped, and "\n"
        /// written in a value becomes a line break. A later line wins over an earlier one.
        /// </summary>
        Dictionary<string, string> Load(string resourceName)
        {
            var texts = new Dictionary<string, string>();
            using (var stream = _assembly.GetManifestResourceStream(resourceName))
            using (var reader = new StreamReader(stream))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    var trimmed = line.Trim();
                    if (trimmed.Length == 0 || trimmed.StartsWith("#"))
                        continue;
                    var equals = trimmed.IndexOf('=');
                    if (equals <= 0)
                        continue;
                    var key = trimmed.Substring(0, equals).Trim();
                    texts[key] = trimmed.Substring(equals + 1).Trim().Replace("\\n", "\n");
                }
            }
            return texts;
        }
    }

    public static class Extensions
    {
        public static string Translate(this string key) => I18N.Current.Translate(key);
    }
}
