/*
 * Picks the UI locale from the stored language setting, or from the device culture when the
 * setting is Lang.N, and applies it to I18NPortable. Init configures the translator and must run
 * before Strings is read. Refresh reapplies the locale after the setting changes, then signals
 * WhenLanguageChange so open screens can read their texts again.
 */
using CORE;
using CORE.Storage;
using CORE.ViewModels;
using I18NPortable;
using System;
using System.Globalization;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using static CORE.THome;

namespace CORE.Language
{
    public static class LanguageManager
    {
        /// <summary>
        /// A BehaviorSubject seeded with a value, so each new subscriber gets one emission at once
        /// and can fill in its texts on subscribe, then one more per Refresh.
        /// </summary>
        static readonly BehaviorSubject<Unit> _languageChange = new BehaviorSubject<Unit>(Unit.Default);
        public static IObservable<Unit> WhenLanguageChange => _languageChange.AsObservable();

        public static I18NPortable.II18N Strings => I18NPortable.I18N.Current;

        /// <summary>
        ///  Return current locale as string
        /// </summary>
        public static string SelectedLocaleString
        {
            get
            {
                var locale=Settings.CurrentLanguage;
                // For example, with Lang.N stored and a Czech device culture,
                // TwoLetterISOLanguageName gives "cs", GetLangFromString maps it to Lang.CZ, and
                // the switch below returns "cz".
                if (locale == THome.Lang.N)
                {
                    string curLocale = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
                    locale = curLocale.GetLangFromString();
                }
                switch (locale)
                {
                    case Lang.EN: return "en";
                    case Lang.IT: return "it";
                    case Lang.DE: return "de";
                    case Lang.PL: return "pl";
                    case Lang.CZ: return "cz";
                    case Lang.FR: return "fr";
                    case Lang.ES: return "es";
                    default: return "en";
                }             
            }
        }

        public static void Init()
        {
            // Missing keys are marked with "$" rather than throwing, and lookups fall back to
            // "en"; resources are loaded from the assembly holding BaseViewModel.
            I18N.Current
                .SetNotFoundSymbol("$")
                .SetFallbackLocale("en")
                .SetThrowWhenKeyNotFound(false)
                .Init(typeof(Core.ViewModels.BaseViewModel).Assembly);
            Strings.Locale = SelectedLocaleString;
        }

        public static void Refresh()
        {
            // The locale is set before the emission so that subscribers reacting to it read
            // strings in the new language.
            Strings.Locale = SelectedLocaleString;
            _languageChange.OnNext(Unit.Default); // Emmit notifiaction for screen that subscribing to language change
        }

        /// <summary>
        /// Any code not listed, null included, ends in Lang.EN; both "cz" and "cs" give Lang.CZ.
        /// </summary>
        public static Lang GetLangFromString(this string locale)
        {
            switch (locale)
            {
                case "it": return Lang.IT;
                case "en": return Lang.EN;
                case "es": return Lang.ES;
                case "fr": return Lang.FR;
                case "de": return Lang.DE;
                case "pl": return Lang.PL;
                case "cz": return Lang.CZ;
                case "cs": return Lang.CZ;
                default: return Lang.EN;
            }
        }
    }
}
