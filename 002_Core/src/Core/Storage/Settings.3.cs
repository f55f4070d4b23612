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
	public static class Settings
	{
		private static ISettings AppSettings => CrossSettings.Current;

		#region Setting Constants

		private const string SettingsDefault = "";

		#endregion


		public static string PinAdmin
		{
			get => AppSettings.GetValueOrDefault(nameof(PinAdmin), "111119");
			set => AppSettings.AddOrUpdateValue(nameof(PinAdmin), value);
		}
		public static string Pin
		{
			get => AppSettings.GetValueOrDefault(nameof(Pin), "11119");
			set => AppSettings.AddOrUpdateValue(nameof(Pin), value);
		}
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
		public static LoginType LoginType
		{
			get => AppSettings.GetValueOrDefault(nameof(LoginType), LoginType.None);
			set
			{
				if (value == LoginType.Admin)
				{
					Reports = null;
				}

				AppSettings.AddOrUpdateValue(nameof(LoginType), value);
			}
		}

		public static string Language
		{
			get => AppSettings.GetValueOrDefault(nameof(Language), L.GetOsLanguage());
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

		public static LoginInfo LoginInfo
		{
			get => AppSettings.GetValueOrDefault(nameof(LoginInfo), new LoginInfo());
			set => AppSettings.AddOrUpdateValue(nameof(LoginInfo), value);
		}
		public static List<ReportDto> Reports
		{
			get => AppSettings.GetValueOrDefault(nameof(Reports), new List<ReportDto>());
			set => AppSettings.AddOrUpdateValue(nameof(Reports), value);
		}
		public static UserModel User
		{
			get => AppSettings.GetValueOrDefault(nameof(User), null);
			set => AppSettings.AddOrUpdateValue(nameof(User), value);
		}
		public static List<AlarmDto> Alarms
		{
			get => AppSettings.GetValueOrDefault(nameof(Alarms), new List<AlarmDto>());
			set => AppSettings.AddOrUpdateValue(nameof(Alarms), value);
		}
	}
}
