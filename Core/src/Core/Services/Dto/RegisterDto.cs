/*
 * Holds three data shapes: the registration fields sent as RegisterDto, a named alarm with its
 * times, and a GPS point read from the JSON fields lat and long.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace CORE.Services.Dto
{
	public class RegisterDto
	{
		public string email { get; set; }

		public string name { get; set; }

		public string pin { get; set; }

		public string company_name { get; set; }

		public string nation { get; set; }
	}

	public class Alarm
	{
		public string Name { get; set; }

		public List<DateTime> Times { get; set; }
	}

	public class ReportGps
	{
		[JsonProperty("lat")]
		public double Latitude { get; set; }

		[JsonProperty("long")]
		public double Longitude { get; set; }

		/// <summary>
		/// Gives latitude, then longitude, joined by a comma; for example, 45.5 and 9.2 give
		/// "45.5,9.2".
		/// </summary>
		public override string ToString()
		{
			return $"{Latitude},{Longitude}";
		}
	}
}
