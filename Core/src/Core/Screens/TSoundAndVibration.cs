/*
 * Localized message for the sound and vibration setting and for its warning dialog, whose title
 * reuses TGeneral.Warning instead of having a key of its own.
 */
namespace Core.Screens
{
    public class TSoundAndVibration
    {
        public static string Message => LanguageManager.SelectedLanguage["sound_and_vibration_msg"];

        public class Dialog
        {
            public static string Title => TGeneral.Warning;
            public static string Message => LanguageManager.SelectedLanguage["sound_and_vibration_dialog_msg"];
        }
    }
}
