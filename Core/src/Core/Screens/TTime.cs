/*
 * Localized time-unit words read from the selected language at every access, in singular and
 * plural pairs from hour up to year. Only Min has no plural counterpart. Choosing singular or
 * plural from a count is left to the caller.
 */
namespace Core.Screens
{
    public static class TTime
    {
        public static string Min => LanguageManager.SelectedLanguage["time_min"];

        public static string Hour => LanguageManager.SelectedLanguage["time_hour"];
        public static string Hours => LanguageManager.SelectedLanguage["time_hours"];

        public static string Day => LanguageManager.SelectedLanguage["time_day"];
        public static string Days => LanguageManager.SelectedLanguage["time_days"];

        public static string Week => LanguageManager.SelectedLanguage["time_week"];
        public static string Weeks => LanguageManager.SelectedLanguage["time_weeks"];

        public static string Month => LanguageManager.SelectedLanguage["time_month"];
        public static string Months => LanguageManager.SelectedLanguage["time_months"];

        public static string Year => LanguageManager.SelectedLanguage["time_year"];
        public static string Years => LanguageManager.SelectedLanguage["time_years"];
    }
}
