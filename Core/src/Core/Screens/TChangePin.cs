/*
 * Localized texts for the PIN change screen and for its dialog, with the dialog strings grouped in
 * their own nested class.
 */
namespace Core.Screens
{
    public class TChangePin
    {
        public static string Title => LanguageManager.SelectedLanguage["change_pin_title"];
        public static string CPin => LanguageManager.SelectedLanguage["change_pin_c"];
        public static string NPin => LanguageManager.SelectedLanguage["change_pin_n"];
        public static string VPin => LanguageManager.SelectedLanguage["change_pin_v"];
        public static string Change => LanguageManager.SelectedLanguage["change_pin_change"];
        /// <summary>
        /// Dialog message and button text, kept under change_pin_dialog_* keys apart from the
        /// screen labels.
        /// </summary>
        public static class Dialog
        {
            public static string Message => LanguageManager.SelectedLanguage["change_pin_dialog_msg"];
            public static string Button => LanguageManager.SelectedLanguage["change_pin_dialog_btn"];
        }
    }
}
