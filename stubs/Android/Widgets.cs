// Stand-in of Android.Widget (Xamarin.Android): the widgets keep their state (text, hint, checked, progress,
// children, adapter rows) and raise their events when it changes or the phone's user acts; Toast prints a line.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Text;
using Android.Text.Method;
using Android.Util;
using Android.Views;
using Java.Lang;

namespace Android.Widget
{
    public enum Orientation { Horizontal = 0, Vertical = 1 }

    public enum ToastLength { Short = 0 }

    public class TextView : View
    {
        string text = "";
        IInputFilter[] filters = new IInputFilter[0];

        public TextView(Context context, IAttributeSet attrs = null, int defStyleAttr = 0) : base(context, attrs, defStyleAttr)
        {
            if (attrs is AttributeSet a)
            {
                text = a.Text("text") ?? "";
                Hint = a.Text("hint");
                InputType = a.InputType();
                if (int.TryParse(a.Get("maxLength"), out var max)) filters = new IInputFilter[] { new InputFilterLengthFilter(max) };
            }
        }

        public string Text
        {
            get => text;
            set
            {
                var old = text;
                text = value ?? "";
                foreach (var filter in filters.OfType<InputFilterLengthFilter>())
                    if (text.Length > filter.Max) text = text.Substring(0, filter.Max);
                SelectionStart = text.Length;
                // Setting the same text again raises no TextChanged here, unlike Android, which
                // notifies its listeners on every SetText.
                if (old == text) return;
                TextChanged?.Invoke(this, new TextChangedEventArgs());
                RaisePropertyChanged(nameof(Text));
            }
        }

        public ICharSequence TextFormatted { get => new Java.Lang.String(Text); set => Text = value?.ToString(); }
        public string Hint { get; set; }
        public Typeface Typeface { get; set; }
        public GravityFlags Gravity { get; set; }
        public InputTypes InputType { get; set; }
        public ITransformationMethod TransformationMethod { get; set; }
        public virtual IKeyListener KeyListener { get; set; }
        public Android.Text.Util.MatchOptions AutoLinkMask { get; set; }
        public IMovementMethod MovementMethod { get; set; }
        public int SelectionStart { get; private set; }
        public Color CurrentTextColor { get; private set; }

        public event EventHandler<TextChangedEventArgs> TextChanged;

        /// <summary>
        /// An index outside the text is clamped to 0..length here, unlike Android's EditText, which
        /// throws an out-of-bounds exception.
        /// </summary>
        public void SetSelection(int index) => SelectionStart = System.Math.Max(0, System.Math.Min(index, text.Length));
        public void SetFilters(IInputFilter[] filters) => this.filters = filters ?? new IInputFilter[0];
        /// <summary>
        /// These five setters ignore their arguments and keep no state here, unlike Android, which
        /// applies them to the view.
        /// </summary>
        public void SetMaxLines(int maxLines) { }
        public void SetTextColor(Color color) => CurrentTextColor = color;
        public void SetHintTextColor(Color color) { }
        public void SetLinkTextColor(Color color) { }
        public void SetTextSize(ComplexUnitType unit, float size) { }
        public void SetAllCaps(bool allCaps) { }

        /// <summary>The text as the screen shows it (masked for passwords).</summary>
        internal string ShownText
        {
            get
            {
                var method = TransformationMethod;
                if (method == null && (InputType & (InputTypes)0xff0) == InputTypes.TextVariationPassword)
                    method = PasswordTransformationMethod.Instance;
                if (method == null) return text;
                var shown = method.GetTransformationFormatted(new Java.Lang.String(text), this);
                var chars = new char[shown?.Length() ?? 0];
                for (int i = 0; i < chars.Length; i++) chars[i] = shown.CharAt(i);
                return new string(chars);
            }
        }
    }

    public class EditText : TextView
    {
        public EditText(Context context, IAttributeSet attrs = null, int defStyleAttr = 0) : base(context, attrs, defStyleAttr)
        {
            KeyListener = TextKeyListener.Default;
        }
    }

    public class Button : TextView
    {
        public Button(Context context, IAttributeSet attrs = null, int defStyleAttr = 0) : base(context, attrs, defStyleAttr) { }
    }

    public class CompoundButton : Button
    {
        bool isChecked;

        public CompoundButton(Context context, IAttributeSet attrs = null, int defStyleAttr = 0) : base(context, attrs, defStyleAttr)
        {
            isChecked = (attrs as AttributeSet)?.Get("checked") == "true";
        }

