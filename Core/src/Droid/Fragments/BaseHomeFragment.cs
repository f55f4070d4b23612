using System;
using Android.Content;
using CORE.Language;
using CORE.ViewModels;
using Splat;

namespace Droid.Fragments
{
    /// <summary>
    /// Requires the host activity to implement INavigator.
    /// </summary>
    public abstract class BaseHomeFragment : BaseFragment
    {
        public INavigator Navigator { get; private set; }

        protected BaseHomeFragment()
        {
        }

        protected BaseHomeFragment(IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public override void OnAttach(Context context)
        {
            base.OnAttach(context);
            // A host that is not a navigator fails fast at attach time instead of on first
            // navigation.
            Navigator = context as INavigator;

            if (Navigator == null)
            {
                throw new Exception($"Activity need to implement {nameof(INavigator)}");
            }
        }


    }
}
