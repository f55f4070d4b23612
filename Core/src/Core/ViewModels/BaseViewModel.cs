/*
 * Base for view models that report loading state, toasts, errors and update progress to one static
 * listener shared by every instance. Each notification is scheduled on RxApp.MainThreadScheduler,
 * so subclasses may call these helpers from any thread. SetListener must be called before
 * notifications can reach a listener; until then the ?. calls drop them. WireCommand routes a
 * reactive command's IsExecuting into SetLoading and its ThrownExceptions into OnError.
 */
using System;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Threading.Tasks;
using Core.Services;
using ReactiveUI;
using Splat;

namespace Core.ViewModels
{
	public abstract class BaseViewModel : ReactiveUI.ReactiveObject
	{
		/// <summary>
		/// Static, so the latest SetListener call serves all view models at once.
		/// </summary>
		private static IBaseViewModelListener _listener;

		public static void SetListener(IBaseViewModelListener listener)
		{
			_listener = listener;
		}

		public virtual Task InitAsync()
		{
			return Task.FromResult(true);
		}

		public object Data { get; set; }
		public virtual void Update()
		{
		}

		protected void ShowToast(string message)
		{
			RxApp.MainThreadScheduler.Schedule(() => { _listener?.Toast(message); });
		}

		protected void OnError(Exception ex)
		{
			// Loading is cleared before the error is scheduled, so the indicator stops even when a
			// failure ends the work.
			SetLoading(false);
			RxApp.MainThreadScheduler.Schedule(() => { _listener?.Error(ex); });
		}

		protected void SetLoading(bool isLoading)
		{
			RxApp.MainThreadScheduler.Schedule(() => { _listener?.Loading(isLoading); });
		}

		protected void OnUpdate(UpdateState state)
		{
			// Completed and Error both end loading and Start begins it; any other state is only
			// forwarded to the listener.
			switch (state)
			{
				case UpdateState.Completed:
				case UpdateState.Error:
					SetLoading(false);
					break;
				case UpdateState.Start:
					SetLoading(true);
					break;
			}

			RxApp.MainThreadScheduler.Schedule(() => { _listener?.Update(state); });
		}

		protected IDisposable WireCommand(ReactiveUI.IReactiveCommand cmd)
		{
			var disposables = new CompositeDisposable();

			// The caller owns the returned disposable; disposing it ends both subscriptions.
			cmd.IsExecuting.Subscribe(SetLoading).DisposeWith(disposables);
			cmd.ThrownExceptions.Subscribe(OnError).DisposeWith(disposables);
			return disposables;
		}

		protected static ILogger Logger { get; } = new DebugLogger();
		/// <summary>
		/// Resolved from the Splat locator once per instance at construction.
		/// </summary>
		protected IAppService Service { get; } = Locator.Current.GetService<IAppService>();


		protected BaseViewModel()
		{
		}

		public void Debug(string str)
		{

		}
	}
}
