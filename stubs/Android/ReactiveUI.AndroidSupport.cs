// Stand-in of ReactiveUI.AndroidSupport (the Android support-library part of ReactiveUI): activities, recycler-view
// adapters and view holders that are reactive objects, activate with the screen and bind their view models and commands.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using ReactiveUI;

namespace ReactiveUI.AndroidSupport
{
    /// <summary>An AppCompat activity that is a reactive object and activates its bindings while resumed.</summary>
    public class ReactiveAppCompatActivity : global::Android.Support.V7.App.AppCompatActivity, IReactiveObject, ICanActivate
    {
        readonly Subject<Unit> activated = new Subject<Unit>();
        readonly Subject<Unit> deactivated = new Subject<Unit>();

        /// <summary>
        /// Registers the view command binder the first time this activity type is used, whereas
        /// ReactiveUI registers its Android command binders through its platform registrations at
        /// startup.
        /// </summary>
        static ReactiveAppCompatActivity() => Splat.Locator.CurrentMutable.Register(() => new ViewCommandBinder(), typeof(ICreatesCommandBinding));

        public event PropertyChangingEventHandler PropertyChanging;
        public event PropertyChangedEventHandler PropertyChanged;

        public IObservable<Unit> Activated => activated.AsObservable();
        public IObservable<Unit> Deactivated => deactivated.AsObservable();

        void IReactiveObject.RaisePropertyChanging(PropertyChangingEventArgs args) => PropertyChanging?.Invoke(this, args);
        void IReactiveObject.RaisePropertyChanged(PropertyChangedEventArgs args) => PropertyChanged?.Invoke(this, args);

        protected override void OnResume()
        {
            base.OnResume();
            activated.OnNext(Unit.Default);
        }

        protected override void OnPause()
        {
            base.OnPause();
            deactivated.OnNext(Unit.Default);
        }
    }

    /// <summary>As ReactiveUI binds a command to an Android view: a click runs it, and the view is enabled while it can run.</summary>
    public class ViewCommandBinder : ICreatesCommandBinding
    {
        public int GetAffinityForObject(Type type, bool hasEventTarget) => !hasEventTarget && typeof(global::Android.Views.View).IsAssignableFrom(type) ? 6 : 0;

        public IDisposable BindCommandToObject(System.Windows.Input.ICommand command, object target, IObservable<object> commandParameter)
        {
            var view = (global::Android.Views.View)target;
            object parameter = null;
            EventHandler click = (s, e) => { if (command.CanExecute(parameter)) command.Execute(parameter); };
            EventHandler changed = (s, e) => view.Enabled = command.CanExecute(parameter);
            view.Click += click;
            command.CanExecuteChanged += changed;
            var parameters = commandParameter.Subscribe(p => { parameter = p; changed(null, null); });
            changed(null, null);
            return System.Reactive.Disposables.Disposable.Create(() => { view.Click -= click; command.CanExecuteChanged -= changed; parameters.Dispose(); });
        }

        public IDisposable BindCommandToObject<TEventArgs>(System.Windows.Input.ICommand command, object target, IObservable<object> commandParameter, string eventName) => null;
    }
}

namespace ReactiveUI.Android.Support
{
    using global::Android.Support.V7.Widget;
    using global::Android.Views;

    /// <summary>Shows a list of view models; follows the list's changes when it reports them.</summary>
    public abstract class ReactiveRecyclerViewAdapter<TViewModel> : RecyclerView.Adapter where TViewModel : class
    {
        readonly IReadOnlyList<TViewModel> list;

        protected ReactiveRecyclerViewAdapter(IEnumerable<TViewModel> backingList)
        {
            list = backingList as IReadOnlyList<TViewModel> ?? backingList.ToList();
            if (backingList is INotifyCollectionChanged changes)
                changes.CollectionChanged += (s, e) => global::Android.Phone.Current.RunOnUiThread(NotifyDataSetChanged);
        }

        public override int ItemCount => list.Count;

        public virtual TViewModel GetViewModelByPosition(int position) => list[position];

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position) => ((IViewFor)holder).ViewModel = GetViewModelByPosition(position);
    }

    /// <summary>A row bound to one view model; Selected tells the row's position when the user taps it.</summary>
    public class ReactiveRecyclerViewViewHolder<TViewModel> : RecyclerView.ViewHolder, IViewFor<TViewModel>, IReactiveObject where TViewModel : class
    {
        TViewModel viewModel;

        public ReactiveRecyclerViewViewHolder(View view) : base(view)
        {
            Selected = Observable.FromEventPattern(h => view.Click += h, h => view.Click -= h).Select(_ => AdapterPosition);
        }

        public IObservable<int> Selected { get; }
        public TViewModel ViewModel { get => viewModel; set => this.RaiseAndSetIfChanged(ref viewModel, value); }
        object IViewFor.ViewModel { get => ViewModel; set => ViewModel = (TViewModel)value; }

        public event PropertyChangingEventHandler PropertyChanging;
        public event PropertyChangedEventHandler PropertyChanged;
        void IReactiveObject.RaisePropertyChanging(PropertyChangingEventArgs args) => PropertyChanging?.Invoke(this, args);
        void IReactiveObject.RaisePropertyChanged(PropertyChangedEventArgs args) => PropertyChanged?.Invoke(this, args);
    }
}
