/*
 * Schedules a callback after a delay in milliseconds, with Cancel to stop it.
 */
using System;

namespace CoreBluetooth.Helpers
{
    public interface ITimeoutManager
    {
        void Cancel();

        void SetTimeout(int afterMillisecond, Action callback);
    }
}
