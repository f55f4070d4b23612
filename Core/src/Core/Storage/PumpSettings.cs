/*
 * Persists login data, units, language, PINs, flags and saved reports through the Plugin.Settings
 * store returned by CrossSettings.Current. Enum values are kept as ints and objects as JSON
 * strings, and every getter reads the store again rather than caching. Reports hands out a
 * SettingsList that writes the whole list back under its key after each change made through it.
 */
using CORE.Model;
using CORE.Services.Dto;
using CORE.Extensions;
using CORE.ViewModels;
using Newtonsoft.Json;
using Plugin.Settings;
using Plugin.Settings.Abstractions;
using System;
using System.Collections;
using System.Collections.Generic;
using TUnit;
using static CORE.THome;


namespace CORE.Storage
{
    public static partial class Settings
    {
        /// <summary>
        /// Evaluated on each access, so every member uses whatever CrossSettings.Current holds at
        /// that moment.
        /// </summary>
        static ISettings AppSettings => CrossSettings.Current;

        #region Setting Constants

        const string LoginInfoKey = "login_info";
        const string UserKey = "user_info";
        const string RememberMeKey = "remember_me";
        const string LoginTypeKey = "login_type";
        const string AuthAccessTokenKey = "auth_access_token";

        const string VolumeUnitKey = "volume_unit";
        const string PressureUnitKey = "pressure_unit";
        const string LanguageKey = "language";
        const string PinKey = "pin_user";
        const string PinAdminKey = "pin_admin";
        const string ShowTutorialKey = "show_tutorial";


        const string ListReportKey = "list_report";

        #endregion

        #region public Setting

        /// <summary>
        ///  Gets or sets the LoginType in the app settings.
        /// </summary>
        public static LoginType LoginType
        {
            get
            {
                // Enums are stored as their int values, and with nothing saved this yields
                // LoginType.None; renumbering the enum changes how saved values read back.
                return (LoginType)AppSettings.GetValueOrDefault(LoginTypeKey, (int)LoginType.None);
            }
            set
            {
                AppSettings.AddOrUpdateValue(LoginTypeKey, (int)value);
            }
        }
        #endregion

        /// <summary>
        /// Gets or sets the LoginInfo in the app settings.
        /// </summary>
        public static LoginInfo LoginInfo
        {
            get
            {
                // Reads the stored JSON, empty when absent, and gives FromJSON a new LoginInfo as
                // its second argument, where User below passes null.
                return AppSettings.GetValueOrDefault(LoginInfoKey, string.Empty).FromJSON<LoginInfo>(new LoginInfo());
       
            }
            set
            {
                AppSettings.AddOrUpdateValue(LoginInfoKey, value.ToJSON());
            }
        }



        #region Unit Setting

        /// <summary>
        /// Gets or sets the current volume unit the app settings.
        /// </summary>
        public static TVolume.Units CurrentVolumeUnit
        {
            get
            {
                // With nothing stored the volume unit reads back as LPerH_Lh; the pressure unit
                // below likewise reads back as MCA.
                return (TVolume.Units)AppSettings.GetValueOrDefault(VolumeUnitKey, (int)TVolume.Units.LPerH_Lh);
            }
            set
            {
                AppSettings.AddOrUpdateValue(VolumeUnitKey, (int)value);
            }
        }
        /// <summary>
        /// Gets or sets the current pressure unit the app settings.
        /// </summary>
        public static TPressure.Units CurrnetPressureUnit
        {
            get
            {
                return (TPressure.Units)AppSettings.GetValueOrDefault(PressureUnitKey, (int)TPressure.Units.MCA);
            }
            set
            {
                AppSettings.AddOrUpdateValue(PressureUnitKey, (int)value);
            }
        }

        #endregion



        /// <summary>
        /// Gets or sets the Current Language in the app settings.
        /// </summary>
        public static Lang CurrentLanguage
        {
            get
            {
                // With no language saved this returns Lang.N, which
                // LanguageManager.SelectedLocaleString answers by using the device culture.
                return (Lang)AppSettings.GetValueOrDefault(LanguageKey, (int)Lang.N);
            }
            set
            {
                AppSettings.AddOrUpdateValue(LanguageKey, (int)value);
            }
        }

        /// <summary>
        /// Gets or sets the Pin user in the app settings.
        /// </summary>
        public static string Pin
        {
            get
            {
                // An unset user PIN reads as an empty string; the admin PIN below has its own
                // non-empty default.
                return AppSettings.GetValueOrDefault(PinKey, string.Empty);
            }
            set
            {
                AppSettings.AddOrUpdateValue(PinKey, value);
            }
        }

