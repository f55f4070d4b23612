using System;
using System.Reactive.Disposables;
using Android.Views;
using Ralrarex.Droid.Anim;
using Ralrarex.Droid.Anim.Views;

namespace Rx.Extensions
{
    /// <summary>
    /// Click and touch handlers that last until the returned subscription is disposed.
    /// </summary>
    public static class ViewEventExtensions
    {
        public static IDisposable WhenClick(this View view, Action click)
        {
            EventHandler handler = (sender, e) => click();
            view.Click += handler;
            return Disposable.Create(() => view.Click -= handler);
        }

        /// <summary>
        /// With an effect, the effect decides when the click runs; without one it runs when the finger is lifted.
        /// </summary>
        public static IDisposable WhenTouch(this View view, Action click, IClickableView effect = null)
        {
            return WhenTouchState(view, state =>
            {
                if (effect != null)
                    effect.OnTouch(view, state, click);
                else if (state == TState.Unpressing)
                    click?.Invoke();
            });
        }

        /// <summary>
        /// Press runs when the finger goes down, release when it is lifted or the gesture is cancelled.
        /// </summary>
        public static IDisposable WhenTouch(this View view, Action press, Action release, IClickableView effect = null)
        {
            return WhenTouchState(view, state =>
            {
                if (effect != null)
                    effect.OnTouch(view, state, press, release);
                else if (state == TState.Pressing)
                    press?.Invoke();
                else
                    release?.Invoke();
            });
        }

        static IDisposable WhenTouchState(View view, Action<TState> onState)
        {
            EventHandler<View.TouchEventArgs> handler = (sender, e) =>
            {
                switch (e.Event.ActionMasked)
                {
                    case MotionEventActions.Down:
                        onState(TState.Pressing);
                        break;
                    case MotionEventActions.Up:
                        onState(TState.Unpressing);
                        break;
                    case MotionEventActions.Cancel:
                        onState(TState.Cancel);
                        break;
                }
                e.Handled = true;
            };
            view.Touch += handler;
            return Disposable.Create(() => view.Touch -= handler);
        }
    }
}
