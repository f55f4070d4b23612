/*
 * Localized texts for the username change screen: title, email field label and change button, plus
 * the message and button of its dialog. Each lookup happens at read time in the selected language.
 */
namespace Core.Screens
{
    public class TChangeUsername
    {
        public static string Title => LanguageManager.SelectedLanguage["change_user_title"];
        public static string Email => LanguageManager.SelectedLanguage["change_user_email"];
        public static string Change => LanguageManager.SelectedLanguage["change_user_change"];
        public static class Dialog
        {
            public static string Message => LanguageManager.SelectedLanguage["change_user_dialog_msg"];
            public static string Button => LanguageManager.SelectedLanguage["change_user_dialog_btn"];
        }
    }
}
