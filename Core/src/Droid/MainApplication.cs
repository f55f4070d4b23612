using System;
using Android.App;
using Android.Runtime;

namespace Droid
{
    /// <summary>
    /// The app's start: both cores are set up before the first screen (LoginActivity) opens.
    /// </summary>
    [Application]
    public class MainApplication : Application
    {
        public MainApplication(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }

        public override void OnCreate()
        {
            base.OnCreate();
            AppBootstrapperDroid.Initialize();
            AppBootstrapper.Initialize(this);
        }
    }
}
