/*
 * Builds IDisposable helpers: Create wraps an action that runs on the first Dispose only, and
 * Empty hands out one shared instance whose Dispose does nothing.
 */
using System;

namespace Ralrarex.iOS.Utils
{
    internal static class Disposable
    {
        private class ActionDisposable : IDisposable
        {
            private readonly Action _disposable;
            private bool disposedValue = false;


            public ActionDisposable(Action disposable)
            {
                _disposable = disposable;
            }


            protected virtual void Dispose(bool disposing)
            {
                // The flag turns repeated Dispose calls into no-ops, so the action runs at most
                // once.
                if (!disposedValue)
                {
                    if (disposing)
                    {
                        // A null action is allowed; disposing then only sets the flag.
                        _disposable?.Invoke();
                    }

                    disposedValue = true;
                }
            }


            public void Dispose()
            {
                // Não altere este código. Coloque o código de limpeza em Dispose(bool disposing) acima.
                Dispose(true);
            }
        }


        private class EmptyDisposable : IDisposable
        {
            public static EmptyDisposable Instance { get; } = new EmptyDisposable();


            /// <summary>
            /// The private constructor keeps Instance the only object of this type.
            /// </summary>
            private EmptyDisposable()
            {
            }


            public void Dispose()
            {
            }
        }




        public static IDisposable Empty => EmptyDisposable.Instance;

        public static IDisposable Create(Action action)
        {
            return new ActionDisposable(action);
        }
    }
}
