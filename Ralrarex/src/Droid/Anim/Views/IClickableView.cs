using System;
using Android.Views;

namespace Ralrarex.Droid.Anim.Views
{
    /// <summary>
    /// A touch effect: shows the touch on the view and decides when the callbacks run.
    /// </summary>
    public interface IClickableView
    {
        void OnTouch(View view, TState state, Action clickCallback);

        void OnTouch(View view, TState state, Action pressCallback, Action unpressCallback);
    }
}
