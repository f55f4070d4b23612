using System;
using System.Reactive.Disposables;
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using Splat;
using CORE.Language;

namespace Droid.Fragments
{
    public abstract partial class BaseFragment : Fragment
    {
        /// <summary>
        /// Read from a resource flag, so the value follows the device configuration rather than any
        /// runtime check.
        /// </summary>
        public bool IsTablet => Resources.GetBoolean(Resource.Boolean.isTablet);
        public CompositeDisposable SubscriptionDisposable { get; } = new CompositeDisposable();
        /// <summary>
        /// Subscriptions made with the view, released when the view is destroyed.
        /// </summary>
        public CompositeDisposable ViewDisposable { get; } = new CompositeDisposable();

        protected abstract void InjectViews();

        protected BaseFragment(IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        protected BaseFragment()
        {
        }

        #region Lifecycle

        /// <summary>
        /// Views are looked up before the UI is set up, so overrides of SetupUserInterface can rely
        /// on fields filled by InjectViews.
        /// </summary>
        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            InjectViews();
            SetupUserInterface();
        }

        /// <summary>
        /// Subscriptions are rebuilt on every resume and cleared on pause, so they only run while
        /// the fragment is in the foreground.
        /// </summary>
        public override void OnResume()
        {
            base.OnResume();
            // Clearing first keeps a second resume from stacking duplicate subscriptions.
            SubscriptionDisposable.Clear();
            SetupReactiveSubscription(SubscriptionDisposable);
        }

        public override void OnPause()
        {
            base.OnPause();
            SubscriptionDisposable.Clear();
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();
            SubscriptionDisposable.Clear();
            ViewDisposable.Clear();
        }

        #endregion

        #region Virtual Member

        public virtual void SetupUserInterface()
        {
        }

        public virtual void SetupReactiveSubscription(CompositeDisposable disp)
        {
        }

        #endregion

        #region Helper

        /// <summary>
        /// Posts to the main looper even when already on it, so the action always runs later, never
        /// inline.
        /// </summary>
        public void RunOnUiThread(Action action)
        {
            var mainHandler = new Handler(Context.MainLooper);
            mainHandler.Post(action);
        }

        public T FindViewById<T>(int resourceId) where T : View => View.FindViewById<T>(resourceId);

        public View FindViewById(int resourceId) => View.FindViewById(resourceId);

        #endregion

        #region CallbackErro

        public void ShowToast(string msg)
        {
            RunOnUiThread(() => { Toast.MakeText(global::Android.App.Application.Context, msg, ToastLength.Short).Show(); });
        }

        /// <summary>
        /// Hides any loading overlay before showing the message.
        /// </summary>
        public void Error(string err)
        {
            HideLoading();
            ShowToast(err);
        }

        #endregion
    }
}
