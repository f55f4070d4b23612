using System;
using Android.Widget;
using Ralrarex.Droid.Utils;

namespace Ralrarex.Droid.Extensions
{
    public static class TextViewExtensions
    {
        /// <summary>
        /// Sets the typeface the FontManager holds under this id.
        /// </summary>
        public static void SetFont(this TextView view, int font) => view.Typeface = FontManager.Get(font);

        public static void SetFont(this TextView view, Enum font) => view.Typeface = FontManager.Get(font);
    }
}
