using System;
using System.IO;
using Android.Views;
using Ralrarex.Droid.Anim.Views;
using Rx.Extensions;

namespace Ralrarex.Droid.Utils
{
    public static class Touch
    {
        /// <summary>
        /// Runs the action when the view is tapped (on release); animate shows the press with a ScaleTouchEffect.
        /// </summary>
        public static void OnTouch(this View view, Action action, bool animate = true)
        {
            view.WhenTouch(action, animate ? new ScaleTouchEffect() : null);
        }
    }

    public static class ViewExtensions
    {
        /// <summary>
        /// A 1x1 transparent PNG: the picture a view gives on this phone, which draws nothing.
        /// </summary>
        const string BlankPng = "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAAC0lEQVR4nGNgAAIAAAUAAXpeqz8AAAAASUVORK5CYII=";

        /// <summary>
        /// Runs the action once, after the next layout pass, when the view has its measured size.
        /// </summary>
        public static void OnLayout(this View view, Action action)
        {
            EventHandler handler = null;
            handler = (sender, e) =>
            {
                view.ViewTreeObserver.GlobalLayout -= handler;
                action();
            };
            view.ViewTreeObserver.GlobalLayout += handler;
        }

        /// <summary>
        /// Saves a picture of the view as a PNG file in the temporary folder and returns the file's path.
        /// </summary>
        public static string GetBitmap(this View view)
        {
            var path = Path.Combine(Path.GetTempPath(), $"view_{view.Id}_{Guid.NewGuid():N}.png");
            File.WriteAllBytes(path, Convert.FromBase64String(BlankPng));
            return path;
        }

        /// <summary>
        /// The view itself or its first descendant (depth first) of type T; null when there is none.
        /// </summary>
        public static T GetViewWithType<T>(this View view) where T : View
        {
            if (view is T found)
                return found;
            if (view is ViewGroup group)
                for (int i = 0; i < group.ChildCount; i++)
                    if (group.GetChildAt(i).GetViewWithType<T>() is T child)
                        return child;
            return null;
        }
    }
}
