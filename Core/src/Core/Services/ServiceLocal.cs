/*
 * Implements IService entirely on local settings, so the app can register, log in, change PINs and
 * keep reports with no server. Each call does its settings work on the thread pool through
 * Task.Run and answers with the same response shapes as the remote service. A successful login
 * returns the fixed token "token"; once that is stored as the shared service token, IsOnline
 * becomes true. Failures don't throw: they come back as a response with status_code 404 and a
 * "Wrong PIN" error.
 */
using CORE.Extensions;
using CORE.Language;
using CORE.Model;
using CORE.Services.Dto;
using CORE.Storage;
using Refit;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using static Ralrarex.Common.Messages;

namespace CORE.Services
{
	public class ServiceLocal : IService
	{
		/// <summary>
		/// The session counts as online while the shared service token is non-empty; logging out
		/// clears that token.
		/// </summary>
		public bool IsOnline => !string.IsNullOrEmpty(Service.Token);

		public Task<bool> LoginAdmin(string pin)
		{
			// Compares against the stored admin PIN only; unlike ChangePinAdmin, this does no
			// length check.
			return Task.Run(() => pin == Settings.PinAdmin);
		}

		public Task<bool> ChangePinAdmin(string pin, string newPin)
		{
			return Task.Run(() =>
			{
				// The admin PIN changes only when the old PIN has the employee PIN length and
				// matches the stored one; newPin is stored as given.
				if (pin.Length == Builder.EmployeeMinPinSize && pin == Settings.PinAdmin)
				{
					Settings.PinAdmin = newPin;
					return true;
				}

				return false;
			});
		}

		public Task<ResponseDto<object>> Register(RegisterDto userData)
		{
			return Task.Run(() =>
			{
				// Registration overwrites any existing user and PIN, and the local user id is
				// always 0.
				Settings.Pin = userData.pin;
				Settings.User = new UserModel
				{
					Id = 0,
					Company = userData.company_name,
					Email = userData.email,
					Installer = userData.name,
					Pin = userData.pin
				};

				return new ResponseDto<object>
				{
					data = new List<object>()
				};
			});
		}

		public Task<ResponseDto<LoginRspDto>> Login(string pin, string email)
		{
			return Task.Run<ResponseDto<LoginRspDto>>(() =>
			{
				// Only the PIN is checked; the email argument is never compared. Settings.User
				// must exist, because its fields fill the response.
				if (pin == Settings.Pin)
				{
					return new ResponseDto<LoginRspDto>
					{
						data = new List<LoginRspDto>
						{
							new LoginRspDto
							{
								token = "token",
								user = new UserDto()
								{
									id = Settings.User.Id,
									company_name = Settings.User.Company,
									email = Settings.User.Email,
									name = Settings.User.Installer,
									pin = Settings.User.Pin
								}
							}
						}
					};
				}

				// A failed login returns a response with no data list, only the status and the
				// error.
				return new ResponseDto<LoginRspDto>
				{
					status_code = 404,
					errors = new List<string>
					{
						"Wrong PIN"
					}
				};
			});
		}

		public Task<ResponseDto<LoginRspDto>> ChangePin(string pin, string newPin, string token = "")
		{
			return Task.Run(() =>
			{
				// The old PIN must have the app PIN length and match the stored one. The new PIN
				// then replaces both Settings.Pin and the user's copy, and the user is assigned
				// back so the change is saved.
				if (pin.Length == Builder.AppMinPinSize && pin == Settings.Pin)
				{
					Settings.Pin = newPin;
					var user = Settings.User;
					user.Pin = newPin;
					Settings.User = user;
					return new ResponseDto<LoginRspDto>
					{
						data = new List<LoginRspDto>
						{
							new LoginRspDto
							{
								token = "token",
								user = new UserDto()
								{
									id = Settings.User.Id,
									company_name = Settings.User.Company,
									email = Settings.User.Email,
									name = Settings.User.Installer,
									pin = Settings.User.Pin
								}
							}
						}

					};
				}

				return new ResponseDto<LoginRspDto>
				{
					status_code = 404,
					errors = new List<string>
					{
						"Wrong PIN"
					}
				};
			});
		}

		public Task<ResponseDto<LoginRspDto>> ResetPin(string email)
		{
			return Task.Run(() =>
			{
				// No PIN is actually reset: the stored user comes back unchanged, with null fields
				// and id 0 when no user exists; the email is ignored.
				var user = Settings.User;
				return new ResponseDto<LoginRspDto>
				{
					data = new List<LoginRspDto>
					{
						new LoginRspDto
						{
							token = "token",
							user = new UserDto()
							{
								id = user?.Id ?? 0,
								company_name = user?.Company,
								email = user?.Email,
								name = user?.Installer,
								pin = user?.Pin
							}
						}
					}
				};
			});
		}

		public Task<ResponseDto<LoginRspDto>> ChangeUserData(ChangeDataDto userData, string token = "")
		{
			return Task.Run(() =>
			{
				// A user is created when none is stored; Id and Pin are kept from the existing
				// user.
				var user = Settings.User ?? new UserModel();
				user.Company = userData.company_name;
				user.Email = userData.email;
				user.Installer = userData.name;

				Settings.User = user;

				return new ResponseDto<LoginRspDto>
				{
					data = new List<LoginRspDto>
					{
						new LoginRspDto
						{
							token = "token",
							user = new UserDto()
							{
								id = Settings.User.Id,
								company_name = Settings.User.Company,
								email = Settings.User.Email,
								name = Settings.User.Installer,
								pin = Settings.User.Pin
							}
						}
					}
				};
			});
		}

		public Task<ResponseDto<object>> NewReportAsync(ReportDto report, string token = "")
		{
			return Task.Run(() =>
			{
				// The report list is created the first time a report is added.
				if (Settings.Reports == null)
				{
					Settings.Reports = new List<ReportDto>();
				}

				Settings.Reports.Add(report);
				return new ResponseDto<object>();
			});
		}

		public Task<ResponseDto<ReportRspDto>> GetReports(string token = "")
		{
			return Task.Run(() =>
			{
				// Each stored report is wrapped in a ReportRspDto; with no reports the list is
				// empty, not null.
				return new ResponseDto<ReportRspDto>
				{
					data = Settings.Reports == null ? new List<ReportRspDto>() : Settings.Reports.Select(r => new ReportRspDto
					{
						report = r
					}).ToList()
				};
			});
		}

		public Task<ResponseDto<object>> LogoutAsync(object param, string token = "")
		{
			// Logging out needs no local work, so an empty response is returned at once.
			return Task.FromResult(new ResponseDto<object>());
		}

		public Task<ResponseDto<ManualRspDto>> GetManuals(string token = "")
		{
			return Task.Run(() =>
			{
				// No manuals are stored locally, so the response carries no data.
				return new ResponseDto<ManualRspDto>();
			});
		}
	}
}
