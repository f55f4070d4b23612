/*
 * Localized news category labels, plus helpers that turn a stored category number, given as text
 * or as an integer, into the label for the current language.
 */
using System.Reactive.Linq;

namespace Core.Screens
{
    public static class TNews
    {
        public static string Title => LanguageManager.SelectedLanguage["news_title"];
        public static string General => LanguageManager.SelectedLanguage["news_general"];
        public static string Telranex => LanguageManager.SelectedLanguage["news_telranex"];

        /// <summary>
        /// Unparseable input such as "abc" or an empty string falls back to the General label; a
        /// number that parses but matches no category goes on to the integer overload and gets an
        /// empty label, not General.
        /// </summary>
        public static string GetNewsType(string typeString)
        {
            if (int.TryParse(typeString, out int type))
                return GetNewsType(type);

            return GetNewsType((int)ViewModels.NewsType.General);
        }
        public static string GetNewsType(int type)
        {
            // Any value outside General and Telranex returns an empty label instead of throwing.
            switch ((ViewModels.NewsType)type)
            {
                case ViewModels.NewsType.General:
                    return General;
                case ViewModels.NewsType.Telranex:
                    return Telranex;
                default:
                    return "";
            }
        }
    }
}
