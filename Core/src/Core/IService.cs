using System.Threading.Tasks;
using CORE.Extensions;
using CORE.Services.Dto;
using Refit;

namespace CORE
{
    /// <summary>
    /// Refit creates implementations only for members that have an HTTP attribute. LoginAdmin,
    /// ChangePinAdmin and NewReportAsync have none.
    /// </summary>
    public interface IService
    {
        Task<bool> LoginAdmin(string pin);
        Task<bool> ChangePinAdmin(string pin,string newPin);

        /// <summary>
        /// The token is sent as the raw Authorization header value, so the caller must add any
        /// scheme prefix.
        /// </summary>
        [Post("/api/auth/logout")]
        Task<ResponseDto<object>> LogoutAsync([Body(BodySerializationMethod.UrlEncoded)] object param, [Header("Authorization")] string token = "");


        [Post("/api/user/register")]
        Task<ResponseDto<object>> Register([Body(BodySerializationMethod.Serialized)]RegisterDto userData);

        /// <summary>
        /// The aliased parameters pin and email go as multipart form data, not in the address.
        /// </summary>
        [Multipart]
        [Post("/api/auth/login")]
        Task<ResponseDto<LoginRspDto>> Login([AliasAs("pin")] string pin, [AliasAs("email")] string email);

        /// <summary>
        /// If token is left empty, the Authorization header is sent with an empty value. Both PINs go
        /// as multipart form data.
        /// </summary>
        [Multipart]
        [Post("/api/user/change-pin")]
        Task<ResponseDto<LoginRspDto>> ChangePin([AliasAs("pin")] string pin, [AliasAs("new_pin")] string newPin, [Header("Authorization")] string token = "");

        [Post("/api/user/reset-pin")]
        Task<ResponseDto<LoginRspDto>> ResetPin([AliasAs("email")] string email);

        [Post("/api/user/edit_profile")]
        Task<ResponseDto<LoginRspDto>> ChangeUserData([Body(BodySerializationMethod.Serialized)]ChangeDataDto userData,[Header("Authorization")] string token = "");

        Task<ResponseDto<object>> NewReportAsync(ReportDto report, string token = "");

        [Get("/api/reports")]
        Task<ResponseDto<ReportRspDto>> GetReports([Header("Authorization")] string token = "");

        [Get("/api/manual")]
        Task<ResponseDto<ManualRspDto>> GetManuals([Header("Authorization")] string token = "");
    }
}
