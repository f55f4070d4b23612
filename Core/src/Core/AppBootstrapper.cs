/*
 * Sets up the app once at start. It registers the service factory with Splat's locator and tells
 * ObjectMapper how to turn each server DTO into a model and back. Extension methods here also
 * reshape server lists directly: action records become a year, month and day calendar, assistance
 * centers are grouped by city, and "lat;long" strings become positions. Exceptions are logged by
 * sending their message to App Center Analytics.
 */
using Ralrarex.Core.Utils;
using Ralrarex.Core.Extensions;
using Core.Dto;
using Core.Extensions;
using Core.Model;
using Core.Services;
using Microsoft.AppCenter.Analytics;
using Splat;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Core
{
    public class AppException
        : Exception
    {
        /// <summary>
        /// Takes the wrapped exception's message, or null when ex is null. It sets the "app_ex"
        /// entry so handlers can tell it apart from other exceptions.
        /// </summary>
        public AppException(Exception ex) : base(ex?.Message)
        {
            Exception = ex;
            Data["app_ex"] = true;
        }

        public Exception Exception { get; }

        /// <summary>
        /// Starts false and is left for handlers to set once they have dealt with the exception.
        /// </summary>
        public bool HasHandle { get; set; } = false;
    }

    public static class AppBootstrapper
	{
		public static ILogger Logger { get; } = new DebugLogger();

		private static bool _isInitialized = false;

		public static void Initialize()
		{
			// A static flag makes later calls return at once, so registration and maps are set up
			// only once.
			if (_isInitialized)
				return;

			_isInitialized = true;

            RegisterServices();
			CreateObjectMapper();
		}

		public static void LogEx(this Exception ex)
		{
			try
			{
				// Only the message is sent. Any error from tracking itself is swallowed, so
				// logging never throws.
				Analytics.TrackEvent(ex.Message);
			}
			catch { }
		}

		private static void RegisterServices()
		{
            // Splat calls this factory on each resolve; ActionsManager resolves it just once, into
            // a static field.
            Locator.CurrentMutable.Register(() => new AppService(), typeof(Services.IAppService));
		}

		private static void CreateObjectMapper()
		{
            ObjectMapper.CreateMap<TruckModel, TruckDto>(model =>
            {
                return new TruckDto
                {
                    cover_name = model.CoverName ?? "Empty",
                    name_number = model.Name,
                    code = model.Code,
                    guid = model.Device.ToString(),
                };
            });

            ObjectMapper.CreateMap<List<TruckDto>, List<TruckModel>>(dto =>
            {
                var list = new List<TruckModel>();
                foreach (var item in dto)
                {
                    list.Add(item.Map<TruckModel>());
                }
                return list;
            });

            ObjectMapper.CreateMap<TruckDto, TruckModel>(dto =>
            {
                var model = new TruckModel
                {
                    CoverName = dto.cover_name,
                    Name = dto.name_number,
                    Code = dto.code
                };

                // A missing or unparsable guid becomes Guid.Empty instead of failing the mapping.
                if (!string.IsNullOrEmpty(dto.guid) && Guid.TryParse(dto.guid, out var device))
                    model.Device = device;
                else
                    model.Device = Guid.Empty;

                return model;
            });

            ObjectMapper.CreateMap<ActionToSendModel, ActionToSendDto>(model =>
            {
                return new ActionToSendDto
                {
                    cover_name = model.CoverName,
                    code = model.Code,
                    name_number = model.Name,
                    action = (int)model.Action,
                    date = model.Date.FromDateTime()
                };
            });

            ObjectMapper.CreateMap<VersionRequestDto, VersionModel>(dto =>
            {
                return new VersionModel
                {
                    TelranexVersion = dto.telranex_version,
                    TelranexFirmwareUrl = dto.telranex_firmware,
                    BleVersion = dto.ble_version,
                    BleFirmwareUrl = dto.ble_firmware
                };
            });

            // Builds one InterventionForTruck per array element, in the server's order, holding
            // every intervention of that element.
            ObjectMapper.CreateMap<InterventionDto[], InterventionModel>(dto =>
            {
                var model = new InterventionModel() { Interventions = new List<InterventionForTruck>() };
                foreach (var truckDto in dto)
                {
                    var truckInterventions = new InterventionForTruck
                    {
                        Code = truckDto.code,
                        Interventions = new List<Intervention>()
                    };
                    foreach (var item in truckDto.interventions)
                    {
                        var intervention = new Intervention
                        {
                            Id = item.intervention_id,
                            Date = item.created_at.ToDateTime(),
                            Parts = item.name_parts,
                            ServiceName = item.service_name,
                            Notes = item.notes
                        };

                        truckInterventions.Interventions.Add(intervention);
                    }
                    model.Interventions.Add(truckInterventions);
                }
                return model;
            });

            ObjectMapper.CreateMap<LoginRequestDto, LoginModel>(dto =>
            {
                return new LoginModel
                {
                    Sound = dto.user.sound == 1
                };
            });

            ObjectMapper.CreateMap<RegisterModel, RegisterDto>(model =>
            {
                return new RegisterDto
                {
                    street = model.Street,
                    cap = model.Cap,
                    city = model.City,
                    nation = model.Nation.Name,
                    company_name = model.Company,
                    email = model.Email,
                    phone = model.CountryCode.Code + model.Phone,
                    pin = model.Pin,
                    pin_confirmation = model.Pin,
                    vta = model.VTA,
                    sound = model.Sound ? 1 : 0,
                    terms_and_cond = model.Privacy4 ? 1 : 0
                };
            });

            ObjectMapper.CreateMap<RegisterRequestDto, RegisterRequestModel>(dto =>
            {
                return new RegisterRequestModel
                {
                    Id = dto.user_id,
                    Address = dto.address,
                    Company = dto.company_name,
                    Email = dto.email,
                    Phone = dto.phone,
                    Pin = dto.pin,
                    VTA = dto.vta
                };
            });
        }

        /// <summary>
        /// Builds a calendar tree from the earliest action's month up to the current month.
        /// Example: if the earliest action is in November of the year before last, that year gets
        /// months 11 and 12, last year gets all twelve, and this year gets months 1 through the
        /// current one. Every day of an included month gets an entry. An empty list uses now as the
        /// earliest date, which gives just the current month.
        /// </summary>
        public static ActionsModel MapToActionsModel(this IList<ActionsDto> list)
        {
            var items = list.Select(x => new ActionModel { Date = x.date.ToDateTime(), Type = (ActionType)x.action });
            var minDate = items.Any() ? items.Min(a => a.Date) : DateTime.Now;
            Dictionary<int, ActionsYear> years = new Dictionary<int, ActionsYear>();
            for (int year = minDate.Year; year <= DateTime.Now.Year; year++)
            {
                var whereYear = items.Where(x => x.Date.Year == year);
                if (year >= minDate.Year && year <= DateTime.Now.Year)
                {
                    Dictionary<int, ActionsMonth> months = new Dictionary<int, ActionsMonth>();
                    for (int month = 1; month <= 12; month++)
                    {
                        var whereMonth = (whereYear.Any() ? whereYear.Where(x => x.Date.Month == month) : new List<ActionModel>());
                        // Leaves out months before the earliest action's month in the first year,
                        // and months after the current one in the current year.
                        if (year >= minDate.Year && (year != minDate.Year || month >= minDate.Month) && year <= DateTime.Now.Year && (year != DateTime.Now.Year || month <= DateTime.Now.Month))
                        {
                            Dictionary<int, ActionsDay> days = new Dictionary<int, ActionsDay>();
                            var daysInMonth = DateTime.DaysInMonth(year, month);
                            for (int day = 1; day <= daysInMonth; day++)
                            {
                                // A month without actions gives null Data on every day. A month
                                // with actions gives each day a list, which is empty for days with
                                // none. Example: one action on day 3 leaves day 3 with one item
                                // and the other days with empty lists.
                                days.Add(day, new ActionsDay { Day = day, Data = whereMonth.Any() ? whereMonth.Where(x => x.Date.Day == day).ToList() : null });
                            }
                            months.Add(month, new ActionsMonth { Year = year, Month = month, Days = days });
                        }
                    }
                    years.Add(year, new ActionsYear { Year = year, Months = months });
                }
            }
            var model = new ActionsModel { Years = years };
            return model;
        }

        public static AssistanceCenterModel MapToAssistanceModel(this IList<AssistanceCentersDto> list)
        {
            // The list starts with a placeholder entry that holds the select prompt and no
            // centers.
            var model = new AssistanceCenterModel
            {
                AssistanceCitys = new List<AssistanceCity>
				{
					new AssistanceCity { City = Screens.TAssistance.Select }
				}
            };
            // Cities are made distinct and matched ignoring case, so two spellings differing only
            // in case make one city; the first spelling names it.
            var cities = list.Select(x => x.city).Distinct(StringComparer.OrdinalIgnoreCase).OrderBy(x => x);
            foreach (var city in cities)
            {
                model.AssistanceCitys.Add(new AssistanceCity
                {
                    City = city,
                    AssistanceCenters = list.Where(x => x.city.Equals(city, StringComparison.OrdinalIgnoreCase)).Select(x => new AssistanceCenter
                    {
                        Location = x.title,
                        Address = x.address,
                        Phone = x.phone,
                        Position = MapToPosition(x.position),
                        Email = x.email,
                        Reference = x.reference
                    }).ToList()
                });
            }
            return model;
        }

        /// <summary>
        /// Example: "45.5;9.2" gives latitude 45.5 and longitude 9.2. Anything other than exactly
        /// two parts returns null. A null string or an unparsable number is caught and also gives
        /// null.
        /// </summary>
        public static Position MapToPosition(this string location)
        {
            try
            {
                string[] latLong = location.Split(';');
                if (latLong.Count() != 2)
                    return null;
                // The server writes a dot as decimal separator whatever the device's language.
                double latitude = Double.Parse(latLong[0], System.Globalization.CultureInfo.InvariantCulture);
                double longitude = Double.Parse(latLong[1], System.Globalization.CultureInfo.InvariantCulture);
                return new Position { Latitude = latitude, Longitude = longitude };
            }
            catch
            {
                return null;
            }
        }
    }
}
