/*
 * Supplies the registration screen's text. Each property translates its key through I18NPortable
 * on every read, so results follow the current language and nothing is cached.
 */
using I18NPortable;
namespace CORE
{
    public static class TRegister
    {
        /// <summary>
        /// Each property reads its own key, so a change to one key touches only that property.
        /// </summary>
        public static string Title => "register_title".Translate();
        public static string UserDetail => "register_user_detail".Translate();
        public static string Company => "register_company".Translate();
        public static string Installer => "register_installer".Translate();
        public static string Email => "register_email".Translate();
        public static string Pin => "register_pin".Translate();
        /// <summary>
        /// The key text, mixed case included, is passed exactly as written.
        /// </summary>
        public static string ConfirmPin => "register_confirmPin".Translate();
        /// <summary>
        /// The four numbered privacy texts are separate keys, each translated on its own.
        /// </summary>
        public static string Privacy1 => "register_privacy_1".Translate();
        public static string Privacy2 => "register_privacy_2".Translate();
        public static string Privacy3 => "register_privacy_3".Translate();
        public static string Privacy4 => "register_privacy_4".Translate();
        public static string PrivacyCheck => "register_privacyCheck".Translate();
        public static string Mandatory => "register_mandatory".Translate();
        public static string ValidEmail => "register_validEmail".Translate();
        public static string Length => "register_length".Translate();
        public static string Match => "register_match".Translate();
        public static string Save => "register_save".Translate();
        public static string Registered => "register_registered".Translate();
        public static string Updated => "register_updated".Translate();
        public static string Filter => "register_filter".Translate();
    }
}
