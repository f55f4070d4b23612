/*
 * Localized title, empty-list text and selection prompt for the assistance screen, each looked up
 * in the selected language at every read.
 */
namespace Core.Screens
{
    public static class TAssistance
    {
        public static string Title => LanguageManager.SelectedLanguage["assistance_title"];
        public static string Empty => LanguageManager.SelectedLanguage["assistance_empty"];
        public static string Select => LanguageManager.SelectedLanguage["assistance_select"];
    }
}
