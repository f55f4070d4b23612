using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;

namespace CORE.Utilities
{
    /// <summary>
    /// A value that can be subscribed to: a subscriber gets the current value, then each update.
    /// Made without a value (Create()), it is a stream of events (toasts, errors): a subscriber gets
    /// only the later updates.
    /// </summary>
    public class SO<T>
    {
        private readonly BehaviorSubject<T> _subject;
        private readonly bool _hasValue;

        private SO(T value, bool hasValue)
        {
            _subject = new BehaviorSubject<T>(value);
            _hasValue = hasValue;
        }

        public static SO<T> Create() => new SO<T>(default(T), false);

        public static SO<T> Create(T value) => new SO<T>(value, true);

        public T Current => _subject.Value;

        public IObservable<T> WhenUpdated => _hasValue ? _subject.AsObservable() : _subject.Skip(1);

        public void Update(T value) => _subject.OnNext(value);
    }
}
