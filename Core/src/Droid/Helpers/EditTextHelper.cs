/*
 * Wraps an EditText and an underline view so the underline follows focus and the font switches
 * between a hint face and an entered-text face. Instances come from either Create overload: one
 * takes the pair directly, the other finds both among the children of a container. Both paths end
 * in Init, which sets colours and fonts, hooks the text and focus events and publishes each focus
 * change on WhenFocused.
 */
using Android.Views;
using Android.Widget;
using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Ralrarex.Droid.Utils;

namespace Droid.Helpers
{
    public class EditTextHelper
    {
        readonly EditText _editText;
        readonly View _lineView;

        readonly Subject<bool> _focused = new Subject<bool>();

        /// <summary>
        /// Scans direct children: image views are skipped, the EditText is kept and any other child
        /// becomes the underline; with several candidates, the last one in child order wins. A view
        /// that is not a group is rejected with ArgumentException.
        /// </summary>
        private EditTextHelper(View view)
        {
            var viewGroup = view as ViewGroup;

            if (viewGroup == null)
            {
                throw new ArgumentException("View is not a ViewGroup", nameof(view));
            }

            for (int i = 0; i < viewGroup.ChildCount; i++)
            {
                var child = viewGroup.GetChildAt(i);
                switch (child)
                {
                    case null:
                        continue;

                    case ImageView icon:
                        continue;
                     
                    case EditText editText:
                        _editText = editText;
                        break;

                    default:
                        _lineView = child;
                        break;
                }
            }

            Init();
        }

        private EditTextHelper(EditText editText, View line)
        {
            _editText = editText;
            _lineView = line;
            Init();
        }

        public static EditTextHelper Create(View view)
        {
            return new EditTextHelper(view);
        }

        public static EditTextHelper Create(EditText editText, View line)
        {
            return new EditTextHelper(editText, line);
        }

        public IObservable<bool> WhenFocused => _focused.AsObservable();

        public string Text { get => _editText.Text; set => _editText.Text = value; }

        /// <summary>
        /// Set default hint for EditText.
        /// </summary>
        public string Hint { get => _editText.Hint; set => _editText.Hint = value; }

        public void SetFilters(Android.Text.IInputFilter[] filsters)
        {
            _editText.SetFilters(filsters);
        }
        
        public void RequestFocus()
        {
            _editText.RequestFocus();
        }

        /// <summary>
        /// Marking the line as selected lets its selector background show the focused look.
        /// </summary>
        void HandleState(bool hasFocus)
        {
            _lineView.Selected = hasFocus;
        }

        void Init()
        {
             _lineView.SetBackgroundResource(Resource.Drawable.selector_edittext_background);

            var primaryColor = Android.Support.V4.Content.ContextCompat.GetColor(_editText.Context, Resource.Color.emboss_text);
            var hintTextColor = Android.Support.V4.Content.ContextCompat.GetColor(_editText.Context, Resource.Color.teal);

            var hintTypeFace = FontManager.Get((int)CustomFonts.TstarProRegular);
            var textTypeFace = FontManager.Get((int)CustomFonts.TstarProBold);
            // Tracks whether the field is empty so that the typeface changes only when emptiness
            // flips: typing the first character switches to bold, deleting the last one returns to
            // the regular hint face, and edits in between leave it alone.
            var noText = true;
            _editText.SetHintTextColor(new Android.Graphics.Color(hintTextColor));
            _editText.SetTextColor(new Android.Graphics.Color(primaryColor));
            _editText.Typeface = hintTypeFace;
            _editText.TextChanged += (sender, e) =>
            {
                if(string.IsNullOrEmpty(_editText.Text) != noText)
                {
                    noText = !noText;
                    _editText.Typeface = noText ? hintTypeFace : textTypeFace;
                }
            };

            _editText.FocusChange += (sender, e) =>
            {
                HandleState(e.HasFocus);
                // The subject keeps no last value, so subscribers see only changes made after they
                // subscribe.
                _focused.OnNext(e.HasFocus);
            };

            // Applies the current focus once, because the event fires only on later changes.
            HandleState(_editText.HasFocus);
        }
    }
}
