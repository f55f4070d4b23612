using CORE.ViewModels;
using Splat;

namespace Droid.Fragments
{
    /// <summary>
    /// Base for pump screens; the static fields are shared by every instance and survive fragment
    /// recreation.
    /// </summary>
    public abstract class PumpFragment : BaseHomeFragment
    {
        public static int _currentMinMaxPercent = 100;
        public static int _currentConstantCurve = 5;
        public static int _currentProportionalCurve = 5;
        public static int _currentAutomaticCurve = 0;

        protected PumpFragment()
        {
        }

        protected PumpFragment(System.IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public override void SetupUserInterface()
        {
            base.SetupUserInterface();
        }

        public override void SetupReactiveSubscription(System.Reactive.Disposables.CompositeDisposable disp)
        {
            base.SetupReactiveSubscription(disp);
        }
    }
}
