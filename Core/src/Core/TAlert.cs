/*
 * Maps each common alert label to its translation key; no result is stored, so a property read
 * after the language changes gives the new language's text.
 */
using I18NPortable;

namespace CORE
{
    /// <summary>
    /// Common alert texts, translated on each access.
    /// </summary>
    public static class TAlert
    {
        public static string Ok => "alert_ok".Translate();
        public static string Cancel => "alert_cancel".Translate();
        public static string Close => "alert_close".Translate();
        public static string Confirm => "alert_confirm".Translate();
        public static string Error => "alert_error".Translate();
        public static string Warning => "alert_warning".Translate();
        public static string Loading => "alert_loading".Translate();
        public static string NoInternet => "alert_no_internet".Translate();
    }
}
