/*
 * User record as the service sends it, including the pin string.
 */
using CORE.Model;
using CORE.Storage;

namespace CORE.Services.Dto
{
    public class UserDto
    {
        public int id { get; set; }
        public string email { get; set; }
        public string company_name { get; set; }
        public string name { get; set; }
        public string pin { get; set; }
    }
}
