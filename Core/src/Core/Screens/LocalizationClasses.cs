/*
 * Holds the app's interface language and serves every on-screen string from it. LanguageManager
 * loads the choice lazily, from a cache file or else from the device UI language. It then sets the
 * thread culture and the resource Language object that all lookups use. The T-prefixed classes are
 * flat groups of text properties, and each read goes through SelectedLanguage, so the first read
 * anywhere may trigger the load. ChangeLanguage is the only public way to switch: it updates both
 * fields, saves the enum and pushes the new value to WhenLocale subscribers. GetSelectedLang turns
 * the current locale into a Constants.Languages entry plus its index.
 */
using System;
using System.Globalization;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using Ralrarex.Core.Lang;
using Core.Storage;
using static Core.Screens.LanguageManager;
using static Core.Screens.TGeneral;
using Language = Ralrarex.Core.Lang.Language;

namespace Core.Screens
{
    /// <summary>
    /// Keeps the interface language, saving the choice to its own cache file and notifying
    /// subscribers on change.
    /// </summary>
    public static class LanguageManager
    {
        #region private stuffs

        /// <summary>
        /// A plain Subject: subscribers get only changes made after they subscribe, with no replay
        /// of the current language.
        /// </summary>
        private static readonly Subject<Langs> _subjectLocale = new Subject<Langs>();
        /// <summary>
        /// None means "not loaded yet"; the first read of SelectedLang or SelectedLanguage loads
        /// it.
        /// </summary>
        private static Langs _selectedlang = Langs.None;
        /// <summary>
        /// Holds the resource-backed texts for the current language, which the T-classes index by
        /// key. It stays null until the first load, and only SetLang writes it.
        /// </summary>
        private static Language _selectedLanguage = null;

        /// <summary>
        /// Shape of the saved cache entry. Cache names its file after the type name, so this choice
        /// lives in a file called LangData under the cache path.
        /// </summary>
        private class LangData
        {
            public Langs Lang { get; set; }
        }

        /// <summary>
        /// Member names double as culture names in SetLang, so renaming one changes which culture
        /// is created. The serializer here adds no string-enum converter, so saved files hold the
        /// member's number, and reordering members changes what old files mean. A new language
        /// needs a case in GetLangs, SetLang and GetSelectedLang.
        /// </summary>
        public enum Langs
        {
            None,
            It,
            En,
            Es,
            Fr,
            De
        }

        /// <summary>
        /// With no saved choice the device UI language decides, and unsupported ones become En; a
        /// saved None also becomes En. Nothing is written here, so detection repeats until
        /// ChangeLanguage saves.
        /// </summary>
        private static void GetLangData()
        {
            // Null when the file is missing. A corrupt file throws here, and the exception leaves
            // through whichever getter started the load.
            var langData = Cache<LangData>.LoadFromCache();

            if (langData == null)
            {
                // The culture name trimmed to its language, for example it-IT gives "it", which
                // GetLangs then matches.
                var curLocale = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
                _selectedlang = GetLangs(curLocale);
            }
            else
            {
                _selectedlang = langData.Lang == Langs.None ? Langs.En : langData.Lang;
            }

            // Runs on both paths, so the thread culture and _selectedLanguage always match the
            // value just chosen.
            SetLang();
        }

        private static void SaveLangData()
        {
            // The stored object carries only the enum, for example Langs.Fr is saved as
            // {"Lang":4}.
            Cache<LangData>.WriteToCache(new LangData() { Lang = _selectedlang });
        }

        #endregion

        /// <summary>
        /// Use SelectedLang for the current value; this emits only later changes.
        /// </summary>
        public static IObservable<Langs> WhenLocale => _subjectLocale.AsObservable();

        public static Langs SelectedLang
        {
            get
            {
                // GetLangData never leaves the field at None, because GetLangs and the saved-value
                // branch both fall back to En, so this load normally runs once.
                if (_selectedlang == Langs.None)
                {
                    GetLangData();
                }

                return _selectedlang;
            }
        }

