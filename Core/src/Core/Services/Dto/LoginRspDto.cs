
/*
 * Login reply body holding the user record and a token string.
 */
namespace CORE.Services.Dto
{
    public class LoginRspDto
    {
        public UserDto user { get; set; }

        public string token { get; set; }
    }
}
