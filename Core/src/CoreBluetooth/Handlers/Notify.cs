/*
 * Forwards a progress value to INotify. Start is always called first. Negative values call Error
 * and stop, other values call Update, and exactly 100 also calls Done.
 */
using CoreBluetooth.Interfaces;

namespace CoreBluetooth.Handlers
{
	public class Notify
	{
		private readonly INotify _notify;

		public Notify(INotify notify)
		{
			_notify = notify;
		}

		public void Update(int progress)
		{
			_notify.Start();
			
			if (progress < 0)
			{
				_notify.Error();
				return;
			}
			
			_notify.Update(progress);

			if (progress == 100)
			{
				_notify.Done();
			}
		}
	}
}