        public static Language SelectedLanguage
        {
            get
            {
                // Both getters share one loader, so reading either one first fills both fields.
                // Later reads return the stored objects without touching the file.
                if (_selectedLanguage == null)
                {
                    GetLangData();
                }

                return _selectedLanguage;
            }
        }

        /// <summary>
        /// Reading this also goes through the lazy load, so it works before any explicit language
        /// setup.
        /// </summary>
        public static string SelectedLanguageShortName => LanguageManager.SelectedLanguage.Locale.ShortName;

        /// <summary>
        /// Index follows the layout of Constants.Languages: 0 It, 1 En, 2 Es, 3 Fr, 4 De; any other
        /// locale maps to 1. Returns (null, -1) when CountryCodes is empty; Languages itself needs
        /// at least five entries.
        /// </summary>
        public static (Core.Model.Language, int) GetSelectedLang()
        {
            // With no country codes the method stops before reading the locale or Languages,
            // returning index -1 with a null item.
            if (Constants.CountryCodes.Count == 0)
            {
                return (null, -1);
            }

            // Every branch below assigns both m and index, so this starting 0 is always
            // overwritten.
            var index = 0;
            Core.Model.LanguageModel m;
            
            // The checks run in a fixed order against the loaded Locale. English and any other
            // locale fall through to the last branch, so an En selection yields Languages[1] and
            // index 1.
            if (LanguageManager.SelectedLanguage.Locale == Locale.Italian)
            {
                m = Constants.Languages[0];
                index = 0;
            }
            else if (LanguageManager.SelectedLanguage.Locale == Locale.Spanish)
            {
                m = Constants.Languages[2];
                index = 2;
            }
            else if (LanguageManager.SelectedLanguage.Locale == Locale.French)
            {
                m = Constants.Languages[3];
                index = 3;
            }
            else if (LanguageManager.SelectedLanguage.Locale == Locale.German)
            {
                m = Constants.Languages[4];
                index = 4;
            }
            else
            {
                m = Constants.Languages[1];
                index = 1;
            }

            // Wraps the chosen model for display: flag, name and short code become the item's
            // labels, and Data keeps the model itself.
            return (new Core.Model.Language
            {
                FlagName = m.Flag,
                Label = m.Name,
                SubLabel = m.Short,
                Data = m
            }, index);
        }

        /// <summary>
        /// Order matters: culture and resources are switched before saving and notifying, so
        /// subscribers read the new texts. Reselecting the current language does nothing.
        /// </summary>
        public static void ChangeLanguage(Langs lang)
        {
            // Compares with the raw field, so a call before any load still compares against None.
            if (lang == _selectedlang) return;

            // Assigned before SetLang because SetLang reads this field to build the culture and
            // pick the resources.
            _selectedlang = lang;
            SetLang();

            // Saving comes after the switch, so if the cache write throws, the language has
            // already changed in memory but no notification is sent.
            SaveLangData();

            // A Subject delivers to its subscribers synchronously on this thread, after this
            // thread's culture has already been set.
            _subjectLocale.OnNext(lang);
        }

        /// <summary>
        /// Expects a two-letter lower-case ISO code; anything else, for example "pt", gives En.
        /// </summary>
        private static Langs GetLangs(string locale)
        {
            // Matching is ordinal and case-sensitive, so "IT" or "en-US" fall to the default
            // branch and give En.
            switch (locale)
            {
                case "it":
                    return Langs.It;
                case "en":
                    return Langs.En;
                case "es":
                    return Langs.Es;
                case "fr":
                    return Langs.Fr;
                case "de":
                    return Langs.De;
                default:
                    return Langs.En;
            }
        }

