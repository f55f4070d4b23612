
/*
 * Reply item holding model, lan and link strings.
 */
namespace CORE.Services.Dto
{
    public class ManualRspDto
    {
        public string model { get; set; }
       
        public string lan { get; set; }
        
        public string link { get; set; }
    }
}
