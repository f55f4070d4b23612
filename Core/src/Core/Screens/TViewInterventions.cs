/*
 * Localized column labels and actions for the list of saved interventions: code, name, date,
 * parts, service and delete. Date and Parts use view_intervention_* keys, not the
 * register_intervention_* keys of the entry form, so the two screens can word them differently.
 */
namespace Core.Screens
{
    public class TViewInterventions
    {
        public static string Title => LanguageManager.SelectedLanguage["view_intervention_title"];
        public static string Code => LanguageManager.SelectedLanguage["view_intervention_code"];
        public static string Name => LanguageManager.SelectedLanguage["view_intervention_name"];
        public static string Date => LanguageManager.SelectedLanguage["view_intervention_date"];
        public static string Parts => LanguageManager.SelectedLanguage["view_intervention_parts"];
        public static string Service => LanguageManager.SelectedLanguage["view_intervention_service"];
        public static string Delete => LanguageManager.SelectedLanguage["view_intervention_delete"];
    }
}
