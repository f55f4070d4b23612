/*
 * Loads the list of assistance centers on a thread-pool thread and returns it through a Task that
 * completes when the service call ends. A good reply is mapped, saved to
 * Settings.Data.AssistanceCenterList and kept in Model. That saved copy is also the offline
 * fallback. OnUpdate(Begin) is raised before the work, and Ended or Error is raised after it.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using Core.Dto;
using Core.Extensions;
using Core.Model;
using Core.Services;
using Core.Storage;
using Splat;

namespace Core.ViewModels {
    public class AssistanceCentersViewModel : BaseViewModel {
        private readonly IAppService _service = Locator.Current.GetService<IAppService>();
        public AssistanceCenterModel Model { get; set; }

        /// <summary>
        /// The task faults only if the call fails while Utils.HaveInternet() reports a connection.
        /// Without a connection it resolves with the last saved list.
        /// </summary>
        public Task<AssistanceCenterModel> GetAssistanceCenterList() {

            OnUpdate(UpdateState.Begin);
            var taskCompletionSource = new TaskCompletionSource<AssistanceCenterModel>();

            ThreadPool.QueueUserWorkItem((_) => {
                // The variable is declared before it is assigned so that both callbacks can
                // dispose it. It is still null if a callback runs before Subscribe returns, which
                // is why every use checks for null.
                IDisposable subscription = null;
                subscription = _service.GetAssistanceCenters()
                               .ParseResp<IList<AssistanceCentersDto>>()
                               .CommandWrapper(ex => {
                                    SetLoading(false);
                                    subscription?.Dispose();
                                    if (Core.Services.Utils.HaveInternet()) {
                                        OnUpdate(UpdateState.Error);
                                        taskCompletionSource.TrySetException(ex);
                                        return;
                                    }

                                    Model = GetOfflineData();
                                    OnUpdate(UpdateState.Ended);
                                    taskCompletionSource.TrySetResult(Model);
                               }, SetLoading)
                               .Subscribe(rsp => {
                                   subscription?.Dispose();
                                   var model = AppBootstrapper.MapToAssistanceModel(rsp);
                                   // Saving here is what gives GetOfflineData a list to return on
                                   // a later failure made while offline.
                                   Settings.Data.AssistanceCenterList = model;
                                   Settings.Data.Save();

                                   Model = model;

                                   OnUpdate(UpdateState.Ended);
                                   taskCompletionSource.TrySetResult(Model);
                               });
            });

            return taskCompletionSource.Task;
        }

        private AssistanceCenterModel GetOfflineData()
        {
            return Settings.Data.AssistanceCenterList;
        }
    }
}
