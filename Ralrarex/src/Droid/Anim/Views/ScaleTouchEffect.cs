using System;
using Android.Views;

namespace Ralrarex.Droid.Anim.Views
{
    /// <summary>
    /// Dims and shrinks the view while it is pressed.
    /// </summary>
    public class ScaleTouchEffect : IClickableView
    {
        public float Alpha { get; set; } = 0.7f;

        public float Scale { get; set; } = 0.95f;

        /// <summary>
        /// The click runs when the finger is lifted, not when the gesture is cancelled.
        /// </summary>
        public void OnTouch(View view, TState state, Action clickCallback)
        {
            Show(view, state);
            if (state == TState.Unpressing)
                clickCallback?.Invoke();
        }

        /// <summary>
        /// A cancelled gesture ends the press like a release.
        /// </summary>
        public void OnTouch(View view, TState state, Action pressCallback, Action unpressCallback)
        {
            Show(view, state);
            if (state == TState.Pressing)
                pressCallback?.Invoke();
            else
                unpressCallback?.Invoke();
        }

        void Show(View view, TState state)
        {
            var pressed = state == TState.Pressing;
            view.Alpha = pressed ? Alpha : 1;
            view.ScaleX = pressed ? Scale : 1;
            view.ScaleY = pressed ? Scale : 1;
        }
    }
}
