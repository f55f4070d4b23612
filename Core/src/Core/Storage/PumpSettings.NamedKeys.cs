/*
 * Stores app preferences in AppSettings, each under a key equal to its property name through
 * nameof, so renaming a property changes its key and loses the stored value. When nothing is
 * stored, reads fall back to defaults: an empty token, saving off, the UI culture's two-letter
 * code for Language (for example "it" under an Italian UI), and hidden passwords.
 */
using System.Collections.Generic;
using CORE.Extensions;
using CORE.Language;
using CORE.Model;
using CORE.Services.Dto;
using CORE.ViewModels;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.Settings;
using Plugin.Settings.Abstractions;

namespace CORE.Storage
{
	public static partial class Settings
	{
		#region Setting Constants

		private const string SettingsDefault = "";

		#endregion


		public static string Token
		{
			get => AppSettings.GetValueOrDefault(nameof(Token), SettingsDefault);
			set => AppSettings.AddOrUpdateValue(nameof(Token), value);
		}
		public static bool EnabledSave
		{
			get => AppSettings.GetValueOrDefault(nameof(EnabledSave), false);
			set => AppSettings.AddOrUpdateValue(nameof(EnabledSave), value);
		}

		public static string Language
		{
			get => AppSettings.GetValueOrDefault(nameof(Language), System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName);
			set
			{
				AppSettings.AddOrUpdateValue(nameof(Language), value);
			}
		}
		public static bool HidePassword
		{
			get => AppSettings.GetValueOrDefault(nameof(HidePassword), true);
			set => AppSettings.AddOrUpdateValue(nameof(HidePassword), value);
		}

		public static List<AlarmViewModel> Alarms
		{
			// When nothing is stored, each read returns a new empty list, so items added to it are
			// kept only if the list is assigned back.
			get => AppSettings.GetValueOrDefault(nameof(Alarms), new List<AlarmViewModel>());
			set => AppSettings.AddOrUpdateValue(nameof(Alarms), value);
		}
	}
}
