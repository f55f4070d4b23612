/*
 * Maps the demo, Bluetooth, connection and permission messages to their translation keys; nothing
 * is cached, so each read follows the current language.
 */
using I18NPortable;

namespace CORE
{
    /// <summary>
    /// Pump connection texts, translated on each access.
    /// </summary>
    public static class TPump
    {
        public static string Demo => "pump_demo".Translate();
        public static string Bluetooth => "pump_bluetooth".Translate();
        public static string DevNotCon => "pump_dev_not_con".Translate();
        public static string NoAddr => "pump_no_addr".Translate();
        public static string PermissionsErr => "pump_permissions_err".Translate();
        public static string PermissionsMsg => "pump_permissions_msg".Translate();
    }
}
