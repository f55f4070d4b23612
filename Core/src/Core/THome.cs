/*
 * Groups the home screen's labels, mode names, value units and PIN messages; each property asks
 * Translate for its key when read, so the text follows the current language.
 */
using I18NPortable;

namespace CORE
{
    /// <summary>
    /// Home, pump values and settings texts, translated on each access.
    /// </summary>
    public static class THome
    {
        /// <summary>
        /// N means no language chosen; the order of the others follows Settings.CurrentLanguage.
        /// </summary>
        public enum Lang
        {
            /// <summary>
            /// EN gets 0 and each next language one more, up to CZ = 6.
            /// </summary>
            N = -1,
            EN,
            IT,
            FR,
            ES,
            DE,
            PL,
            CZ
        }

        /// <summary>
        /// Tab and section titles of the home screen; each key is home_ plus the label in snake
        /// case.
        /// </summary>
        public static string Graphics => "home_graphics".Translate();
        public static string Diagnosis => "home_diagnosis".Translate();
        public static string Reporting => "home_reporting".Translate();
        public static string UnitOfMeasure => "home_unit_of_measure".Translate();
        public static string RealtimeData => "home_realtime_data".Translate();
        public static string WorkTimer => "home_work_timer".Translate();
        public static string Shutdowns => "home_shutdowns".Translate();
        public static string Energy => "home_energy".Translate();
        public static string Alarms => "home_alarms".Translate();
        public static string NoBtTitle => "home_no_bt_title".Translate();
        public static string NoBtMsg => "home_no_bt_msg".Translate();

        /// <summary>
        /// Names of the pump's control modes, one for each curve group: MinMax, constant,
        /// proportional and automatic.
        /// </summary>
        public static string M_MinMax => "home_m_minmax".Translate();
        public static string M_Constant => "home_m_constant".Translate();
        public static string M_Proportional => "home_m_proportional".Translate();
        public static string M_Automatic => "home_m_automatic".Translate();

        /// <summary>
        /// Unit suffixes that readings are written with, e.g. the demo pump's power "25 " followed
        /// by W.
        /// </summary>
        public static string W => "home_w".Translate();
        public static string Rpm => "home_rpm".Translate();
        public static string kWh => "home_kwh".Translate();

        /// <summary>
        /// Messages of the PIN change form; each key keeps the home_sm_s_ prefix, e.g.
        /// SM_S_EmptyFielError reads home_sm_s_empty_field_error.
        /// </summary>
        public static string SM_S_EmptyFielError => "home_sm_s_empty_field_error".Translate();
        public static string SM_S_Pin4Length => "home_sm_s_pin4_length".Translate();
        public static string SM_S_Pin6Length => "home_sm_s_pin6_length".Translate();
        public static string SM_S_ErrorNewPIN => "home_sm_s_error_new_pin".Translate();
        public static string SM_S_PINChanged => "home_sm_s_pin_changed".Translate();
    }
}