        /// <summary>
        /// Gets or sets the Pin Admin in the app settings.
        /// </summary>
        public static string PinAdmin
        {
            get
            {
                return AppSettings.GetValueOrDefault(PinAdminKey, "000000");
            }
            set
            {
                AppSettings.AddOrUpdateValue(PinAdminKey, value);
            }
        }
        /// <summary>
        /// Gets or sets the ShowTutorial in the app settings.
        /// </summary>
        public static bool ShowTutorial
        {
            get
            {
                // Reads true until false has been stored.
                return AppSettings.GetValueOrDefault(ShowTutorialKey, true);
            }
            set
            {
                AppSettings.AddOrUpdateValue(ShowTutorialKey, value);
            }
        }

        /// <summary>
        /// Gets or sets the User in the app settings.
        /// </summary>
        public static UserModel User
        {
            get
            {
                return AppSettings.GetValueOrDefault(UserKey, string.Empty).FromJSON<UserModel>(null);
            }
            set
            {
                AppSettings.AddOrUpdateValue(UserKey, value.ToJSON());
            }
        }

        public static IList<ReportDto> Reports
        {
            // The list read back (empty when nothing is stored) is bound to the store, so Add,
            // Remove and the other edits persist at once.
            get => new SettingsList<ReportDto>(AppSettings, ListReportKey, AppSettings.GetValueOrDefault(ListReportKey, string.Empty).FromJSON(new List<ReportDto>()));
            // Replaces the stored list in one write with the JSON of the given list.
            set => AppSettings.AddOrUpdateValue(ListReportKey, value.ToJSON());
        }

        public static bool IsFilterOn
        {
            // Uses a literal key outside the constants region; it defaults to true, which makes
            // BleScanner scan only for the pump service UUID.
            get => AppSettings.GetValueOrDefault("IsFilterOn", true);
            set => AppSettings.AddOrUpdateValue("IsFilterOn", value);
        }

        /// <summary>
        /// Wraps a List&lt;T&gt; and rewrites the whole list as JSON under one key after each
        /// change made through it, while reads never write. Changing a property of an item taken
        /// from the list saves nothing until an edit goes through Add, Insert, Remove, RemoveAt,
        /// Clear or the indexer setter. An instance obtained earlier and edited later writes its
        /// own contents over whatever is stored by then.
        /// </summary>
        class SettingsList<T> : IList<T>
        {
            readonly ISettings _settings;
            readonly string _key;

            List<T> _internalList = new List<T>();

            public SettingsList(ISettings settings, string key, List<T> items)
            {
                _settings = settings;
                _key = key;
                _internalList = items;
            }

            public T this[int index] { get => _internalList[index]; set { _internalList[index] = value; SaveList(); } }

            public int Count => _internalList.Count;

            /// <summary>
            /// Forwards to List&lt;T&gt;, which reports false.
            /// </summary>
            public bool IsReadOnly => ((ICollection<T>)_internalList).IsReadOnly;

            public void Add(T item)
            {
                _internalList.Add(item);
                SaveList();
            }

            public void Clear()
            {
                _internalList.Clear();
                SaveList();
            }

            public bool Contains(T item) => _internalList.Contains(item);

            public void CopyTo(T[] array, int arrayIndex) => _internalList.CopyTo(array, arrayIndex);

            public IEnumerator<T> GetEnumerator() => _internalList.GetEnumerator();

            public int IndexOf(T item) => _internalList.IndexOf(item);

            public void Insert(int index, T item)
            {
                _internalList.Insert(index, item);
                SaveList();
            }

            public bool Remove(T item)
            {
                var removed = _internalList.Remove(item);
                // Only an actual removal triggers a save; removing an item that is not present
                // leaves the store untouched.
                if (removed)
                    SaveList();

                return removed;
            }

            public void RemoveAt(int index)
            {
                _internalList.RemoveAt(index);
                SaveList();
            }

            IEnumerator IEnumerable.GetEnumerator() => _internalList.GetEnumerator();

            /// <summary>
            /// Serializes the full list each time, so the cost of every edit grows with the list
            /// length.
            /// </summary>
            void SaveList()
            {
                _settings.AddOrUpdateValue(_key, _internalList.ToJSON());
            }
        }
    }
}
