/*
 * Holds app-wide static values: two country tables, a language table, a PIN length, a web service
 * base address and some device paths. The lists and Api are built by static field initializers in
 * the order written, which run once, before the class is first used at run time. After that every
 * caller shares the same list instances. Api is resolved through OnServer only at that moment,
 * while DirPath, CachePath and LineSeparator query the platform again on every read.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Core
{
    /// <summary>
    /// Reading PinLength or RequestManualLink does not run the static initializers, because a const
    /// is compiled into the calling code as a literal. Changing either value therefore needs the
    /// callers to be rebuilt too.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// The six entries stay in the order written because no sort is applied here, so a list
        /// bound to it starts with Italy. The field is public, static and not readonly, so each
        /// caller works on the one shared instance. A change made through it by any caller is seen
        /// by all others.
        /// </summary>
        public static List<Model.CountryCodeModel> CountryCodes = new List<Model.CountryCodeModel>
            {
                    new Model.CountryCodeModel()
                    {
	                    // Short wraps the two-letter code in parentheses, Flag holds it bare and
	                    // Code is the dialling prefix with a leading plus. All four properties are
	                    // set on each of the six entries, whereas Nations sets only Name and Flag.
	                    Name = "ITALY",
	                    Short = "(IT)" ,
	                    Flag = "IT",
	                    Code = "+39",
                    },
                    new Model.CountryCodeModel()
                    {
	                    Name = "SPAIN",
                        Short = "(ES)" ,
                        Flag = "ES",
	                    Code = "+34",
                    },
                    new Model.CountryCodeModel()
                    {
	                    Name = "FRANCE",
                        Short = "(FR)" ,
                        Flag = "FR",
	                    Code = "+33",
                    },
                    new Model.CountryCodeModel()
                    {
	                    Name = "GERMANY",
                        Short = "(DE)" ,
                        Flag = "DE",
	                    Code = "+49",
                    },
                    new Model.CountryCodeModel()
                    {
	                    Name = "AUSTRIA",
	                    Short = "(AT)" ,
	                    Flag = "AT",
	                    Code = "+43",
                    },
                    new Model.CountryCodeModel()
                    {
	                    Name = "SWITZERLAND",
	                    Short = "(CH)" ,
                        Flag = "CH",
	                    Code = "+41",
                    },
            };

        /// <summary>
        /// Being const, this value is copied into each compiled caller rather than read from here
        /// at run time.
        /// </summary>
        public const int PinLength = 4;
        /// <summary>
        /// OnServer runs once, during static initialization, so Api keeps whatever APP_SERVER_URL
        /// held at that moment. Setting the variable later changes direct OnServer calls but not
        /// Api. The fixed address has no path, so its PathAndQuery is "/" and an override yields
        /// the server value with one slash appended.
        /// </summary>
        public static readonly string Api = OnServer("http://api.service.example/");

        /// <summary>
        /// Where the environment variable APP_SERVER_URL is set, it replaces the scheme and host
        /// of the address, so every web call reaches that server instead.
        /// </summary>
        public static string OnServer(string address)
        {
            // The variable is read on every call rather than cached, so each call sees its current
            // value.
            var server = Environment.GetEnvironmentVariable("APP_SERVER_URL");
            // Null (unset) and empty both fall back to the given address, which is returned
            // untouched and is never parsed. A malformed address therefore only causes trouble
            // once an override is set.
            if (string.IsNullOrEmpty(server))
                return address;

            // TrimEnd removes every trailing slash, so a server value ending in "//" loses both,
            // and PathAndQuery always starts with "/". This keeps exactly one slash at the join.
            // Scheme, host, port and any fragment of the given address are dropped, and any path
            // inside the server value is kept in front. For example, a server value ending
            // "/base/" with an address path "/v1/items?id=3" gives ".../base/v1/items?id=3". new
            // Uri throws if the address is not absolute, but only on this branch.
            return server.TrimEnd('/') + new Uri(address).PathAndQuery;
        }

        /// <summary>
        /// Unlike Api, this address does not go through OnServer, so APP_SERVER_URL never redirects
        /// it.
        /// </summary>
        public const string RequestManualLink = "http://www.manuals.example";

        /// <summary>
        /// The path is looked up anew on each read and never cached. It ties this class to the
        /// Android platform, since it calls the Android API directly.
        /// </summary>
        public static string DirPath
        {
            get
            {
                // This asks Android for the shared public Downloads directory, not an app-private
                // one. Nothing here creates the directory or checks that it exists or is writable.
                var td = Android.OS.Environment.GetExternalStoragePublicDirectory(
                                          Android.OS.Environment.DirectoryDownloads);
                // ToString on the returned file object gives its path as a string, which is what
                // callers receive.
                return td.ToString();
            }
        }

        /// <summary>
        /// This returns the .NET Personal special folder, not a separate cache directory.
        /// SpecialFolderOption.Create makes the framework create the folder when it is missing, so
        /// a caller can write to the path without creating it first.
        /// </summary>
        public static string CachePath { get { return Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.Create); } }

        /// <summary>
        /// The separator comes from the Java runtime rather than Environment.NewLine, so text built
        /// with it matches what Java-side code on the device expects. It is queried again on each
        /// read.
        /// </summary>
        public static string LineSeparator { get { return Java.Lang.JavaSystem.LineSeparator(); } }

        /// <summary>
        /// Only Name and Flag are set, so Short and Code keep their default values for every entry.
        /// Because the whole list goes through OrderBy on Name, the eight entries written first do
        /// not stay at the top. They end up mixed in alphabetically, for example Austria between
        /// Argentina and American Samoa's neighbours. OrderBy compares names with the default
        /// string comparer, which follows the culture in effect when the class is initialized.
        /// ToList stores a new sorted list, and that list, not the literal, is what callers share.
        /// </summary>
        public static List<Model.CountryCodeModel> Nations = new List<Model.CountryCodeModel>
        {
            new Model.CountryCodeModel(){ Name= "Italy", Flag = "IT"},
            new Model.CountryCodeModel(){ Name= "France", Flag = "FR"},
            new Model.CountryCodeModel(){ Name= "Germany", Flag = "DE"},
            new Model.CountryCodeModel(){ Name= "Austria", Flag = "AT"},
            new Model.CountryCodeModel(){ Name= "Switzerland", Flag = "CH"},
            new Model.CountryCodeModel(){ Name= "Spain", Flag = "ES"},
            new Model.CountryCodeModel(){ Name= "United Kingdom", Flag = "GB"},
            new Model.CountryCodeModel(){ Name= "United States", Flag = "US"},

            new Model.CountryCodeModel(){ Name= "Andorra", Flag = "AD"},
            new Model.CountryCodeModel(){ Name= "United Arab Emirates", Flag = "AE"},
            new Model.CountryCodeModel(){ Name= "Afghanistan", Flag = "AF"},
            new Model.CountryCodeModel(){ Name= "Antigua and Barbuda", Flag = "AG"},
            new Model.CountryCodeModel(){ Name= "Anguilla", Flag = "AI"},
            new Model.CountryCodeModel(){ Name= "Albania", Flag = "AL"},
            new Model.CountryCodeModel(){ Name= "Armenia", Flag = "AM"},
            new Model.CountryCodeModel(){ Name= "Angola", Flag = "AO"},
            new Model.CountryCodeModel(){ Name= "Argentina", Flag = "AR"},
            new Model.CountryCodeModel(){ Name= "American Samoa", Flag = "AS"},
            new Model.CountryCodeModel(){ Name= "Australia", Flag = "AU"},
            new Model.CountryCodeModel(){ Name= "Aruba", Flag = "AW"},
            new Model.CountryCodeModel(){ Name= "Azerbaijan", Flag = "AZ"},
            new Model.CountryCodeModel(){ Name= "Bosnia and Herzegovina", Flag = "BA"},
            new Model.CountryCodeModel(){ Name= "Barbados", Flag = "BB"},
            new Model.CountryCodeModel(){ Name= "Bangladesh", Flag = "BD"},
            new Model.CountryCodeModel(){ Name= "Belgium", Flag = "BE"},
            new Model.CountryCodeModel(){ Name= "Burkina Faso", Flag = "BF"},
            new Model.CountryCodeModel(){ Name= "Bulgaria", Flag = "BG"},
            new Model.CountryCodeModel(){ Name= "Bahrain", Flag = "BH"},
            new Model.CountryCodeModel(){ Name= "Burundi", Flag = "BI"},
            new Model.CountryCodeModel(){ Name= "Benin", Flag = "BJ"},
            new Model.CountryCodeModel(){ Name= "Bermuda", Flag = "BM"},
            new Model.CountryCodeModel(){ Name= "Brunei", Flag = "BN"},
            new Model.CountryCodeModel(){ Name= "Bolivia", Flag = "BO"},
            new Model.CountryCodeModel(){ Name= "Brazil", Flag = "BR"},
            new Model.CountryCodeModel(){ Name= "Bahamas", Flag = "BS"},
            new Model.CountryCodeModel(){ Name= "Bhutan", Flag = "BT"},
            new Model.CountryCodeModel(){ Name= "Botswana", Flag = "BW"},
            new Model.CountryCodeModel(){ Name= "Belarus", Flag = "BY"},
            new Model.CountryCodeModel(){ Name= "Belize", Flag = "BZ"},
            new Model.CountryCodeModel(){ Name= "Canada", Flag = "CA"},
            new Model.CountryCodeModel(){ Name= "Cocos Islands", Flag = "CC"},
            new Model.CountryCodeModel(){ Name= "Democratic Republic of the Congo", Flag = "CD"},
            new Model.CountryCodeModel(){ Name= "Central African Republic", Flag = "CF"},
            new Model.CountryCodeModel(){ Name= "Republic of the Congo", Flag = "CG"},
            new Model.CountryCodeModel(){ Name= "Ivory Coast", Flag = "CI"},
            new Model.CountryCodeModel(){ Name= "Cook Islands", Flag = "CK"},
            new Model.CountryCodeModel(){ Name= "Chile", Flag = "CL"},
            new Model.CountryCodeModel(){ Name= "Cameroon", Flag = "CM"},
            new Model.CountryCodeModel(){ Name= "China", Flag = "CN"},
            new Model.CountryCodeModel(){ Name= "Costa Rica", Flag = "CR"},
            new Model.CountryCodeModel(){ Name= "Cuba", Flag = "CU"},
            new Model.CountryCodeModel(){ Name= "Cape Verde", Flag = "CV"},
            new Model.CountryCodeModel(){ Name= "Curacao", Flag = "CW"},
            new Model.CountryCodeModel(){ Name= "Christmas Island", Flag = "CX"},
            new Model.CountryCodeModel(){ Name= "Cyprus", Flag = "CY"},
            new Model.CountryCodeModel(){ Name= "Czech Republic", Flag = "CZ"},
            new Model.CountryCodeModel(){ Name= "Djibouti", Flag = "DJ"},
            new Model.CountryCodeModel(){ Name= "Denmark", Flag = "DK"},
            new Model.CountryCodeModel(){ Name= "Dominica", Flag = "DM"},
            new Model.CountryCodeModel(){ Name= "Dominican Republic", Flag = "DO"},
            new Model.CountryCodeModel(){ Name= "Algeria", Flag = "DZ"},
            new Model.CountryCodeModel(){ Name= "Ecuador", Flag = "EC"},
            new Model.CountryCodeModel(){ Name= "Estonia", Flag = "EE"},
            new Model.CountryCodeModel(){ Name= "Egypt", Flag = "EG"},
            new Model.CountryCodeModel(){ Name= "Western Sahara", Flag = "EH"},
            new Model.CountryCodeModel(){ Name= "Eritrea", Flag = "ER"},
            new Model.CountryCodeModel(){ Name= "Ethiopia", Flag = "ET"},
            new Model.CountryCodeModel(){ Name= "Finland", Flag = "FI"},
            new Model.CountryCodeModel(){ Name= "Fiji", Flag = "FJ"},
            new Model.CountryCodeModel(){ Name= "Falkland Islands", Flag = "FK"},
            new Model.CountryCodeModel(){ Name= "Micronesia", Flag = "FM"},
            new Model.CountryCodeModel(){ Name= "Faroe Islands", Flag = "FO"},
            new Model.CountryCodeModel(){ Name= "Gabon", Flag = "GA"},
            new Model.CountryCodeModel(){ Name= "Grenada", Flag = "GD"},
            new Model.CountryCodeModel(){ Name= "Georgia", Flag = "GE"},
            new Model.CountryCodeModel(){ Name= "Guernsey", Flag = "GG"},
            new Model.CountryCodeModel(){ Name= "Ghana", Flag = "GH"},
            new Model.CountryCodeModel(){ Name= "Gibraltar", Flag = "GI"},
            new Model.CountryCodeModel(){ Name= "Greenland", Flag = "GL"},
            new Model.CountryCodeModel(){ Name= "Gambia", Flag = "GM"},
            new Model.CountryCodeModel(){ Name= "Guinea", Flag = "GN"},
            new Model.CountryCodeModel(){ Name= "Equatorial Guinea", Flag = "GQ"},
            new Model.CountryCodeModel(){ Name= "Greece", Flag = "GR"},
            new Model.CountryCodeModel(){ Name= "Guatemala", Flag = "GT"},
            new Model.CountryCodeModel(){ Name= "Guam", Flag = "GU"},
            new Model.CountryCodeModel(){ Name= "Guinea-Bissau", Flag = "GW"},
            new Model.CountryCodeModel(){ Name= "Guyana", Flag = "GY"},
            new Model.CountryCodeModel(){ Name= "Hong Kong", Flag = "HK"},
            new Model.CountryCodeModel(){ Name= "Honduras", Flag = "HN"},
            new Model.CountryCodeModel(){ Name= "Croatia", Flag = "HR"},
            new Model.CountryCodeModel(){ Name= "Haiti", Flag = "HT"},
            new Model.CountryCodeModel(){ Name= "Hungary", Flag = "HU"},
            new Model.CountryCodeModel(){ Name= "Indonesia", Flag = "ID"},
            new Model.CountryCodeModel(){ Name= "Ireland", Flag = "IE"},
            new Model.CountryCodeModel(){ Name= "Israel", Flag = "IL"},
            new Model.CountryCodeModel(){ Name= "Isle of Man", Flag = "IM"},
            new Model.CountryCodeModel(){ Name= "India", Flag = "IN"},
            new Model.CountryCodeModel(){ Name= "British Indian Ocean Territory", Flag = "IO"},
            new Model.CountryCodeModel(){ Name= "Iraq", Flag = "IQ"},
            new Model.CountryCodeModel(){ Name= "Iran", Flag = "IR"},
            new Model.CountryCodeModel(){ Name= "Iceland", Flag = "IS"},
            new Model.CountryCodeModel(){ Name= "Jersey", Flag = "JE"},
            new Model.CountryCodeModel(){ Name= "Jamaica", Flag = "JM"},
            new Model.CountryCodeModel(){ Name= "Jordan", Flag = "JO"},
            new Model.CountryCodeModel(){ Name= "Japan", Flag = "JP"},
            new Model.CountryCodeModel(){ Name= "Kenya", Flag = "KE"},
            new Model.CountryCodeModel(){ Name= "Kyrgyzstan", Flag = "KG"},
            new Model.CountryCodeModel(){ Name= "Cambodia", Flag = "KH"},
            new Model.CountryCodeModel(){ Name= "Kiribati", Flag = "KI"},
            new Model.CountryCodeModel(){ Name= "Comoros", Flag = "KM"},
            new Model.CountryCodeModel(){ Name= "Saint Kitts and Nevis", Flag = "KN"},
            new Model.CountryCodeModel(){ Name= "North Korea", Flag = "KP"},
            new Model.CountryCodeModel(){ Name= "South Korea", Flag = "KR"},
            new Model.CountryCodeModel(){ Name= "Kuwait", Flag = "KW"},
            new Model.CountryCodeModel(){ Name= "Cayman Islands", Flag = "KY"},
            new Model.CountryCodeModel(){ Name= "Kazakhstan", Flag = "KZ"},
            new Model.CountryCodeModel(){ Name= "Laos", Flag = "LA"},
            new Model.CountryCodeModel(){ Name= "Lebanon", Flag = "LB"},
            new Model.CountryCodeModel(){ Name= "Saint Lucia", Flag = "LC"},
            new Model.CountryCodeModel(){ Name= "Liechtenstein", Flag = "LI"},
            new Model.CountryCodeModel(){ Name= "Sri Lanka", Flag = "LK"},
            new Model.CountryCodeModel(){ Name= "Liberia", Flag = "LR"},
            new Model.CountryCodeModel(){ Name= "Lesotho", Flag = "LS"},
            new Model.CountryCodeModel(){ Name= "Lithuania", Flag = "LT"},
            new Model.CountryCodeModel(){ Name= "Luxembourg", Flag = "LU"},
            new Model.CountryCodeModel(){ Name= "Latvia", Flag = "LV"},
            new Model.CountryCodeModel(){ Name= "Libya", Flag = "LY"},
            new Model.CountryCodeModel(){ Name= "Morocco", Flag = "MA"},
            new Model.CountryCodeModel(){ Name= "Monaco", Flag = "MC"},
            new Model.CountryCodeModel(){ Name= "Moldova", Flag = "MD"},
            new Model.CountryCodeModel(){ Name= "Montenegro", Flag = "ME"},
            new Model.CountryCodeModel(){ Name= "Madagascar", Flag = "MG"},
            new Model.CountryCodeModel(){ Name= "Marshall Islands", Flag = "MH"},
            new Model.CountryCodeModel(){ Name= "Macedonia", Flag = "MK"},
            new Model.CountryCodeModel(){ Name= "Mali", Flag = "ML"},
            new Model.CountryCodeModel(){ Name= "Myanmar", Flag = "MM"},
            new Model.CountryCodeModel(){ Name= "Mongolia", Flag = "MN"},
            new Model.CountryCodeModel(){ Name= "Macau", Flag = "MO"},
            new Model.CountryCodeModel(){ Name= "Northern Mariana Islands", Flag = "MP"},
            new Model.CountryCodeModel(){ Name= "Mauritania", Flag = "MR"},
            new Model.CountryCodeModel(){ Name= "Montserrat", Flag = "MS"},
            new Model.CountryCodeModel(){ Name= "Malta", Flag = "MT"},
            new Model.CountryCodeModel(){ Name= "Mauritius", Flag = "MU"},
            new Model.CountryCodeModel(){ Name= "Maldives", Flag = "MV"},
            new Model.CountryCodeModel(){ Name= "Malawi", Flag = "MW"},
            new Model.CountryCodeModel(){ Name= "Mexico", Flag = "MX"},
            new Model.CountryCodeModel(){ Name= "Malaysia", Flag = "MY"},
            new Model.CountryCodeModel(){ Name= "Mozambique", Flag = "MZ"},
            new Model.CountryCodeModel(){ Name= "Namibia", Flag = "NA"},
            new Model.CountryCodeModel(){ Name= "Niger", Flag = "NE"},
            new Model.CountryCodeModel(){ Name= "Nigeria", Flag = "NG"},
            new Model.CountryCodeModel(){ Name= "Nicaragua", Flag = "NI"},
            new Model.CountryCodeModel(){ Name= "Netherlands", Flag = "NL"},
            new Model.CountryCodeModel(){ Name= "Norway", Flag = "NO"},
            new Model.CountryCodeModel(){ Name= "Nepal", Flag = "NP"},
            new Model.CountryCodeModel(){ Name= "Nauru", Flag = "NR"},
            new Model.CountryCodeModel(){ Name= "Niue", Flag = "NU"},
            new Model.CountryCodeModel(){ Name= "New Zealand", Flag = "NZ"},
            new Model.CountryCodeModel(){ Name= "Oman", Flag = "OM"},
            new Model.CountryCodeModel(){ Name= "Panama", Flag = "PA"},
            new Model.CountryCodeModel(){ Name= "Peru", Flag = "PE"},
            new Model.CountryCodeModel(){ Name= "French Polynesia", Flag = "PF"},
            new Model.CountryCodeModel(){ Name= "Papua New Guinea", Flag = "PG"},
            new Model.CountryCodeModel(){ Name= "Philippines", Flag = "PH"},
            new Model.CountryCodeModel(){ Name= "Pakistan", Flag = "PK"},
            new Model.CountryCodeModel(){ Name= "Poland", Flag = "PL"},
            new Model.CountryCodeModel(){ Name= "Pitcairn", Flag = "PN"},
            new Model.CountryCodeModel(){ Name= "Puerto Rico", Flag = "PR"},
            new Model.CountryCodeModel(){ Name= "Palestine", Flag = "PS"},
            new Model.CountryCodeModel(){ Name= "Portugal", Flag = "PT"},
            new Model.CountryCodeModel(){ Name= "Palau", Flag = "PW"},
            new Model.CountryCodeModel(){ Name= "Paraguay", Flag = "PY"},
            new Model.CountryCodeModel(){ Name= "Qatar", Flag = "QA"},
            new Model.CountryCodeModel(){ Name= "Romania", Flag = "RO"},
            new Model.CountryCodeModel(){ Name= "Serbia", Flag = "RS"},
            new Model.CountryCodeModel(){ Name= "Russia", Flag = "RU"},
            new Model.CountryCodeModel(){ Name= "Rwanda", Flag = "RW"},
            new Model.CountryCodeModel(){ Name= "Saudi Arabia", Flag = "SA"},
            new Model.CountryCodeModel(){ Name= "Solomon Islands", Flag = "SB"},
            new Model.CountryCodeModel(){ Name= "Seychelles", Flag = "SC"},
            new Model.CountryCodeModel(){ Name= "Sudan", Flag = "SD"},
            new Model.CountryCodeModel(){ Name= "Sweden", Flag = "SE"},
            new Model.CountryCodeModel(){ Name= "Singapore", Flag = "SG"},
            new Model.CountryCodeModel(){ Name= "Slovenia", Flag = "SI"},
            new Model.CountryCodeModel(){ Name= "Slovakia", Flag = "SK"},
            new Model.CountryCodeModel(){ Name= "Sierra Leone", Flag = "SL"},
            new Model.CountryCodeModel(){ Name= "San Marino", Flag = "SM"},
            new Model.CountryCodeModel(){ Name= "Senegal", Flag = "SN"},
            new Model.CountryCodeModel(){ Name= "Somalia", Flag = "SO"},
            new Model.CountryCodeModel(){ Name= "Suriname", Flag = "SR"},
            new Model.CountryCodeModel(){ Name= "South Sudan", Flag = "SS"},
            new Model.CountryCodeModel(){ Name= "Sao Tome and Principe", Flag = "ST"},
            new Model.CountryCodeModel(){ Name= "El Salvador", Flag = "SV"},
            new Model.CountryCodeModel(){ Name= "Sint Maarten", Flag = "SX"},
            new Model.CountryCodeModel(){ Name= "Syria", Flag = "SY"},
            new Model.CountryCodeModel(){ Name= "Turks and Caicos Islands", Flag = "TC"},
            new Model.CountryCodeModel(){ Name= "Chad", Flag = "TD"},
            new Model.CountryCodeModel(){ Name= "Togo", Flag = "TG"},
            new Model.CountryCodeModel(){ Name= "Thailand", Flag = "TH"},
            new Model.CountryCodeModel(){ Name= "Tajikistan", Flag = "TJ"},
            new Model.CountryCodeModel(){ Name= "Tokelau", Flag = "TK"},
            new Model.CountryCodeModel(){ Name= "East Timor", Flag = "TL"},
            new Model.CountryCodeModel(){ Name= "Turkmenistan", Flag = "TM"},
            new Model.CountryCodeModel(){ Name= "Tunisia", Flag = "TN"},
            new Model.CountryCodeModel(){ Name= "Tonga", Flag = "TO"},
            new Model.CountryCodeModel(){ Name= "Turkey", Flag = "TR"},
            new Model.CountryCodeModel(){ Name= "Trinidad and Tobago", Flag = "TT"},
            new Model.CountryCodeModel(){ Name= "Tuvalu", Flag = "TV"},
            new Model.CountryCodeModel(){ Name= "Taiwan", Flag = "TW"},
            new Model.CountryCodeModel(){ Name= "Tanzania", Flag = "TZ"},
            new Model.CountryCodeModel(){ Name= "Ukraine", Flag = "UA"},
            new Model.CountryCodeModel(){ Name= "Uganda", Flag = "UG"},
            new Model.CountryCodeModel(){ Name= "Uruguay", Flag = "UY"},
            new Model.CountryCodeModel(){ Name= "Uzbekistan", Flag = "UZ"},
            new Model.CountryCodeModel(){ Name= "Vatican", Flag = "VA"},
            new Model.CountryCodeModel(){ Name= "Saint Vincent and the Grenadines", Flag = "VC"},
            new Model.CountryCodeModel(){ Name= "Venezuela", Flag = "VE"},
            new Model.CountryCodeModel(){ Name= "British Virgin Islands", Flag = "VG"},
            new Model.CountryCodeModel(){ Name= "U.S. Virgin Islands", Flag = "VI"},
            new Model.CountryCodeModel(){ Name= "Vietnam", Flag = "VN"},
            new Model.CountryCodeModel(){ Name= "Vanuatu", Flag = "VU"},
            new Model.CountryCodeModel(){ Name= "Samoa", Flag = "WS"},
            new Model.CountryCodeModel(){ Name= "Kosovo", Flag = "XK"},
            new Model.CountryCodeModel(){ Name= "Yemen", Flag = "YE"},
            new Model.CountryCodeModel(){ Name= "South Africa", Flag = "ZA"},
            new Model.CountryCodeModel(){ Name= "Zambia", Flag = "ZM"},
            new Model.CountryCodeModel(){ Name= "Zimbabwe", Flag = "ZW"},
        }.OrderBy(item => item.Name).ToList();



        /// <summary>
        /// Each entry pairs a LanguageManager.Langs value with the language's own name in capitals.
        /// Short holds a country name and Flag a two-letter code, and each of the five codes also
        /// appears in Nations. English is shown with the GB flag, and the order written is kept
        /// because no sort is applied.
        /// </summary>
        public static List<Model.LanguageModel> Languages = new List<Model.LanguageModel>
        {
            new Model.LanguageModel(){ Lang = Core.Screens.LanguageManager.Langs.It, Name = "ITALIANO", Short = "Italia", Flag = "IT"},
            new Model.LanguageModel(){ Lang = Core.Screens.LanguageManager.Langs.En, Name = "ENGLISH", Short = "United Kingdom", Flag = "GB"},
            new Model.LanguageModel(){ Lang = Core.Screens.LanguageManager.Langs.Es, Name = "ESPAÑOL", Short = "Spain", Flag = "ES"},
            new Model.LanguageModel(){ Lang = Core.Screens.LanguageManager.Langs.Fr, Name = "FRANÇAISE", Short = "France", Flag = "FR"},
            new Model.LanguageModel(){ Lang = Core.Screens.LanguageManager.Langs.De, Name = "DEUTSCH", Short = "Germany", Flag = "DE"},
        };
    }
}
