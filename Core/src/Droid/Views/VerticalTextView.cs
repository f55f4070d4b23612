using Android.Content;
using Android.Util;
using Android.Widget;

namespace Droid
{
    /// <summary>
    /// The chart's vertical axis label.
    /// </summary>
    public class VerticalTextView : TextView
    {
        public VerticalTextView(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }
}
