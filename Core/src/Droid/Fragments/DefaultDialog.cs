/*
 * A dialog fragment built by its nested Builder, which writes straight into the fields of one
 * DefaultDialog and returns it from Create. When the view is created, each field is applied: an
 * image id of 0 or a null text hides its view, and every button dismisses the dialog before
 * running its action. Builder calls must therefore come before the dialog is shown, because the
 * fields are read in OnViewCreated.
 */
using System;
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;

namespace Droid.Fragments
{
    /// <summary>
    /// A dialog with an image, a title, a message and up to two buttons; a button dismisses the
    /// dialog, then runs its action. What is not set is not shown.
    /// </summary>
    public class DefaultDialog : DialogFragment
    {
        int _img;
        string _title, _message, _left, _right;
        Action _onLeft, _onRight;
        /// <summary>
        /// True by default; in this class only Builder.SetDismissOnOutsideTouch changes it.
        /// </summary>
        bool _dismissOnOutsideTouch = true;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return inflater.Inflate(Resource.Layout.DialogDefault, container, false);
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            Dialog?.SetCanceledOnTouchOutside(_dismissOnOutsideTouch);

            var img = view.FindViewById<ImageView>(Resource.Id.dialog_img);
            img.SetImageResource(_img);
            // 0 is the unset default, so a dialog built without SetImg shows no image.
            img.Visibility = _img == 0 ? ViewStates.Gone : ViewStates.Visible;
            SetText(view.FindViewById<TextView>(Resource.Id.dialog_title), _title);
            SetText(view.FindViewById<TextView>(Resource.Id.dialog_message), _message);
            SetButton(view.FindViewById<Button>(Resource.Id.dialog_left), _left, _onLeft);
            SetButton(view.FindViewById<Button>(Resource.Id.dialog_right), _right, _onRight);
        }

        static void SetText(TextView view, string text)
        {
            view.Text = text;
            // Only null hides the view; an empty string leaves it visible with no text.
            view.Visibility = text == null ? ViewStates.Gone : ViewStates.Visible;
        }

        void SetButton(Button button, string text, Action action)
        {
            SetText(button, text);
            // Every button dismisses the dialog, so a button with a null action just closes it.
            button.Click += (sender, e) =>
            {
                Dismiss();
                action?.Invoke();
            };
        }

        public class Builder
        {
            readonly DefaultDialog _dialog = new DefaultDialog();

            public Builder SetImg(int img) { _dialog._img = img; return this; }
            public Builder SetTitle(string title) { _dialog._title = title; return this; }
            public Builder SetMessage(string message) { _dialog._message = message; return this; }
            public Builder SetButtonLeft(string text, Action action) { _dialog._left = text; _dialog._onLeft = action; return this; }
            public Builder SetButtonRight(string text, Action action) { _dialog._right = text; _dialog._onRight = action; return this; }
            public Builder SetDismissOnOutsideTouch(bool dismiss) { _dialog._dismissOnOutsideTouch = dismiss; return this; }
            /// <summary>
            /// Cancelable on the fragment controls closing with back, apart from the outside-touch
            /// setting.
            /// </summary>
            public Builder SetDismissOnBack(bool dismiss) { _dialog.Cancelable = dismiss; return this; }
            public DefaultDialog Create() => _dialog;
        }
    }
}
