using Android.Content;
using Android.Graphics;
using Android.Support.V4.Content;
using Android.Util;
using Android.Widget;
using Ralrarex.Droid.Utils;
using CORE;
using CORE.Services.Dto;
using Splat;
using View = Android.Views.View;

namespace Droid.Views
{
    /// <summary>
    /// Vertical block that shows one alarm's name, its count and its timestamps two per row, ending
    /// with a divider.
    /// </summary>
    public class AlarmView : LinearLayout
    {
        public AlarmView(Context context) : base(context)
        {
            Initialize();
        }

        public AlarmView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }

        public AlarmView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize();
        }

        private void Initialize()
        {
            Orientation = Android.Widget.Orientation.Vertical;
        }

        public void SetAlarm(Alarm alarm)
        {
            // Density is truncated to an integer, so 1.5 becomes 1 and 2.75 becomes 2.
            var dp = (int) Context.Resources.DisplayMetrics.Density;

            // title
            var title = new TextView(Context) {Typeface = FontManager.Get(FontType.TSTARPRORegular)};
            title.SetAllCaps(true);
            title.SetTextColor(new Color(ContextCompat.GetColor(Context, Resource.Color.blue_grey_text)));
            title.SetTextSize(ComplexUnitType.Px, Context.Resources.GetDimension(Resource.Dimension.medium_text));
            // Shows the name, then the count and a localized word, for example "Name - 3 Times".
            title.Text = $"{alarm.Name} - {alarm.Times.Count} {CORE.TReport.Times}";
            title.LayoutParameters = new LinearLayout.LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent);
            title.SetPadding(0, 0, 0, 5 * dp);
            AddView(title);

            // content
            for (var n = 0; n < alarm.Times.Count; n += 2)
            {
                var line = new LinearLayout(Context) {Orientation = Android.Widget.Orientation.Horizontal};
                line.LayoutParameters = new LinearLayout.LayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent);

                var labelLeft = new TextView(Context) {Typeface = FontManager.Get(FontType.TSTARPROBold)};
                labelLeft.SetTextColor(new Color(ContextCompat.GetColor(Context, Resource.Color.dark_blue_grey_text)));
                labelLeft.SetTextSize(ComplexUnitType.Px,
                    Context.Resources.GetDimension(Resource.Dimension.small_text));
                labelLeft.Text = alarm.Times[n].ToString("dd/MM/yyyy - HH:mm");
                // Width 0 with weight 1 splits the row evenly between the two columns.
                labelLeft.LayoutParameters =
                    new LinearLayout.LayoutParams(0, LayoutParams.WrapContent, 1);
                labelLeft.SetPadding(0, 0, 5 * dp, 0);
                line.AddView(labelLeft);

                // Guards against an odd count, where the last row has only a left cell.
                if (n + 1 < alarm.Times.Count)
                {
                    var labelRight = new TextView(Context) {Typeface = FontManager.Get(FontType.TSTARPROBold)};
                    labelRight.SetTextColor(new Color(ContextCompat.GetColor(Context, Resource.Color.dark_blue_grey_text)));
                    labelRight.SetTextSize(ComplexUnitType.Px,
                        Context.Resources.GetDimension(Resource.Dimension.small_text));
                    labelRight.Text = alarm.Times[n + 1].ToString("dd/MM/yyyy - HH:mm");
                    labelRight.Gravity = Android.Views.GravityFlags.Right;
                    labelRight.LayoutParameters =
                        new LinearLayout.LayoutParams(0, LayoutParams.WrapContent, 1);
                    labelRight.SetPadding(5 * dp, 0, 0, 0);
                    line.AddView(labelRight);
                }

                AddView(line);
            }

            // A divider one density unit tall.
            var size = new LinearLayout.LayoutParams(LayoutParams.MatchParent, dp);
            size.SetMargins(0, 5 * dp, 0, 5 * dp);

            // Called repeatedly, this appends again without clearing earlier content.
            var view = new View(Context);
            view.SetBackgroundResource(Resource.Color.grey_background);
            view.LayoutParameters = size;
            AddView(view);
        }
    }
}
