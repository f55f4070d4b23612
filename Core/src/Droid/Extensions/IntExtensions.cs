/*
 * Converts a packed ARGB integer into an Android Graphics Color value.
 */
using Android.Graphics;

namespace Droid.Extensions
{
    public static class IntExtensions
    {
        public static Color ToColor(this int ARGB)
        {
            return new Color(ARGB);
        }
    }
}
