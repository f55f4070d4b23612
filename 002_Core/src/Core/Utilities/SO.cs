using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;

namespace CORE.Utilities
{
    /// <summary>
    /// A value that can be subscribed to: a subscriber gets the current value, then each update.
    /// </summary>
    public class SO<T>
    {
        private readonly BehaviorSubject<T> _subject;

        private SO(T value)
        {
            _subject = new BehaviorSubject<T>(value);
        }

        public static SO<T> Create() => new SO<T>(default(T));

        public static SO<T> Create(T value) => new SO<T>(value);

        public T Current => _subject.Value;

        public IObservable<T> WhenUpdated => _subject.AsObservable();

        public void Update(T value) => _subject.OnNext(value);
    }
}
