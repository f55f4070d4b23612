/*
 * Runs work on the Android application's synchronization context and returns a task that completes
 * with the work's result or its exception. Post only queues the delegate, so the returned task
 * finishes later. The Action overload completes with true.
 */
using Android.App;
using System;
using System.Threading.Tasks;

namespace CoreBluetooth.Handlers
{
	public static class UI
    {
        public static Task<T> Run<T>(Func<Task<T>> func)
        {
            var tcs = new TaskCompletionSource<T>();
            Application.SynchronizationContext.Post(async _ =>
            {
                try
                {
                    // The task completes only after the awaited work finishes, and a fault in it
                    // is caught below, so the caller's task is never left pending.
                    tcs.TrySetResult(await func());
                }
                catch (Exception ex)
                {
                    tcs.TrySetException(ex);
                }
            }, null);
            return tcs.Task;
        }

        public static Task<bool> Run(Action action)
        {
            var tcs = new TaskCompletionSource<bool>();
            Application.SynchronizationContext.Post(_ =>
            {
                try
                {
                    action();
                    tcs.TrySetResult(true);
                }
                catch (Exception ex)
                {
                    tcs.TrySetException(ex);
                }
            }, null);
            return tcs.Task;
        }
    }
}