        public bool Checked
        {
            get => isChecked;
            set
            {
                if (isChecked == value) return;
                isChecked = value;
                CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value));
                RaisePropertyChanged(nameof(Checked));
            }
        }

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        public void Toggle() => Checked = !Checked;

        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(bool isChecked) { IsChecked = isChecked; }
            public bool IsChecked { get; }
        }
    }

    public class CheckBox : CompoundButton
    {
        public CheckBox(Context context, IAttributeSet attrs = null, int defStyleAttr = 0) : base(context, attrs, defStyleAttr) { }
    }

    public class Switch : CompoundButton
    {
        public Switch(Context context, IAttributeSet attrs = null, int defStyleAttr = 0) : base(context, attrs, defStyleAttr) { }
    }

    public class ImageView : View
    {
        public ImageView(Context context, IAttributeSet attrs = null, int defStyleAttr = 0) : base(context, attrs, defStyleAttr)
        {
            Image = (attrs as AttributeSet)?.Drawable("src")?.Source;
        }

        /// <summary>What the view shows: a drawable's name or an image file's path.</summary>
        internal string Image { get; set; }
        public Color? ColorFilter { get; private set; }

        public void SetImageResource(int resId) => Image = resId == 0 ? null : Phone.ResourceName(resId);
        public void SetImageDrawable(Drawable drawable) => Image = drawable?.Source;
        public void SetImageURI(Net.Uri uri) => Image = uri?.Path;
        public void SetColorFilter(Color color) => ColorFilter = color;
        public void ClearColorFilter() => ColorFilter = null;
    }

    public class ImageButton : ImageView
    {
        public ImageButton(Context context, IAttributeSet attrs = null, int defStyleAttr = 0) : base(context, attrs, defStyleAttr) { }
    }

    public class ProgressBar : View
    {
        int progress;

        public ProgressBar(Context context, IAttributeSet attrs = null, int defStyleAttr = 0) : base(context, attrs, defStyleAttr)
        {
            if (attrs is AttributeSet a)
            {
                if (int.TryParse(a.Get("max"), out var max)) Max = max;
                if (int.TryParse(a.Get("progress"), out var value)) progress = value;
            }
        }

        /// <summary>
        /// Lowering Max here leaves Progress above it, unlike Android, which cuts the current
        /// progress down to the new maximum.
        /// </summary>
        public int Max { get; set; } = 100;

        public int Progress
        {
            get => progress;
            set => SetProgress(value);
        }

        internal void SetProgress(int value)
        {
            value = System.Math.Max(0, System.Math.Min(value, Max));
            if (value == progress) return;
            progress = value;
            OnProgressChanged();
            RaisePropertyChanged(nameof(Progress));
        }

        internal virtual void OnProgressChanged() { }
    }

    public class SeekBar : ProgressBar
    {
        public SeekBar(Context context, IAttributeSet attrs = null, int defStyleAttr = 0) : base(context, attrs, defStyleAttr) { }

        public event EventHandler<ProgressChangedEventArgs> ProgressChanged;
        public event EventHandler<StopTrackingTouchEventArgs> StopTrackingTouch;

        internal override void OnProgressChanged() => ProgressChanged?.Invoke(this, new ProgressChangedEventArgs(Progress));

        /// <summary>The user drags the thumb to a value and lets it go.</summary>
        internal void Seek(int value)
        {
            SetProgress(value);
            StopTrackingTouch?.Invoke(this, new StopTrackingTouchEventArgs());
        }

        public class ProgressChangedEventArgs : EventArgs
        {
            public ProgressChangedEventArgs(int progress) { Progress = progress; }
            public int Progress { get; }
        }

        public class StopTrackingTouchEventArgs : EventArgs
        {
        }
    }

    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context, IAttributeSet attrs = null, int defStyleAttr = 0) : base(context, attrs, defStyleAttr) { }
        protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams() => new LayoutParams(LayoutParams.MatchParent, LayoutParams.MatchParent);

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
        }
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context, IAttributeSet attrs = null, int defStyleAttr = 0) : base(context, attrs, defStyleAttr)
        {
            Orientation = (attrs as AttributeSet)?.Get("orientation") == "vertical" ? Orientation.Vertical : Orientation.Horizontal;
        }

        public Orientation Orientation { get; set; }
        /// <summary>
        /// Both orientations get wrap-content defaults here, unlike Android, which gives a vertical
        /// LinearLayout match-parent width.
        /// </summary>
        protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams() => new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent);

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
            public LayoutParams(int width, int height, float weight) : base(width, height) { Weight = weight; }
            public float Weight { get; set; }
        }
    }

    public class RelativeLayout : ViewGroup
    {
        public RelativeLayout(Context context, IAttributeSet attrs = null, int defStyleAttr = 0) : base(context, attrs, defStyleAttr) { }
        protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams() => new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent);

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
        }
    }

    public class ScrollView : FrameLayout
    {
        public ScrollView(Context context, IAttributeSet attrs = null, int defStyleAttr = 0) : base(context, attrs, defStyleAttr) { }
        /// <summary>
        /// Scrolling is ignored here, unlike Android, which moves the content.
        /// </summary>
        public void ScrollTo(int x, int y) { }
    }

    /// <summary>A list that asks its adapter for every row's view.</summary>
    public class ListView : ViewGroup
    {
        BaseAdapter adapter;

        public ListView(Context context, IAttributeSet attrs = null, int defStyleAttr = 0) : base(context, attrs, defStyleAttr) { }

        public BaseAdapter Adapter
        {
            get => adapter;
            set
            {
                adapter = value;
                Refresh();
            }
        }

        void Refresh()
        {
            // Rows are rebuilt only when Adapter is assigned, and each position's old row view is
            // passed back by index, unlike Android, which builds only on-screen rows and rebuilds
            // on data-set changes.
            Phone.Current.RunOnUiThread(() =>
            {
                var rows = Children.ToList();
                RemoveAllViews();
                for (int i = 0; i < (adapter?.Count ?? 0); i++)
                    AddView(adapter.GetView(i, i < rows.Count ? rows[i] : null, this));
            });
        }
    }

    public abstract class BaseAdapter : Java.Lang.Object
    {
        public abstract int Count { get; }
        public abstract long GetItemId(int position);
        public abstract View GetView(int position, View convertView, ViewGroup parent);
    }

    public abstract class BaseAdapter<T> : BaseAdapter
    {
        public abstract T this[int position] { get; }
    }

    public class Toast : Java.Lang.Object
    {
        readonly string text;
        Toast(string text) { this.text = text; }
        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(text);
        public void Show() => Phone.Print("toast: " + text);
    }
}
