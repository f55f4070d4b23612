using CORE.Extensions;
using CORE.Language;
using CORE.Model;
using CORE.Services.Dto;

namespace CORE
{
	public static class Converter
	{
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

		public static ReportDto ToDto(this ReportModel rsp)
		{
			return new ReportDto
			{
				adr_pomp_inst = rsp.Address,
				gps = rsp.Gps,
				report_name = rsp.Name,
				company_name = rsp.Company,
				created_at = IntExtensions.FromDateTime(rsp.Date.Value),
				graphic = rsp.WorkingPoint,
				pump_name = rsp.PumpName,
				installation_id = rsp.InstallationId,
				name = rsp.Installer,
				upload_files = rsp.InstallationOverview,
				note = rsp.Notes,
				mode_function = rsp.OperatingMode,
				inst_com_energy = rsp.Power,
				pressure = rsp.Pressure,
				speed_engine = rsp.Rotation,
				email = rsp.Email,
				on_number = rsp.Shutdowns,
				total_consumtion = rsp.TotalEnergy,
				volume = rsp.Volume,
				time_function = rsp.Worktime
			};
		}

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
