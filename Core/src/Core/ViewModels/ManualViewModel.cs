/*
 * Fetches, downloads and stores truck manuals. GetManuals walks the known trucks one at a time on
 * a pool thread. For each truck it gets the manual link through GetManual, downloads the file
 * through DownloadManual and records the result in settings, then returns the stored manuals.
 * Observable service calls become tasks through TaskCompletionSource, and each subscription is
 * disposed once its result is set.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Core.Dto;
using Core.Extensions;
using Core.Model;
using Core.Services;
using Core.Storage;
using Splat;

namespace Core.ViewModels
{
    public class ManualViewModel : BaseViewModel
    {
        private readonly IAppService _service = Locator.Current.GetService<IAppService>();

        public override void Update()
        {
            base.Update();
        }
        
        private Task<string> GetManual(string code)
        {
            TaskCompletionSource<string> tc = new TaskCompletionSource<string>();
            ThreadPool.QueueUserWorkItem(_ =>
            {
                System.IDisposable disposable = null;

                // An error resolves the task with null, which GetManuals treats as a truck without
                // a manual. Only the first entry's cover_link is used.
                disposable = _service.GetTerms(code)
                    .ParseResp<IList<TermsRequestDto>>()
                    .CommandWrapper(ex =>
                    {
                        tc.SetResult(null);
                    }, l => { })
                    .Subscribe(rsp =>
                    {
                        var t = rsp?.FirstOrDefault();
                        tc.SetResult(t?.cover_link);
                        disposable?.Dispose();
                    });
            });
            return tc.Task;
        }

        public Task<List<ManualModel>> GetManuals()
        {
            SetLoading(true);
            TaskCompletionSource<List<ManualModel>> tc = new TaskCompletionSource<List<ManualModel>>();

            ThreadPool.QueueUserWorkItem(async _ =>
            {
                var trucks = TruckViewModel.TrucksData.Instance.Trucks;
                
                foreach (var truck in trucks)
                {
                    var link = await GetManual(truck.Code);

                    // Trucks without a link are skipped and their stored settings are left
                    // unchanged.
                    if (!string.IsNullOrEmpty(link))
                    {
                        var manual = new ManualModel()
                        {
                            Truck = truck,
                            Link = link,
                        };
                        // A failed download still stores the manual, with IsDownloaded false.
                        manual.IsDownloaded = await DownloadManual(manual);
                        Settings.Data.AddOrReplaceManual(truck.Code, manual);
                    }
                }
                // The result is read from settings, so it can include manuals stored by earlier
                // runs, not only those fetched now.
                tc.SetResult(Settings.Data.Manuals.Values.ToList());
                SetLoading(false);
            });
            return tc.Task;
        }

        public Task<bool> RequestManual(ManualDto manualDto)
        {
            TaskCompletionSource<bool> tc = new TaskCompletionSource<bool>();
            ThreadPool.QueueUserWorkItem(_ =>
            {
                System.IDisposable disposable = null;

                // CommandWrapper routes errors to OnError and loading state to SetLoading. The
                // task resolves true on the first response.
                disposable = _service.RequestManual(manualDto)
                    .ParseResp<object>()
                    .CommandWrapper(OnError, SetLoading)
                    .Subscribe(rsp =>
                    {
                        tc.SetResult(true);
                        disposable?.Dispose();
                    });
            });
            return tc.Task;
        }

        public async Task<bool> DownloadManual(ManualModel manual)
        {
            try
            {
                // A file already at manual.Path counts as downloaded and is not fetched again,
                // even if its link differs.
                if (File.Exists(manual.Path))
                {
                    System.Console.WriteLine($"Found on device {Path.GetFileName(manual.Path)}");
                    return true;
                }

                using (var client = new WebClient())
                {
                    await client.DownloadFileTaskAsync(manual.Link, manual.Path);
                }
                
                return true;
            }
            catch (System.Exception e)
            {
                System.Console.WriteLine(e);
                return false;
            }
        }
    }
}
