/*
 * Turns a press-and-hold into a click. On Pressing it starts a one-shot timer that, after Seconds
 * seconds, posts the click and the timer cleanup to the view's thread. Unpressing or Cancel
 * disposes the timer first, so a shorter press never clicks. An optional inner effect sees every
 * touch state first.
 */
using Android.Views;
using Android.Views.Animations;
using System;
using System.Threading;

namespace Ralrarex.Droid.Anim.Views
{
    public class DefaultLongTouchEffect : IClickableView
    {
        #region Utils
        private Timer _timer;



        private void CloseTimer()
        {
            _timer?.Dispose();
            _timer = null;
        }
        #endregion




        public IClickableView InnerEffect { get; set; }



        public void OnTouch(View view, TState state, Action clickCallback)
        {
            // The inner effect gets no callback, so only this effect can fire the click.
            InnerEffect?.OnTouch(view, state, null);

            switch (state)
            {
                case TState.Pressing:
                    // Due time is Seconds * 1000 ms (3000 for the default 3) and the period is 0,
                    // so the timer fires once.
                    _timer = new Timer((s) =>
                    {
                        // The timer fires on a thread-pool thread; the click and the cleanup run
                        // on the UI thread.
                        view.Post(() =>
                        {
                            clickCallback?.Invoke();
                            CloseTimer();
                        });
                    }, null, Seconds * 1000, 0);
                    break;

                case TState.Unpressing:
                case TState.Cancel:
                    CloseTimer();
                    break;
            }
        }

        public void OnTouch(View view, TState state, Action pressCallback, Action unpressCallback) => throw new NotImplementedException();



        /// <summary>
        /// Read only when a press starts, so a change applies from the next press.
        /// </summary>
        public int Seconds { get; set; } = 3;
    }
}
