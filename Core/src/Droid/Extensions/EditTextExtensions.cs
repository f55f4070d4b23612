using Android.Widget;

namespace Droid.Extensions
{
    public static class EditTextExtensions
    {
        /// <summary>
        /// Sets the hint the field shows while it is empty.
        /// </summary>
        public static void SetHintCompat(this EditText This, string hint)
        {
            This.Hint = hint;
        }
    }
}
