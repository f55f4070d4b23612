/*
 * Maps between service DTOs and the app's models: a login response becomes a UserModel, reports
 * convert both ways between ReportDto and ReportModel, and a manual response becomes a ManualModel
 * whose model and language are parsed from strings. Every method is an extension method that
 * copies fields one by one, so the source, and for logins its nested user, must be non-null.
 */
using CORE.Extensions;
using CORE.Language;
using CORE.Model;
using CORE.Services.Dto;

namespace CORE
{
	public static class Converter
	{
		/// <summary>
		/// Reads only the nested user object; the caller reads the token from the same response.
		/// </summary>
		public static UserModel ToModel(this LoginRspDto rsp)
		{
			return new UserModel
			{
				Id = rsp.user.id,
				Company = rsp.user.company_name,
				Installer = rsp.user.name,
				Email = rsp.user.email,
				Pin = rsp.user.pin
			};
		}

		/// <summary>
		/// SendEmail is derived rather than copied: a null or empty email gives false, any other
		/// email gives true.
		/// </summary>
		public static ReportModel ToModel(this ReportDto rsp)
		{
			return new ReportModel
			{
				Address = rsp.adr_pomp_inst,
				Gps = rsp.gps,
				Company = rsp.company_name,
				Name = rsp.report_name,
				Date = IntExtensions.ToDateTime(rsp.created_at),
				Email = rsp.email,
				WorkingPoint = rsp.graphic,
				PumpName = rsp.pump_name,
				InstallationId = rsp.installation_id,
				Installer = rsp.name,
				InstallationOverview = rsp.upload_files,
				Notes = rsp.note,
				OperatingMode = rsp.mode_function,
				Power = rsp.inst_com_energy,
				Pressure = rsp.pressure,
				Rotation = rsp.speed_engine,
				SendEmail = !string.IsNullOrEmpty(rsp.email),
				Shutdowns = rsp.on_number,
				TotalEnergy = rsp.total_consumtion,
				Volume = rsp.volume,
				Worktime = rsp.time_function
			};
		}

		/// <summary>
		/// SendEmail has no DTO field and is dropped. created_at is rebuilt from Date.Value, so
		/// Date must be set.
		/// </summary>
		public static ReportDto ToDto(this ReportModel model)
		{
			return new ReportDto
			{
				adr_pomp_inst = model.Address,
				gps = model.Gps,
				report_name = model.Name,
				company_name = model.Company,
				created_at = IntExtensions.FromDateTime(model.Date.Value),
				graphic = model.WorkingPoint,
				pump_name = model.PumpName,
				installation_id = model.InstallationId,
				name = model.Installer,
				upload_files = model.InstallationOverview,
				note = model.Notes,
				mode_function = model.OperatingMode,
				inst_com_energy = model.Power,
				pressure = model.Pressure,
				speed_engine = model.Rotation,
				email = model.Email,
				on_number = model.Shutdowns,
				total_consumtion = model.TotalEnergy,
				volume = model.Volume,
				time_function = model.Worktime
			};
		}

		/// <summary>
		/// The link is the server path from Core.Constants.OnServer followed by the relative path
		/// from the response.
		/// </summary>
		public static ManualModel ToModel(this ManualRspDto rsp)
		{
			return new ManualModel
			{
				Model = EModelExtensions.GetModelFromString(rsp.model),
				Language = LanguageManager.GetLangFromString(rsp.lan),
				Link = Core.Constants.OnServer("http://pumps.example/") + rsp.link
			};
		}
	}
}
