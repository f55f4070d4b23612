/*
 * Profile fields sent when a user edits their data; the lowercase names serialize unchanged as
 * JSON keys.
 */
using Refit;

namespace CORE.Services.Dto
{
    public class ChangeDataDto
    {
        public string email { get; set; }
        public string name { get; set; }
        public string company_name { get; set; }
        public string nation { get; set; }
    }
}
