/*
 * Localized texts for the update flow: checking for and announcing updates, the progress display,
 * the outcome, file errors and a read-only notice. Each property reads
 * LanguageManager.SelectedLanguage when accessed, so texts shown during a long update follow
 * whatever language is in effect at that moment.
 */
using System;

namespace Core.Screens
{
    public static class TUpdate
    {
        public static string Title => LanguageManager.SelectedLanguage["update_title"];
        public static string Version => LanguageManager.SelectedLanguage["update_version"];    
        public static string UpToDate => LanguageManager.SelectedLanguage["update_up_to_date"];
        public static string Update => LanguageManager.SelectedLanguage["update_update"];
        public static string CheckUpdate => LanguageManager.SelectedLanguage["update_check_update"];
        public static string NewUpdate => LanguageManager.SelectedLanguage["update_new_update"];
        public static string NoFirmware => LanguageManager.SelectedLanguage["update_no_firmware"];
        public static string ProgressTitle => LanguageManager.SelectedLanguage["update_progress_title"];
        public static string ProgressText => LanguageManager.SelectedLanguage["update_progress_text"];
        public static string Retry => LanguageManager.SelectedLanguage["update_retry"];
        public static string UpdateInProgress => LanguageManager.SelectedLanguage["update_in_progress"];
        public static string UpdateCompleted => LanguageManager.SelectedLanguage["update_completed"];
        public static string UpdateFaild => LanguageManager.SelectedLanguage["update_faild"];
        /// <summary>
        /// NewUpdateAvailable, UpdateNow and UpdateLater form a prompt that offers an immediate or
        /// a deferred update, separate from the NewUpdate and CheckUpdate labels above.
        /// </summary>
        public static string NewUpdateAvailable => LanguageManager.SelectedLanguage["update_available"];
        public static string UpdateNow => LanguageManager.SelectedLanguage["update_now"];
        public static string UpdateLater => LanguageManager.SelectedLanguage["update_later"];
        /// <summary>
        /// These Done and Fail results are localized, while the TDroidScanner properties with the
        /// same names return fixed literals.
        /// </summary>
        public static string Done => LanguageManager.SelectedLanguage["update_done"];
        public static string Fail => LanguageManager.SelectedLanguage["update_fail"];
        public static string FileError => LanguageManager.SelectedLanguage["update_file_err"];
        public static string ReadOnly => LanguageManager.SelectedLanguage["update_read_only"];
    }
}
