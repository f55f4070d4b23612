using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CORE.Services;

namespace CORE.ViewModels
{
    /// <summary>
    /// Installation reports: on the server when online, else (offline or as admin) kept on the phone.
    /// </summary>
    public static class ReportViewModel
    {
        static async Task<IService> GetService() => !UserViewModel.IsAdmin && await NetUtils.HasInternetAndLogin() ? NetUtils.Service : new ServiceLocal();

        /// <summary>
        /// The reports of the service in use; null when it fails.
        /// </summary>
        public static async Task<List<ReportModel>> TryGetReports(Action<int> progress)
        {
            var service = await GetService();
            progress?.Invoke(50);
            var rsp = await AppViewModel.Wrap(service.GetReports());
            progress?.Invoke(100);
            return rsp?.data.Select(r => r.report.ToModel()).ToList();
        }

        public static async Task<bool> TryNewReport(ReportModel report)
        {
            if (await AppViewModel.Wrap((await GetService()).NewReportAsync(report.ToDto())) == null)
                return false;
            StorageHelper.Pop("report_info");
            return true;
        }
    }
}
