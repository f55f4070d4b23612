// Stand-in of Android.Views (Xamarin.Android): View and ViewGroup keep their state (visibility, enabled, selected,
// focus, tag, children) and raise their events when the phone's user acts on them; Window, LayoutInflater,
// MotionEvent, animations (they end after their duration) and Android.Animation.LayoutTransition.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;

namespace Android.Views
{
    public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }

    [Flags]
    public enum GravityFlags { Right = 5, End = 8388613 }

    public enum MotionEventActions { Down = 0, Up = 1, Cancel = 3 }

    [Flags]
    public enum SoftInput { AdjustResize = 16, AdjustPan = 32 }

    [Flags]
    public enum WindowManagerFlags { KeepScreenOn = 128 }

    public interface IViewParent
    {
    }

    public class MotionEvent : Java.Lang.Object
    {
        internal MotionEvent(MotionEventActions action) { ActionMasked = action; }
        public MotionEventActions ActionMasked { get; }
    }

    public class ViewTreeObserver : Java.Lang.Object
    {
        public event EventHandler GlobalLayout;
        internal void DispatchGlobalLayout() => GlobalLayout?.Invoke(this, EventArgs.Empty);
    }

    public partial class View : Java.Lang.Object, INotifyPropertyChanged
    {
        ViewStates visibility;
        bool enabled = true;
        Context context;

        public View(Context context, IAttributeSet attrs = null, int defStyleAttr = 0)
        {
            this.context = context;
            if (attrs is AttributeSet a)
            {
                IdName = a.IdName;
                Id = a.Id;
                visibility = a.Get("visibility") switch { "gone" => ViewStates.Gone, "invisible" => ViewStates.Invisible, _ => ViewStates.Visible };
                enabled = a.Get("enabled") != "false";
                if (a.Get("tag") is string tag) Tag = tag;
                Background = a.Drawable("background");
            }
        }

        public Context Context => context;
        public int Id { get; set; }
        internal string IdName;
        public IViewParent Parent { get; internal set; }
        public ViewStates Visibility { get => visibility; set { visibility = value; Phone.Current.RequestLayout(); } }
        public bool Enabled { get => enabled; set { enabled = value; RaisePropertyChanged(nameof(Enabled)); } }
        public bool Selected { get; set; }
        public Java.Lang.Object Tag { get; set; }
        public float Alpha { get; set; } = 1;
        public float ScaleX { get; set; } = 1;
        public float ScaleY { get; set; } = 1;
        public float TranslationX { get; set; }
        public float TranslationY { get; set; }
        public Drawable Background { get; set; }
        public ViewGroup.LayoutParams LayoutParameters { get; set; }
        public int Width { get; internal set; }
        public int Height { get; internal set; }
        public int MeasuredWidth => Width;
        public int MeasuredHeight => Height;
        public int Bottom { get; internal set; }
        public bool IsInEditMode => false;
        public bool IsFocused => Phone.Current.Focused == this;
        /// <summary>
        /// Only this view's own focus counts here, unlike Android, where HasFocus is also true when
        /// a descendant holds focus.
        /// </summary>
        public bool HasFocus => IsFocused;
        public ViewTreeObserver ViewTreeObserver { get; } = new ViewTreeObserver();
        public IOnFocusChangeListener OnFocusChangeListener { get; set; }

        public event EventHandler Click;
        public event EventHandler<LongClickEventArgs> LongClick;
        public event EventHandler<TouchEventArgs> Touch;
        public event EventHandler<FocusChangeEventArgs> FocusChange;
        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string name) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));

        public virtual View FindViewById(int id) => id != 0 && Id == id ? this : null;

        public T FindViewById<T>(int id) where T : View
        {
            var view = FindViewById(id);
            if (view == null || view is T) return (T)view;
            throw new InvalidCastException($"view {view.IdName ?? id.ToString()} is a {view.GetType().Name}, not a {typeof(T).Name}");
        }

        public static View Inflate(Context context, int resource, ViewGroup root) => LayoutInflater.FromContext(context).Inflate(resource, root);

        public bool RequestFocus()
        {
            // Any enabled and visible view takes focus in this stub, unlike Android, which also
            // requires the view to be focusable and can refuse for other reasons.
            if (!enabled || visibility != ViewStates.Visible) return false;
            Phone.Current.SetFocus(this);
            return true;
        }

        public void ClearFocus()
        {
            if (IsFocused) Phone.Current.SetFocus(null);
        }

        internal void DispatchFocus(bool hasFocus)
        {
            OnFocusChangeListener?.OnFocusChange(this, hasFocus);
            FocusChange?.Invoke(this, new FocusChangeEventArgs(hasFocus));
        }

        public bool Post(Action action) { Phone.Current.Post(action); return true; }
        public bool PostDelayed(Action action, long delayMillis) { Phone.Current.Post(action, delayMillis); return true; }

        public void SetBackgroundResource(int resid) => Background = new Drawable(Phone.ResourceName(resid));
        public void SetBackgroundColor(Color color) => Background = new Drawable(color.ToString());
        /// <summary>
        /// The padding is ignored and not stored here, unlike Android, which keeps it and reports
        /// it through the padding properties.
        /// </summary>
        public void SetPadding(int left, int top, int right, int bottom) { }

        public void BringToFront()
        {
            // Moving the view goes through RemoveView here, so a focused view (or a group holding
            // the focus) loses focus, unlike Android's BringToFront, which only reorders the
            // children.
            if (Parent is ViewGroup parent) { parent.RemoveView(this); parent.AddView(this); }
        }

        public void StartAnimation(Animations.Animation animation) => animation.Start();

        public ViewPropertyAnimator Animate() => new ViewPropertyAnimator(this);

        internal bool HasClickHandlers => Click != null;
        internal bool HasTouchHandlers => Touch != null;
        internal bool HasLongClickHandlers => LongClick != null;

        /// <summary>A tap: touch down and up reach the touch handlers; if none consumed them, the click handlers run.</summary>
        public bool PerformClick()
        {
            bool handled = false;
            if (Touch != null)
                handled = DispatchTouch(MotionEventActions.Down) | DispatchTouch(MotionEventActions.Up);
            if (!handled) Click?.Invoke(this, EventArgs.Empty);
            return true;
        }

        public bool PerformLongClick()
        {
            var args = new LongClickEventArgs(true);
            LongClick?.Invoke(this, args);
            return args.Handled;
        }

        internal bool DispatchTouch(MotionEventActions action)
        {
            var args = new TouchEventArgs(true, new MotionEvent(action));
            Touch?.Invoke(this, args);
            return args.Handled;
        }

        public interface IOnFocusChangeListener
        {
            void OnFocusChange(View v, bool hasFocus);
        }

        public class LongClickEventArgs : EventArgs
        {
            public LongClickEventArgs(bool handled) { Handled = handled; }
            public bool Handled { get; set; }
        }

        public class TouchEventArgs : EventArgs
        {
            public TouchEventArgs(bool handled, MotionEvent e) { Handled = handled; Event = e; }
            public bool Handled { get; set; }
            public MotionEvent Event { get; }
        }

        public class FocusChangeEventArgs : EventArgs
        {
            public FocusChangeEventArgs(bool hasFocus) { HasFocus = hasFocus; }
            public bool HasFocus { get; }
        }
    }

    public class ViewGroup : View, IViewParent
    {
        readonly List<View> children = new List<View>();

        public ViewGroup(Context context, IAttributeSet attrs = null, int defStyleAttr = 0) : base(context, attrs, defStyleAttr) { }

        public int ChildCount => children.Count;
        public View GetChildAt(int index) => index >= 0 && index < children.Count ? children[index] : null;
        internal IReadOnlyList<View> Children => children;
        public Animation.LayoutTransition LayoutTransition { get; set; }

        public void AddView(View child) => AddView(child, -1, child.LayoutParameters);
        public void AddView(View child, LayoutParams layoutParams) => AddView(child, -1, layoutParams);

        public void AddView(View child, int index, LayoutParams layoutParams)
        {
            if (child.Parent != null) throw new InvalidOperationException("The specified child already has a parent. You must call removeView() on the child's parent first.");
            child.LayoutParameters = layoutParams ?? GenerateDefaultLayoutParams();
            child.Parent = this;
            // An index above the child count appends the view here, unlike Android, which throws
            // an out-of-bounds exception.
            if (index < 0 || index > children.Count) children.Add(child); else children.Insert(index, child);
            Phone.Current.RequestLayout();
        }

        public void RemoveView(View child)
        {
            if (children.Remove(child)) child.Parent = null;
            if (child.IsFocused || child is ViewGroup g && g.Contains(Phone.Current.Focused)) Phone.Current.SetFocus(null);
        }

        public void RemoveAllViews()
        {
            foreach (var child in children.ToArray()) RemoveView(child);
        }

        internal bool Contains(View view)
        {
            for (var v = view; v != null; v = v.Parent as View)
                if (v == this) return true;
            return false;
        }

        protected virtual LayoutParams GenerateDefaultLayoutParams() => new MarginLayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent);

        internal LayoutParams GenerateLayoutParams(int width, int height, float weight)
        {
            var lp = GenerateDefaultLayoutParams();
            lp.Width = width;
            lp.Height = height;
            if (lp is Widget.LinearLayout.LayoutParams l) l.Weight = weight;
            return lp;
        }

        public override View FindViewById(int id)
        {
            if (base.FindViewById(id) is View self) return self;
            foreach (var child in children)
                if (child.FindViewById(id) is View found) return found;
            return null;
        }

        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;
            public const int WrapContent = -2;
            public LayoutParams(int width, int height) { Width = width; Height = height; }
            public int Width { get; set; }
            public int Height { get; set; }
        }

        public class MarginLayoutParams : LayoutParams
        {
            public MarginLayoutParams(int width, int height) : base(width, height) { }
            /// <summary>
            /// The margins are ignored and not stored here, unlike Android, which keeps them in the
            /// margin fields.
            /// </summary>
            public void SetMargins(int left, int top, int right, int bottom) { }
        }
    }

    public class LayoutInflater : Java.Lang.Object
    {
        readonly Context context;
        LayoutInflater(Context context) { this.context = context; }

        public static LayoutInflater FromContext(Context context) => new LayoutInflater(context);

        public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

        public View Inflate(int resource, ViewGroup root, bool attachToRoot) => Phone.Current.Resources.Inflate(context, resource, root, attachToRoot);
    }

    public class Window : Java.Lang.Object
    {
        /// <summary>
        /// These three methods do nothing in this stub, whereas Android applies the input mode, the
        /// window flags and the background.
        /// </summary>
        public void SetSoftInputMode(SoftInput mode) { }
        public void AddFlags(WindowManagerFlags flags) { }
        public void SetBackgroundDrawableResource(int resid) { }
    }

    /// <summary>A view animation: it changes nothing on screen and ends after its duration.</summary>
    public class ViewPropertyAnimator : Java.Lang.Object
    {
        readonly View view;
        readonly List<Action> changes = new List<Action>();
        long duration = 300;
        Java.Lang.IRunnable endAction;

        internal ViewPropertyAnimator(View view) { this.view = view; }

        public ViewPropertyAnimator TranslationX(float value) { changes.Add(() => view.TranslationX = value); return this; }
        public ViewPropertyAnimator TranslationY(float value) { changes.Add(() => view.TranslationY = value); return this; }
        public ViewPropertyAnimator SetDuration(long value) { duration = value; return this; }
        public ViewPropertyAnimator WithEndAction(Java.Lang.IRunnable runnable) { endAction = runnable; return this; }

        /// <summary>
        /// Nothing runs until Start is called here, unlike Android, whose property animator also
        /// starts on its own at the next frame.
        /// </summary>
        public void Start()
        {
            Phone.Current.Post(() =>
            {
                foreach (var change in changes) change();
                endAction?.Run();
            }, duration);
        }
    }
}

namespace Android.Views.Animations
{
    public enum Dimension { RelativeToSelf = 1 }

    public class Animation : Java.Lang.Object
    {
        public long Duration { get; set; }
        public event EventHandler<AnimationEndEventArgs> AnimationEnd;
        internal void Start() => Phone.Current.Post(() => AnimationEnd?.Invoke(this, new AnimationEndEventArgs()), Duration);

        public class AnimationEndEventArgs : EventArgs
        {
        }
    }

    public class ScaleAnimation : Animation
    {
        public ScaleAnimation(float fromX, float toX, float fromY, float toY, Dimension pivotXType, float pivotXValue, Dimension pivotYType, float pivotYValue) { }
    }
}

namespace Android.Animation
{
    public class LayoutTransition : Java.Lang.Object
    {
    }
}

namespace Android.Util
{
    public interface IAttributeSet
    {
    }

    public enum ComplexUnitType { Px = 0, Sp = 2 }

    public class DisplayMetrics : Java.Lang.Object
    {
        /// <summary>
        /// These are fixed values here, while Android fills them in from the real display.
        /// </summary>
        public float Density { get; set; } = 3f;
        public int WidthPixels { get; set; } = 1080;
        public int HeightPixels { get; set; } = 1920;
    }
}
