/*
 * Localized title and assistance label for the helpline screen, read on each access.
 */
namespace Core.Screens
{
    public static class THelpline
    {
        public static string Title => LanguageManager.SelectedLanguage["helpline_title"];
        public static string Assistance => LanguageManager.SelectedLanguage["helpline_assistance"];
    }
}
