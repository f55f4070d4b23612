/*
 * Maps each login screen label and message to its translation key, looked up again on every read
 * so the current language is used.
 */
using I18NPortable;

namespace CORE
{
    /// <summary>
    /// Login screen texts, translated on each access.
    /// </summary>
    public static class TLogin
    {
        public static string Login => "login_login".Translate();
        public static string Email => "login_email".Translate();
        public static string Pin => "login_pin".Translate();
        public static string RememberMe => "login_remember_me".Translate();
        public static string ResetPin => "login_reset_pin".Translate();
        public static string Register => "login_register".Translate();
        /// <summary>
        /// Texts for the form's checks and outcomes: an empty or invalid field, a wrong PIN and a
        /// PIN reset.
        /// </summary>
        public static string EmptyEmail => "login_empty_email".Translate();
        public static string EmptyPin => "login_empty_pin".Translate();
        public static string InvalidEmail => "login_invalid_email".Translate();
        public static string WrongPin => "login_wrong_pin".Translate();
        public static string PinReseted => "login_pin_reseted".Translate();
    }
}
