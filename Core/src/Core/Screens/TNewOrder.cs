/*
 * Localized texts for the new order form.
 */
namespace Core.Screens
{
    public static class TNewOrder
    {
        public static string Title => LanguageManager.SelectedLanguage["new_order_title"];
        /// <summary>
        /// CoverCode, Date and Parts read the same register_intervention_* keys as
        /// TRegisterIntervention, so changing those translations affects both forms; only the
        /// title, name and number, notes and created message have new_order_* keys.
        /// </summary>
        public static string CoverCode => LanguageManager.SelectedLanguage["register_intervention_cover_code"];
        public static string Date => LanguageManager.SelectedLanguage["register_intervention_date"];
        public static string Parts => LanguageManager.SelectedLanguage["register_intervention_parts"];
        public static string NameNumber => LanguageManager.SelectedLanguage["new_order_name_number"];
        public static string Notes => LanguageManager.SelectedLanguage["new_order_notes"];
        public static string OrderCreated => LanguageManager.SelectedLanguage["new_order_created"];
    }
}
