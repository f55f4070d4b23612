/*
 * Exposes two translated strings, looked up anew on every read.
 */
using I18NPortable;

namespace CORE
{
    public static class TLocation
    {
        public static string Location => "l_location".Translate();
        public static string PermissionsMsg => "l_p_msg".Translate();
    }
}
