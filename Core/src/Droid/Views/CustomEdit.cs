using Android.Animation;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Support.V4.Content;
using Android.Text;
using Android.Text.Method;
using Android.Util;
using Android.Views;
using Android.Widget;
using System;
using Ralrarex.Droid.Utils;
using CORE;
using Color = Android.Graphics.Color;

namespace Droid.Views
{
    /// <summary>
    /// An editable form field with a hint, underline and lock icon; the icon and underline
    /// highlight while the field has focus.
    /// </summary>
    public class CustomEdit : LinearLayout, View.IOnFocusChangeListener
    {
        /// <summary>
        /// Accepts any text until a caller replaces the callback.
        /// </summary>
        public Func<string, bool> IsValidCallback { get; set; } = (arg) => true;

        public CustomEdit(Context context) : base(context)
        {
            Initialize();
        }

        public CustomEdit(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }

        public CustomEdit(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize();
        }

        private void Initialize()
        {
            Inflate(Context, Resource.Layout.custom_edit, this);
            InjectViews();

            // Animates layout changes such as hiding the text.
            LayoutTransition = new LayoutTransition();
            EditText.OnFocusChangeListener = this;
        }

        #region Properties

        public string Hint
        {
            get => TextViewHint.Text;
            set => TextViewHint.Text = value;
        }

        public string Text
        {
            get => EditText.Text;
            set => EditText.Text = value;
        }

        /// <summary>
        /// Hiding also hides the bar and icon and drops focus, so no hidden field keeps the
        /// keyboard.
        /// </summary>
        public bool TextHidden
        {
            get => EditText.Visibility != ViewStates.Visible;
            set
            {
                var visibility = value ? ViewStates.Gone : ViewStates.Visible;
                EditText.Visibility = visibility;
                Bar.Visibility = visibility;
                Img.Visibility = visibility;
                EditText.ClearFocus();
            }
        }

        public Android.Text.InputTypes InputType
        {
            get => EditText.InputType;
            set => EditText.InputType = value;
        }

        /// <summary>
        /// The current text is checked each time it is read; nothing is cached.
        /// </summary>
        public bool IsValid => IsValidCallback(Text);

        public bool IsEnabled
        {
            get => EditText.Enabled;
            set => EditText.Enabled = value;
        }

        private KeyboardType _keyboardType;

        public KeyboardType KeyboardType
        {
            get => _keyboardType;
            set
            {
                _keyboardType = value;

                // Reset first so a field that was a password no longer masks text after the type
                // changes.
                EditText.TransformationMethod = null;

                switch (_keyboardType)
                {
                    case KeyboardType.Email:
                        EditText.InputType = InputTypes.ClassText | InputTypes.TextVariationWebEmailAddress;
                        break;
                    case KeyboardType.Phone:
                        EditText.InputType = InputTypes.ClassPhone;
                        break;
                    case KeyboardType.Number:
                        EditText.InputType = InputTypes.ClassNumber;
                        break;
                    case KeyboardType.Text:
                        EditText.InputType = InputTypes.ClassText;
                        break;
                    case KeyboardType.CapCharacters:
                        // Variations and flags take effect only with the text class.
                        EditText.InputType = InputTypes.ClassText | InputTypes.TextFlagCapCharacters;
                        break;
                    case KeyboardType.MultiLine:
                        EditText.InputType = InputTypes.ClassText | InputTypes.TextFlagMultiLine;
                        break;
                    case KeyboardType.Password:
                        // The transformation is set explicitly so the text is masked whatever the
                        // input type does.
                        EditText.InputType = InputTypes.ClassText | InputTypes.TextVariationPassword;
                        EditText.TransformationMethod = PasswordTransformationMethod.Instance;
                        break;
                }
            }
        }
        #endregion

        #region Private Fields

        private TextView TextViewHint { get; set; }
        private EditText EditText { get; set; }
        private View Bar { get; set; }
        private ImageView Img { get; set; }

        #endregion

        #region Init

        private void InjectViews()
        {
            TextViewHint = FindViewById<TextView>(Resource.Id.text_hint);
            EditText = FindViewById<EditText>(Resource.Id.edit_text);
            Bar = FindViewById<View>(Resource.Id.vBar);
            Img = FindViewById<ImageView>(Resource.Id.image_lock);

            SetFonts();
        }

        private void SetFonts()
        {
            TextViewHint.Typeface = FontManager.Get(FontType.TSTARPRORegular);
            EditText.Typeface = FontManager.Get(FontType.TSTARPROBold);
        }

        #endregion
        #region SetLengthFilter
        /// <summary>
        /// Replaces every existing input filter with this single length filter.
        /// </summary>
        public void SetMaxLength(int length)
        {
            EditText.SetFilters(new IInputFilter[] { new InputFilterLengthFilter(length) });
        }
        #endregion

        #region Override Method
        
        /// <summary>
        /// Hides the base method so focus goes to the inner EditText; calls through a View
        /// reference still reach the base.
        /// </summary>
        public new bool RequestFocus()
        {
            return EditText.RequestFocus();
        }

        /// <summary>
        /// The highlight shows only while focused; on losing focus the icon tint and bar selection
        /// are cleared.
        /// </summary>
        public void OnFocusChange(View v, bool hasFocus)
        {
            if (hasFocus)
            {
                Img.SetColorFilter(new Color(ContextCompat.GetColor(Application.Context, Resource.Color.blue_button)));
                Bar.Selected = true;
            }
            else
            {
                Img.ClearColorFilter();
                Bar.Selected = false;
            }
        }

        #endregion
    }
}
