/*
 * Loads, deletes and groups registered interventions, turning observable service calls into
 * Task<bool> results. Each call is queued on the thread pool, subscribed through CommandWrapper,
 * and completes a TaskCompletionSource from either its error callback or its response callback.
 * Successful loads are cached in Settings.Data.InterventionList. That cache is the fallback when a
 * load fails with no internet connection, or when GetInterventionListForTruck runs before any
 * load.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Ralrarex.Core.Extensions;
using Core.Dto;
using Core.Extensions;
using static Core.Services.Utils;
using Core.Model;
using Core.Services;
using static Core.Storage.Settings;
using Splat;

namespace Core.ViewModels.Assistant
{
    public class ViewInterventionsViewModel : BaseViewModel
    {
        private readonly IAppService _service = Locator.Current.GetService<IAppService>();

        public InterventionModel Model { get; private set; }

        public Task<bool> DeleteIntervention(int id)
        {
            var tc = new TaskCompletionSource<bool>();
            ThreadPool.QueueUserWorkItem(_ =>
            {
                SetLoading(true);

                // Declared before the subscription so both callbacks can dispose it. If the
                // observable reports synchronously during Subscribe, disp is still null there and
                // the null-conditional skips the dispose.
                System.IDisposable disp = null;

                disp = _service.DeleteRegisterIntervention(id)
                    .CommandWrapper(ex =>
                    {
                        SetLoading(false);
                        disp?.Dispose();
                        OnError(ex);
                        tc.TrySetResult(false);
                    }, SetLoading)
                    .Subscribe(rsp =>
                    {
                        disp?.Dispose();
                        // A null response counts as success; only a non-null invalid response
                        // gives false. The task is completed before Update is called.
                        if (rsp != null && !rsp.IsValid)
                        {
                            tc.TrySetResult(false);
                            return;
                        }

                        tc.TrySetResult(true);
                        Update();
                    });
            });
            return tc.Task;
        }

        public Task<bool> GetInterventionList()
        {
            var tc = new TaskCompletionSource<bool>();
            ThreadPool.QueueUserWorkItem(_ =>
            {
                SetLoading(true);
                System.IDisposable disp = null;
                disp = _service
                    .GetRegisterInterventionList()
                    .ParseResp<InterventionDto[]>()
                    .CommandWrapper(ex =>
                    {
                        SetLoading(false);
                        disp?.Dispose();
                        // With internet, the error faults the task so awaiting callers see the
                        // exception. Without it, the task gives true if a cached list exists and
                        // false otherwise.
                        if (HaveInternet())
                        {
                            tc.TrySetException(ex);
                        }
                        else
                        {
                            tc.TrySetResult(GetOfflineData());
                        }
                    }, SetLoading)
                    .Subscribe(rsp =>
                    {
                        disp?.Dispose();
                        if (rsp == null)
                        {
                            tc.TrySetResult(false);
                            return;
                        }
                        Model = rsp.Map<InterventionModel>();
                        // Model and the cached list become the same object, so later changes to
                        // Model, such as names set in GetInterventionListForTruck, also show in
                        // Settings.Data in memory and are written on the next Save.
                        Core.Storage.Settings.Data.InterventionList = Model;
                        Core.Storage.Settings.Data.Save();
                        tc.TrySetResult(true);
                    });
            });
            return tc.Task;
        }
        
        private bool GetOfflineData()
        {
            if (Core.Storage.Settings.Data.InterventionList == null) return false;
            
            Model = Core.Storage.Settings.Data.InterventionList;
            return true;
        }

        /// <summary>
        /// Sets the Name of the first group whose Code equals code to name, then returns that
        /// group's nested interventions. With no model or no match, it returns a new empty list.
        /// </summary>
        public System.Collections.Generic.IList<Intervention> GetInterventionListForTruck(string code, string name)
        {
            if (Model == null) Model = Core.Storage.Settings.Data.InterventionList;
            
            if (Model?.Interventions != null)
                foreach (var item in Model.Interventions)
                {
                    if (code == item.Code)
                    {
                        item.Name = name;
                        return item.Interventions;
                    }
                }

            return new System.Collections.Generic.List<Intervention>();
        }
    }
}