        /// <summary>
        /// Builds the culture from the enum name, for example Langs.Fr gives "Fr"; culture names
        /// are case-insensitive, so this is French. Only the calling thread's culture changes.
        /// </summary>
        private static void SetLang()
        {
            // Expects _selectedlang to name a real culture, as the five language members do: It,
            // En, Es, Fr and De become Italian, English, Spanish, French and German.
            var ci = new CultureInfo(_selectedlang.ToString());
            // CurrentCulture drives number and date formatting, while CurrentUICulture drives
            // culture-aware resource lookups. Setting both keeps them in agreement.
            Thread.CurrentThread.CurrentCulture = ci;
            Thread.CurrentThread.CurrentUICulture = ci;

            // None matches no case, so _selectedLanguage keeps its previous value.
            switch (_selectedlang)
            {
                // Each Locale here must match the one GetSelectedLang compares against, or that
                // method falls back to the English entry and index 1.
                case Langs.It:
                    _selectedLanguage = Language.FromResource(Locale.Italian);
                    break;

                case Langs.En:
                    _selectedLanguage = Language.FromResource(Locale.English);
                    break;

                case Langs.Es:
                    _selectedLanguage = Language.FromResource(Locale.Spanish);
                    break;

                case Langs.Fr:
                    _selectedLanguage = Language.FromResource(Locale.French);
                    break;

                case Langs.De:
                    _selectedLanguage = Language.FromResource(Locale.German);
                    break;
            }
        }
    }

    /// <summary>
    /// Each property looks up the string on every read, so the text follows language changes
    /// without being cached.
    /// </summary>
    public static class TGeneral
    {
        /// <summary>
        /// Reading any of these before a language is loaded triggers the same lazy load as
        /// SelectedLanguage, including a possible cache file read and culture switch.
        /// </summary>
        public static string Yes => LanguageManager.SelectedLanguage["general_yes"];
        public static string No => LanguageManager.SelectedLanguage["general_no"];
        public static string Ok => LanguageManager.SelectedLanguage["general_ok"];
        public static string Cancel => LanguageManager.SelectedLanguage["general_cancel"];
        public static string Close => LanguageManager.SelectedLanguage["general_close"];
        public static string Skip => LanguageManager.SelectedLanguage["general_skip"];
        public static string Manual => LanguageManager.SelectedLanguage["general_manual"];
        public static string Enable => LanguageManager.SelectedLanguage["general_enable"];
        public static string Disable => LanguageManager.SelectedLanguage["general_disable"];
        public static string Done => LanguageManager.SelectedLanguage["general_done"];
        public static string Send => LanguageManager.SelectedLanguage["general_send"];
        public static string Save => LanguageManager.SelectedLanguage["general_save"];
        public static string Saved => LanguageManager.SelectedLanguage["general_saved"];
        public static string Attention => LanguageManager.SelectedLanguage["general_attention"];
        public static string ChooseDate => LanguageManager.SelectedLanguage["general_choose_date"];
        public static string NotConnected => LanguageManager.SelectedLanguage["general_not_connected"];
        public static string YouNeedToBeConnected => LanguageManager.SelectedLanguage["general_you_need_to_be_connected"];
        public static string YouNeedToBeConnectedToBle => LanguageManager.SelectedLanguage["general_you_need_to_be_connected_to_ble"];
        public static string NoNet => LanguageManager.SelectedLanguage["general_no_net"];
        public static string GeneralError => LanguageManager.SelectedLanguage["general_error"];
        public static string RequiredField => LanguageManager.SelectedLanguage["general_field_required"];
        public static string InvalidEmail => LanguageManager.SelectedLanguage["general_invalid_email"];
        public static string OpenWith => LanguageManager.SelectedLanguage["general_open_with"];
        public static string CouldntOpenPdf => LanguageManager.SelectedLanguage["general_couldnt_open_pdf"];
        public static string CouldntOpenUrl => LanguageManager.SelectedLanguage["general_couldnt_open_url"];
        public static string Bluetooth => LanguageManager.SelectedLanguage["general_bluetooth"];
        public static string PermissionsMsg => LanguageManager.SelectedLanguage["general_bt_permission"];
        public static string Warning => LanguageManager.SelectedLanguage["general_warning"];
        public static string PermissionsErr => LanguageManager.SelectedLanguage["general_bt_permission_err"];
    }
    
