using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using Ralrarex.Droid.Utils;
using CORE;

namespace Droid.Views
{
    /// <summary>
    /// A read-only field made of a hint label, a text value and an underline bar, inflated from
    /// custom_text.
    /// </summary>
    public class CustomText : LinearLayout
    {
        public CustomText(Context context) : base(context)
        {
            Initialize();
        }

        public CustomText(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }

        public CustomText(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize();
        }

        /// <summary>
        /// Every constructor runs this, so the child views exist before any property is touched.
        /// </summary>
        private void Initialize()
        {
            Inflate(Context, Resource.Layout.custom_text, this);
            InjectViews();
        }

        #region Properties

        public string Hint
        {
            get => TextViewHint.Text;
            set => TextViewHint.Text = value;
        }

        public string Text
        {
            get => TextView.Text;
            set => TextView.Text = value;
        }

        /// <summary>
        /// Write-only; the value is not kept, so it cannot be read back.
        /// </summary>
        public bool TextAllCaps
        {
            set => TextView.SetAllCaps(value);
        }
        /// <summary>
        /// The getter reads only the hint, while the setter aligns both texts.
        /// </summary>
        public GravityFlags Gravity
        {
            get => TextViewHint.Gravity;
            set
            {
                TextViewHint.Gravity = value;
                TextView.Gravity = value;
            }
        }
        #endregion

        #region Private Fields

        private TextView TextViewHint { get; set; }
        private TextView TextView { get; set; }
        private View Bar { get; set; }

        #endregion

        #region Init

        private void InjectViews()
        {
            TextViewHint = FindViewById<TextView>(Resource.Id.text_hint);
            TextView = FindViewById<TextView>(Resource.Id.edit_text);
            Bar = FindViewById<View>(Resource.Id.vBar);

            SetFonts();
        }

        private void SetFonts()
        {
            // TSTARPRORegular is used for the hint and TSTARPROBold for the value.
            TextViewHint.Typeface = FontManager.Get(FontType.TSTARPRORegular);
            TextView.Typeface = FontManager.Get(FontType.TSTARPROBold);
        }

        #endregion

    }
}
