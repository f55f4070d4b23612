// Replacement of ReactiveList<T> and IReadOnlyReactiveList<T>, which ReactiveUI dropped after
// version 8 (ReactiveUI 20 is used here): an observable list screens can bind to, that reports
// property changes of its items through ItemChanged while ChangeTrackingEnabled is on.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Reactive.Linq;
using System.Reactive.Subjects;

namespace ReactiveUI
{
    public interface IReadOnlyReactiveList<T> : IReadOnlyList<T>, INotifyCollectionChanged, INotifyPropertyChanged
    {
    }

    public class ReactiveList<T> : ObservableCollection<T>, IReadOnlyReactiveList<T>
    {
        readonly Subject<ReactivePropertyChangedEventArgs<T>> _itemChanged = new Subject<ReactivePropertyChangedEventArgs<T>>();
        /// <summary>
        /// How many times each tracked item is in the list, so an item held twice is watched once.
        /// </summary>
        readonly Dictionary<INotifyPropertyChanged, int> _tracked = new Dictionary<INotifyPropertyChanged, int>(ReferenceEqualityComparer.Instance);
        bool _changeTrackingEnabled;

        public bool IsEmpty => Count == 0;

        public IObservable<ReactivePropertyChangedEventArgs<T>> ItemChanged => _itemChanged.AsObservable();

        public bool ChangeTrackingEnabled
        {
            get => _changeTrackingEnabled;
            set
            {
                if (value == _changeTrackingEnabled)
                    return;
                _changeTrackingEnabled = value;
                if (value)
                {
                    foreach (var item in this)
                        Track(item);
                }
                else
                {
                    foreach (var item in _tracked.Keys)
                        item.PropertyChanged -= OnItemPropertyChanged;
                    _tracked.Clear();
                }
            }
        }

        /// <summary>
        /// Adds the items one at a time, so CollectionChanged is raised once per item; the real
        /// ReactiveList may raise a single Reset instead when many items are added at once.
        /// </summary>
        public void AddRange(IEnumerable<T> items)
        {
            foreach (var item in items)
                Add(item);
        }

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            Track(item);
        }

        protected override void SetItem(int index, T item)
        {
            Untrack(this[index]);
            base.SetItem(index, item);
            Track(item);
        }

        protected override void RemoveItem(int index)
        {
            Untrack(this[index]);
            base.RemoveItem(index);
        }

        protected override void ClearItems()
        {
            foreach (var item in this)
                Untrack(item);
            base.ClearItems();
        }

        void Track(T item)
        {
            if (!_changeTrackingEnabled || !(item is INotifyPropertyChanged notifier))
                return;
            _tracked.TryGetValue(notifier, out var count);
            if (count == 0)
                notifier.PropertyChanged += OnItemPropertyChanged;
            _tracked[notifier] = count + 1;
        }

        void Untrack(T item)
        {
            if (!(item is INotifyPropertyChanged notifier) || !_tracked.TryGetValue(notifier, out var count))
                return;
            if (count > 1)
            {
                _tracked[notifier] = count - 1;
                return;
            }
            notifier.PropertyChanged -= OnItemPropertyChanged;
            _tracked.Remove(notifier);
        }

        /// <summary>
        /// Only ItemChanged is raised, after the property changed; the real ReactiveList also
        /// offers ItemChanging, raised before the change.
        /// </summary>
        void OnItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            _itemChanged.OnNext(new ReactivePropertyChangedEventArgs<T>((T)sender, e.PropertyName));
        }
    }
}
