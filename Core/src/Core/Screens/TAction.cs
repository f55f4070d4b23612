/*
 * Localized labels for the actions screens, each read from the currently selected language on
 * every access.
 */
using System.Collections.Generic;

namespace Core.Screens
{
    public static class TAction
    {
        public static List<string> Actions
        {
            // Builds a new three-item list on each get, always in the order month, year, all, so
            // index 0 is the month title and index 2 the all-time title; a caller that edits the
            // list does not affect later reads.
            get
            {
                var res = new List<string>();
                res.Add(LanguageManager.SelectedLanguage["action_title_month"]);
                res.Add(LanguageManager.SelectedLanguage["action_title_year"]);
                res.Add(LanguageManager.SelectedLanguage["action_title_all"]);

                return res;
            }
        }
        public static string CurrentMonth => LanguageManager.SelectedLanguage["action_current_month"];
        public static string CurrentYear => LanguageManager.SelectedLanguage["action_current_year"];

        public static string Engine => LanguageManager.SelectedLanguage["action_engine"];
        public static string Total => LanguageManager.SelectedLanguage["action_total"];
        public static string Week => LanguageManager.SelectedLanguage["action_week"];
    }
}
