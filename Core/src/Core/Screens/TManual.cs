/*
 * Texts for the two manual screens: the list of owned manuals and the manual request form. Most
 * come from the selected language; the request form also borrows labels from other screen classes,
 * so shared wording lives under a single key.
 */
namespace Core.Screens
{
    public static class TManual
    {
        public static class MyManuals
        {
            public static string Title => LanguageManager.SelectedLanguage["manual_list_title"];
            public static string Empty => LanguageManager.SelectedLanguage["manual_list_empty"];
        }

        /// <summary>
        /// Code, Name, Notes and Send forward to TAccess, TNewOrder and TGeneral, so editing those
        /// keys changes this form as well.
        /// </summary>
        public static class RequestManual
        {
            public static string Title => LanguageManager.SelectedLanguage["manual_request_title"];
            public static string Code => TAccess.Code;
            public static string Name => TAccess.Name;
            public static string Notes => TNewOrder.Notes;
            public static string Send => TGeneral.Send;
            public static string Sent => LanguageManager.SelectedLanguage["manual_request_sent"];
            public static string Link => LanguageManager.SelectedLanguage["manual_request_link"];
            public static string LinkUnderline => LanguageManager.SelectedLanguage["manual_request_link_u"];

            /// <summary>
            /// Unlike the properties above, these are plain static fields holding fixed literals
            /// that do not change with the selected language; because they are not readonly, any
            /// code can reassign them at run time.
            /// </summary>
            public static string CheckCabriole = "CABRIOLÉ";
            public static string CheckCabrioLight = "CABRIO-LIGHT";
            public static string CheckTendiLight = "TENDI-LIGHT";
            public static string CheckGaloppino = "GALOPPINO";
            public static string CheckTellOne = "TELL-ONE";
            public static string CheckIntermedio = "INTERMEDIO";
            public static string CheckTarpAll = "TARP-ALL";
            public static string CheckOverquick = "OVERQUICK";
            public static string CheckRollWing = "ROLL-WING";
            public static string CheckIntegro = "INTEGRO";
            public static string CheckFlipTarp = "FLIP-TARP";
            public static string CheckRailTarp = "CheckRailTarp";
            public static string CheckScarrLab = "SCARR-LAB";
            public static string CheckCoverTruck = "COVER-TRUCK";
            public static string CheckCabrioBus = "CABRIO-BUS";
        }
    }
}
