/*
 * Exposes alarm screen texts; each read looks its key up again with Translate, so values follow
 * the current locale.
 */
using static I18NPortable.Extensions;
namespace CORE.Language.Screens
{
    public static class TAlarms
    {
        public static string Title => "alarm_title".Translate();

        public static string X02 => "alarm_x02".Translate();

        public static string X03 => "alarm_x03".Translate();

        public static string Other => "alarm_other".Translate();

    }

}
