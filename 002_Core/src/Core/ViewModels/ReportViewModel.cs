using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CORE.Services;
using CORE.Services.Dto;

namespace CORE.ViewModels
{
    /// <summary>
    /// Installation reports: sent to the server when online, else kept on the phone (ServiceLocal).
    /// </summary>
    public static class ReportViewModel
    {
        /// <summary>
        /// The server's reports (when online), then the ones kept on the phone.
        /// </summary>
        public static async Task<List<ReportModel>> TryGetReports(Action<int> progress)
        {
            var list = new List<ReportDto>();
            if (await NetUtils.HasInternetAndLogin())
                list.AddRange((await AppViewModel.Wrap(NetUtils.Service.GetReports()))?.data.Select(r => r.report) ?? new ReportDto[0]);
            progress?.Invoke(50);
            list.AddRange((await new ServiceLocal().GetReports()).data.Select(r => r.report));
            progress?.Invoke(100);
            return list.Select(r => r.ToModel()).ToList();
        }

        public static async Task<bool> TryNewReport(ReportModel report)
        {
            if (await NetUtils.HasInternetAndLogin())
            {
                if (await AppViewModel.Wrap(NetUtils.Service.NewReportAsync(report.ToDto())) == null)
                    return false;
            }
            else
            {
                await new ServiceLocal().NewReportAsync(report.ToDto());
                AppViewModel.Toast(TAlert.NoInternet);
            }
            StorageHelper.Pop("report_info");
            return true;
        }
    }
}
