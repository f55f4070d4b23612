/*
 * Implements IService in two ways. An admin pin is checked locally against stored settings. Remote
 * calls go to the reports server. Most are forwarded to a Refit client generated from IService
 * itself, with authorized calls given a bearer header by GetToken. Report upload uses a RestSharp
 * client instead, because it sends form fields and files. Token is static, so one value is shared
 * by every Service instance and decides IsOnline.
 */
using CORE.Extensions;
using CORE.Services.Dto;
using Newtonsoft.Json;
using Plugin.Connectivity;
using Refit;
using RestSharp;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using static Ralrarex.Common.Messages;

namespace CORE
{
    public class Service : IService
    {
        private readonly IService _api = RestService.For<IService>(Core.Constants.OnServer("https://reports.example"), new RefitSettings(new NewtonsoftJsonContentSerializer()));
        private readonly RestClient _restClient = new RestClient(Core.Constants.OnServer("https://reports.example"));

        public static string Token { get; set; }

        /// <summary>
        /// Online here means only that a token is held; no server contact is made.
        /// </summary>
        public static bool IsOnline => !string.IsNullOrEmpty(Token);

        /// <summary>
        /// A non-empty argument wins over the stored token. With token "" and Token "abc" the
        /// header is "Bearer abc"; with both empty it is "Bearer " alone.
        /// </summary>
        private string GetToken(string token) => $"Bearer {(string.IsNullOrEmpty(token) ? Token : token)}";

        public Task<bool> LoginAdmin(string pin) => Task.Run(() =>
        {
            return pin == Storage.Settings.PinAdmin;
        });

        public Task<bool> ChangePinAdmin(string pin, string newPin) => Task.Run(() =>
        {
            // Succeeds only when the current pin has exactly Builder.EmployeeMinPinSize characters
            // and equals the stored admin pin. The new pin is stored without a length check.
            if (pin.Length == Builder.EmployeeMinPinSize && pin == Storage.Settings.PinAdmin)
            {
                Storage.Settings.PinAdmin = newPin;
                return true;
            }
            else return false;
        });

        /// <summary>
        /// Register, Login and ResetPin pass no authorization header.
        /// </summary>
        public Task<ResponseDto<object>> Register(RegisterDto userData) => _api.Register(userData);
        public Task<ResponseDto<LoginRspDto>> Login(string pin, string email) => _api.Login(pin, email);
        public Task<ResponseDto<LoginRspDto>> ChangePin(string pin, string newPin, string token = "") => _api.ChangePin(pin, newPin, GetToken(token));
        public Task<ResponseDto<LoginRspDto>> ResetPin(string email) => _api.ResetPin(email);
        public Task<ResponseDto<LoginRspDto>> ChangeUserData(ChangeDataDto userData, string token = "") => _api.ChangeUserData(userData, GetToken(token));
        public Task<ResponseDto<ReportRspDto>> GetReports(string token = "") => _api.GetReports(GetToken(token));
        public Task<ResponseDto<ManualRspDto>> GetManuals(string token = "") => _api.GetManuals(GetToken(token));

        public Task<ResponseDto<object>> NewReportAsync(ReportDto report, string token = "")
        {
            var tSrc = new TaskCompletionSource<ResponseDto<object>>();
            // The request is built and sent on a thread-pool thread. The caller gets the
            // completion source's task, which finishes only from the RestSharp callback.
            ThreadPool.QueueUserWorkItem(_ =>
            {
                var rRequest = new RestRequest("/api/report/insert", Method.POST);
                rRequest.AddHeader("Authorization", GetToken(token));
                // Form keys come from nameof, so renaming a ReportDto property changes the field
                // name the server receives.
                rRequest.AddParameter(nameof(report.report_name), report.report_name);
                rRequest.AddParameter(nameof(report.created_at), report.created_at);
                rRequest.AddParameter(nameof(report.company_name), report.company_name);
                rRequest.AddParameter(nameof(report.adr_pomp_inst), report.adr_pomp_inst);
                // The gps object travels as a single JSON text field.
                rRequest.AddParameter(nameof(report.gps), report.gps.ToJSON());
                rRequest.AddParameter(nameof(report.name), report.name);
                rRequest.AddParameter(nameof(report.time_function), report.time_function);
                rRequest.AddParameter(nameof(report.on_number), report.on_number);
                rRequest.AddParameter(nameof(report.total_consumtion), report.total_consumtion);
                rRequest.AddParameter(nameof(report.mode_function), report.mode_function);
                rRequest.AddParameter(nameof(report.volume), report.volume);
                rRequest.AddParameter(nameof(report.pressure), report.pressure);
                rRequest.AddParameter(nameof(report.speed_engine), report.speed_engine);
                rRequest.AddParameter(nameof(report.inst_com_energy), report.inst_com_energy);
                rRequest.AddParameter(nameof(report.installation_id), report.installation_id);
                rRequest.AddParameter(nameof(report.pump_name), report.pump_name);
                rRequest.AddParameter(nameof(report.note), report.note);
                if (!string.IsNullOrEmpty(report.email)) rRequest.AddParameter(nameof(report.email), report.email);
                // Paths missing on disk are skipped instead of failing the upload.
                if (File.Exists(report.graphic)) rRequest.AddFile(nameof(report.graphic), report.graphic);
                for (int i = 0; i < report.upload_files.Count; i++)
                {
                    // Keys keep the original index. If the second of three paths is missing, the
                    // parts sent are upload_files[img0] and upload_files[img2].
                    if (File.Exists(report.upload_files[i])) rRequest.AddFile($"upload_files[img{i}]", report.upload_files[i]);
                }

                var handle = _restClient.ExecuteAsync<ResponseDto<object>>(rRequest, resp =>
                {
                    if (resp.IsSuccessful)
                    {
                        tSrc.TrySetResult(resp.Data);
                    }
                    else
                    {
                        // On a failed response, the body is read as the server's response shape. A
                        // valid body still completes the task normally, an invalid one faults it
                        // with its AppException, and a body parsing to null gives a null result.
                        var parsedResponse = JsonConvert.DeserializeObject<ResponseDto<object>>(resp.Content);
                        if (parsedResponse != null)
                        {
                            if (parsedResponse.IsValid)
                            {
                                tSrc.TrySetResult(parsedResponse);
                            }
                            else tSrc.TrySetException(parsedResponse.AppException);
                        }
                        else tSrc.TrySetResult(null);
                    }
                });
            });

            return tSrc.Task;
        }

        public Task<ResponseDto<object>> LogoutAsync(object param, string token = "") => _api.LogoutAsync(param, GetToken(token));
    }
}
