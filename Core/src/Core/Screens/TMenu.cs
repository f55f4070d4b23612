/*
 * Localized labels for the navigation menu: top-level entries plus one nested class per section,
 * each holding the section heading as Label along with its item texts. Keys follow a
 * menu_<section>_<item> pattern, and every value is looked up in the selected language when read,
 * so the menu can be rebuilt after a language change without clearing anything.
 */
namespace Core.Screens
{
    public static class TMenu
    {
        public static string Home => LanguageManager.SelectedLanguage["menu_home"];
        public static string Language => LanguageManager.SelectedLanguage["menu_language"];
        public static string News => LanguageManager.SelectedLanguage["menu_news"];
        public static string Update => LanguageManager.SelectedLanguage["menu_update"];
        public static string Logout => LanguageManager.SelectedLanguage["menu_logout"];

        /// <summary>
        /// Label uses the bare menu_settings key, which is also the prefix of the item keys below;
        /// the other sections follow the same scheme.
        /// </summary>
        public static class Settings
        {
            public static string Label => LanguageManager.SelectedLanguage["menu_settings"];
            public static string AddNewEngine => LanguageManager.SelectedLanguage["menu_settings_ane"];
            public static string ChangePin => LanguageManager.SelectedLanguage["menu_settings_pin"];
            public static string Sound => LanguageManager.SelectedLanguage["menu_settings_sound"];
            public static string TermsConds => LanguageManager.SelectedLanguage["menu_settings_tc"];
            public static string ChangeUsername => LanguageManager.SelectedLanguage["menu_settings_username"];
        }

        public static class Manual
        {
            public static string Label => LanguageManager.SelectedLanguage["menu_manual"];
            public static string MyManuals => LanguageManager.SelectedLanguage["menu_manual_my_manuals"];
            public static string RequestManual => LanguageManager.SelectedLanguage["menu_manual_request_manual"];
        }

        public static class Assistance
        {
            public static string Label => LanguageManager.SelectedLanguage["menu_assistance"];
            public static string Helpline => LanguageManager.SelectedLanguage["menu_assistance_helpline"];
            public static string Centers => LanguageManager.SelectedLanguage["menu_assistance_centers"];
            public static string Order => LanguageManager.SelectedLanguage["menu_assistance_order"];
        }

        /// <summary>
        /// The screen texts for these entries live under the separate register_intervention_* and
        /// view_intervention_* keys.
        /// </summary>
        public static class RegisterIntervention
        {
            public static string Label => LanguageManager.SelectedLanguage["menu_intervention"];
            public static string NewIntervention => LanguageManager.SelectedLanguage["menu_intervention_new"];
            public static string ViewInterventions => LanguageManager.SelectedLanguage["menu_intervention_view"];
        }

        /// <summary>
        /// These month, year and all labels use menu_actions_* keys, separate from the
        /// action_title_* keys that TAction.Actions lists, so the menu entries and the action
        /// screen titles can be translated differently.
        /// </summary>
        public static class Actions
        {
            public static string Label => LanguageManager.SelectedLanguage["menu_actions"];
            public static string Month => LanguageManager.SelectedLanguage["menu_actions_month"];
            public static string Year => LanguageManager.SelectedLanguage["menu_actions_year"];
            public static string All => LanguageManager.SelectedLanguage["menu_actions_all"];
        }
    }
}