    public static class TLogin
    {
        public static string Title => LanguageManager.SelectedLanguage["login_title"];
        /// <summary>
        /// The format argument fills the placeholder in the resource text, so every language's
        /// entry must contain {0}.
        /// </summary>
        public static string SubTitle => string.Format(LanguageManager.SelectedLanguage["login_sub_title"], Constants.LineSeparator);
        /// <summary>
        /// Reads the register_email key, so the login and registration email labels always show the
        /// same text.
        /// </summary>
        public static string Email => LanguageManager.SelectedLanguage["register_email"];
        public static string Pin => LanguageManager.SelectedLanguage["login_pin"];
        public static string Login => LanguageManager.SelectedLanguage["login_login"];
        public static string Forgot => LanguageManager.SelectedLanguage["login_forgot"];
        public static string Register => LanguageManager.SelectedLanguage["login_register"];
        public static string TermsAndCond => LanguageManager.SelectedLanguage["login_terms"];
        public static string TermsAndCondRequired => LanguageManager.SelectedLanguage["login_terms_required"];
        public static string RememberMe => LanguageManager.SelectedLanguage["login_remember"];
        public static string WrongPin => LanguageManager.SelectedLanguage["login_wrong_pin"];
    }
    
    public static class TRegister
    {
        public static string Title1 => LanguageManager.SelectedLanguage["register_title1"];
        public static string Company => LanguageManager.SelectedLanguage["register_company"];
        public static string Street => LanguageManager.SelectedLanguage["register_street"];
        public static string Cap => LanguageManager.SelectedLanguage["register_cap"];
        public static string City => LanguageManager.SelectedLanguage["register_city"];
        public static string Nation => LanguageManager.SelectedLanguage["register_nation"];
        public static string VTA => LanguageManager.SelectedLanguage["register_vta"];
        public static string Phone => LanguageManager.SelectedLanguage["register_phone"];
        /// <summary>
        /// Same key as TLogin.Email, so changing that resource entry changes both screens.
        /// </summary>
        public static string Email => LanguageManager.SelectedLanguage["register_email"];
        public static string Next => LanguageManager.SelectedLanguage["register_next"];
        public static string Title2 => LanguageManager.SelectedLanguage["register_title2"];
        public static string Pin => LanguageManager.SelectedLanguage["register_pin"];
        public static string VPin => LanguageManager.SelectedLanguage["register_v_pin"];
        public static string TC => LanguageManager.SelectedLanguage["register_t_c"];
        public static string Privacy1 => LanguageManager.SelectedLanguage["register_privacy1"];
        public static string Privacy1U => LanguageManager.SelectedLanguage["register_privacy1_u"];
        public static string Privacy2 => LanguageManager.SelectedLanguage["register_privacy2"];
        public static string Privacy2U => LanguageManager.SelectedLanguage["register_privacy2_u"];
        public static string Privacy3 => LanguageManager.SelectedLanguage["register_privacy3"];
        public static string Privacy3U => LanguageManager.SelectedLanguage["register_privacy3_u"];
        public static string Privacy4 => LanguageManager.SelectedLanguage["register_privacy4"];
        public static string Privacy4U => LanguageManager.SelectedLanguage["register_privacy4_u"];
        public static string Register => LanguageManager.SelectedLanguage["register_register"];
        /// <summary>
        /// The PIN length fills the placeholder in the resource text; the text must contain {0} in
        /// every language.
        /// </summary>
        public static string PinLength => string.Format(LanguageManager.SelectedLanguage["register_pin_length"], Constants.PinLength);
        public static string MatchPin => LanguageManager.SelectedLanguage["register_match_pin"];
        public static string CheckTC => LanguageManager.SelectedLanguage["register_check_t_c"];
        public static string Title3 => LanguageManager.SelectedLanguage["register_title3"];
        public static string Subtitle3 => LanguageManager.SelectedLanguage["register_subtitle"];
        public static string NotUsed => LanguageManager.SelectedLanguage["register_not_used"];
        public static string Contacts => LanguageManager.SelectedLanguage["register_contacts"];
        public static string Media => LanguageManager.SelectedLanguage["register_media"];
        public static string Location => LanguageManager.SelectedLanguage["register_location"];
        public static string Used => LanguageManager.SelectedLanguage["register_used"];
        public static string Sound => LanguageManager.SelectedLanguage["register_sound"];
        public static string Filter => LanguageManager.SelectedLanguage["register_filter"];

