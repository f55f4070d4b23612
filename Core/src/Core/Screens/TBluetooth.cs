/*
 * Localized Bluetooth texts: the screen title, the empty device list message, and errors for a
 * device that is not connected or not bonded, a failed send, a bad format, a general error and a
 * failed connection. Each property reads LanguageManager.SelectedLanguage on every access, so a
 * language switch shows at once with no cache to reset.
 */
namespace Core.Screens
{
    public static class TBluetooth
    {
        public static string Title => LanguageManager.SelectedLanguage["bt_title"];
        public static string EmptyList => LanguageManager.SelectedLanguage["bt_empty"];
        public static string DevNotCon => LanguageManager.SelectedLanguage["bt_dev_not_con"];
        public static string DevNotBonded => LanguageManager.SelectedLanguage["bt_dev_not_bonded"];
        public static string SendErr => LanguageManager.SelectedLanguage["bt_send_err"];
        public static string FormatErr => LanguageManager.SelectedLanguage["bt_format_err"];
        public static string Error => LanguageManager.SelectedLanguage["bt_err"];
        public static string ConFaild => LanguageManager.SelectedLanguage["bt_con_faild"];
    }
}
