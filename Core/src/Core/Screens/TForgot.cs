/*
 * Localized texts for the forgotten-PIN screen, with the email label and reset button, and a
 * nested class holding the message and button of its dialog.
 */
namespace Core.Screens
{
    public static class TForgot
    {
        public static string Title => LanguageManager.SelectedLanguage["forgot_title"];
        public static string Email => LanguageManager.SelectedLanguage["forgot_email"];
        public static string ResetPin => LanguageManager.SelectedLanguage["forgot_reset_pin"];

        public static class Dialog
        {
            public static string Message => LanguageManager.SelectedLanguage["forgot_dialog_msg"];
            public static string Button => LanguageManager.SelectedLanguage["forgot_dialog_btn"];
        }
    }
}
