/*
 * Keeps the selected truck's open and close actions in step with the server. AddOpenCloseActions
 * compares the totals it is given with the counts GetActionsCount reads from the server, and sends
 * only the difference. AddActions builds the records for that difference. If sending fails, it
 * queues them in a cached list that SendActions later retries. Every change to that list happens
 * under _lock. Each request runs on the thread pool and reports back through a
 * TaskCompletionSource.
 */
using Ralrarex.Core.Extensions;
using Core.Dto;
using Core.Extensions;
using Core.Model;
using Core.Services;
using Core.Storage;
using Core.ViewModels;
using Splat;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Core
{
    public static class ActionsManager
    {
        private static readonly object _lock = new object();
        /// <summary>
        /// Resolved once, when the class is first used, so the service must already be registered
        /// by then.
        /// </summary>
        private static readonly IAppService _service = Locator.Current.GetService<IAppService>();
        private static Data _data;

        /// <summary>
        /// Loads the queue from the cache on first use and falls back to an empty one when nothing
        /// is cached, so callers never get null.
        /// </summary>
        private static Data LocalData
        {
            get
            {
                if (_data == null)
                    _data = Cache<Data>.LoadFromCache();
                if (_data == null)
                    _data = new Data();

                return _data;
            }
        }

        private static void SaveData() => Cache<Data>.WriteToCache(LocalData);

        public static async Task AddOpenCloseActions(int open_count, int close_count)
        {
            try
            {
                // -1 marks an unknown count and stops the sync; it can come from the caller or
                // from a failed server read.
                if (open_count == -1 || close_count == -1) return;

                (int openActions, int closeActions) = await GetActionsCount();
                if (openActions == -1 || closeActions == -1) return;

                // Only actions beyond those the server already holds are sent. With open_count 7
                // and 5 Uncover records on the server, 2 Uncover actions are added.
                open_count -= openActions;
                close_count -= closeActions;

                if (open_count > 0)
                    await AddActions(ActionType.Uncover, open_count);

                if (close_count > 0)
                    await AddActions(ActionType.Cover, close_count);
            }
            catch (Exception ex)
            {
                // Failures are logged here rather than thrown, so callers of this method never see
                // an exception.
                new Exception($"Actions:open{open_count},close{close_count} ", ex).LogEx();
            }
        }

        private static async Task AddActions(ActionType type, int count)
        {
            var truck = TruckViewModel.TrucksData.Instance.SelectedTruck;
            var action = new ActionToSendModel
            {
                CoverName = truck.CoverName,
                Code = truck.Code,
                Name = truck.Name,
                Action = type,
                Date = DateTime.Now
            };
            var list = new List<ActionToSendModel>();
            // One entry per missing action, each carrying the same truck data and time.
            for (int i = 0; i < count; i++)
                list.Add(action);


            var isSend = await AddAction(list);
            // When sending fails, the new entries join the stored queue for SendActions. When it
            // succeeds, the whole stored queue is emptied.
            if (!isSend)
            {
                lock (_lock)
                {
                    LocalData.Actions.AddRange(list);
                    SaveData();
                }
            }
            else
            {
                lock (_lock)
                {
                    LocalData.Actions.Clear();
                    SaveData();
                }
            }
        }

        private static Task<bool> AddAction(List<ActionToSendModel> action)
        {
            var tcs = new TaskCompletionSource<bool>();
            // The request runs on a thread-pool thread. Both the error handler and the response
            // handler call TrySetResult, so whichever finishes first sets the result. A null
            // response counts as sent.
            ThreadPool.QueueUserWorkItem(_ =>
            {
                IDisposable subscription = null;
                var actiondto = action.Select(x => x.Map<ActionToSendDto>()).ToList();
                subscription = _service.SendActions(actiondto).CommandWrapper(ex =>
                    {
                        tcs.TrySetResult(false);
                    }, busy => { }, null)
                    .Subscribe(rsp =>
                    {
                        // subscription is still null if the response arrives before Subscribe
                        // returns, hence the null check.
                        subscription?.Dispose();
                        tcs.TrySetResult(rsp == null || rsp.IsValid);
                    });
            });
            return tcs.Task;
        }
        public static async void SendActions()
        {
            List<ActionToSendModel> actions;
            // The queue is copied under the lock and sent outside it, since C# does not allow
            // await inside a lock.
            lock (_lock) actions = LocalData.Actions.ToList();
            var count = actions.Count;
            if (count == 0) return;

            var isSend = await AddAction(actions);
            if (isSend)
            {
                lock (_lock)
                {
                    // Removes only the first count items, keeping any queued while the send was in
                    // flight; a list AddActions cleared meanwhile has fewer left.
                    LocalData.Actions.RemoveRange(0, Math.Min(count, LocalData.Actions.Count));
                    SaveData();
                }
            }
        }

        private static Task<(int open, int close)> GetActionsCount()
        {
            var tc = new TaskCompletionSource<(int open, int close)>();
            ThreadPool.QueueUserWorkItem(_ =>
            {
                IDisposable disposable = null;
                // Null when no truck is selected; the null key is passed on to the service as it
                // is.
                var key = TruckViewModel.TrucksData.Instance.SelectedTruck?.Code;
                disposable = _service.GetActions(key).ParseResp().CommandWrapper(ex => tc.TrySetResult((-1, -1)), busy => { }, null)
                   .Subscribe(rsp =>
                   {
                       disposable?.Dispose();

                       //Add in settings last action
                       Settings.Data.AddOrReplaceAction(key, rsp);

                       // Server entries hold the action as an int, so they are compared with the
                       // ActionType values cast to int.
                       var openCount = rsp.Count(item => item.action == (int)ActionType.Uncover);
                       var closeCount = rsp.Count(item => item.action == (int)ActionType.Cover);

                       tc.TrySetResult((openCount, closeCount));
                   });
            });
            return tc.Task;
        }

        /// <summary>
        /// The only state written to the cache: actions still waiting to be sent.
        /// </summary>
        private class Data
        {
            public List<ActionToSendModel> Actions { get; set; } = new List<ActionToSendModel>();
        }
    }
}
