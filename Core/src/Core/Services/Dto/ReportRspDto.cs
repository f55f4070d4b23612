
/*
 * Reply wrapper holding a single report.
 */
namespace CORE.Services.Dto
{
    public class ReportRspDto
    {
        public ReportDto report { get; set; }
    }
}