        /// <summary>
        /// A nested group reached as TRegister.Dialog.Title and so on, with the same per-read
        /// lookup as the outer class.
        /// </summary>
        public static class Dialog
        {
            public static string Title => LanguageManager.SelectedLanguage["register_dialog_title"];
            public static string Message => LanguageManager.SelectedLanguage["register_dialog_msg"];
            public static string Button => LanguageManager.SelectedLanguage["register_dialog_btn"];
        }
    }
    
    public static class TAccess
    {
        /// <summary>
        /// Always empty in every language; it is not read from the resources.
        /// </summary>
        public static string Title => "";
        /// <summary>
        /// Same pattern as TLogin.SubTitle: the access_sub_title text needs a {0} for
        /// Constants.LineSeparator in every language, or string.Format throws.
        /// </summary>
        public static string SubTitle => string.Format(LanguageManager.SelectedLanguage["access_sub_title"], Constants.LineSeparator);
        public static string Code => LanguageManager.SelectedLanguage["access_code"];
        public static string CodeInfo => LanguageManager.SelectedLanguage["access_code_info"];
        public static string CodeInfo2 => LanguageManager.SelectedLanguage["access_code_info2"];
        public static string Name => LanguageManager.SelectedLanguage["access_name"];
        public static string NameInfo => LanguageManager.SelectedLanguage["access_name_info"];
        public static string NameInfo2 => LanguageManager.SelectedLanguage["access_name_info2"];
        public static string Access => LanguageManager.SelectedLanguage["access_access"];
    }
    
    public static class THome
    {
        public static string Title => LanguageManager.SelectedLanguage["home_title"];

        /// <summary>
        /// Each home label is its own key looked up on every read, and none takes format arguments,
        /// unlike the SubTitle properties.
        /// </summary>
        public static string Auxiliary => LanguageManager.SelectedLanguage["home_auxiliary"];
        public static string Warning => LanguageManager.SelectedLanguage["home_warning"];
        public static string Yellow => LanguageManager.SelectedLanguage["home_yellow"];
        public static string Green => LanguageManager.SelectedLanguage["home_green"];
        public static string Calibration => LanguageManager.SelectedLanguage["home_calibration"];
        public static string Trouble => LanguageManager.SelectedLanguage["home_trouble"];

        public static string DeleteCover => LanguageManager.SelectedLanguage["home_delete_cover"];

        /// <summary>
        /// Reached as THome.Dialog. Its property names differ from their keys, for example NoBt
        /// reads home_con_dialog_msg, so search by key when editing texts.
        /// </summary>
        public static class Dialog
        {
            public static string NoBt => LanguageManager.SelectedLanguage["home_con_dialog_msg"];
            public static string BtKeyOff => LanguageManager.SelectedLanguage["home_key_off"];
            public static string NoBleFirmware => LanguageManager.SelectedLanguage["home_no_ble"];
            public static string BleNotOn => LanguageManager.SelectedLanguage["home_ble_not_on"];
        }
    }
}
