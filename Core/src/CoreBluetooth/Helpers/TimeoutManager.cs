using System;
using System.Threading;

namespace CoreBluetooth.Helpers
{
    /// <summary>
    /// Holds at most one pending callback: a new SetTimeout replaces the one still waiting.
    /// </summary>
    public class TimeoutManager : ITimeoutManager
    {
        private readonly object _lock = new object();
        private Timer _timer;

        public void Cancel()
        {
            lock (_lock)
            {
                _timer?.Dispose();
                _timer = null;
            }
        }

        public void SetTimeout(int afterMillisecond, Action callback)
        {
            lock (_lock)
            {
                _timer?.Dispose();

                Timer timer = null;
                timer = new Timer(_ =>
                {
                    // A timer that was cancelled or replaced after it fired does nothing.
                    lock (_lock)
                    {
                        if (_timer != timer) return;
                        _timer.Dispose();
                        _timer = null;
                    }

                    callback?.Invoke();
                }, null, Timeout.Infinite, Timeout.Infinite);

                _timer = timer;
                timer.Change(afterMillisecond, Timeout.Infinite);
            }
        }
    }
}
