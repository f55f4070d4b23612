/*
 * Supplies tutorial text: a skip label and five title and description pairs, translated anew on
 * each read.
 */
using I18NPortable;

namespace CORE
{
    public static class TTutorial
    {
        public static string Skip => "tutorial_skip".Translate();
        /// <summary>
        /// Each read builds a new array. Index 0 holds the _1 keys through index 4 for _5, with the
        /// title first in each tuple.
        /// </summary>
        public static (string, string)[] Translations => new (string, string)[]
        {
            ("tutorial_page_title_1".Translate(), "tutorial_page_desc_1".Translate()),
            ("tutorial_page_title_2".Translate(), "tutorial_page_desc_2".Translate()),
            ("tutorial_page_title_3".Translate(), "tutorial_page_desc_3".Translate()),
            ("tutorial_page_title_4".Translate(), "tutorial_page_desc_4".Translate()),
            ("tutorial_page_title_5".Translate(), "tutorial_page_desc_5".Translate()),
        };
    }
}
