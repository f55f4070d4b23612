/*
 * Localized labels for the intervention registration form: title, cover code, date and parts. The
 * last three keys are shared with TNewOrder.
 */
namespace Core.Screens
{
    public static class TRegisterIntervention
    {
        public static string Title => LanguageManager.SelectedLanguage["register_intervention_title"];
        public static string CoverCode => LanguageManager.SelectedLanguage["register_intervention_cover_code"];
        public static string Date => LanguageManager.SelectedLanguage["register_intervention_date"];
        public static string Parts => LanguageManager.SelectedLanguage["register_intervention_parts"];
    }
}
