/*
 * Main screen after login: it builds a tab host fragment holding the graphics and diagnosis
 * fragments, a side drawer menu, and a header with the device name, model name, air indicator and
 * padlock icon, which device-listener subscriptions keep up to date. The padlock icon gives remote
 * control priority over the padlock, and shows a no-message icon when neither is set. As
 * navigator, PushFragment replaces the content frame and records a back-stack entry, while
 * PopFragment returns to the tab host. Each resume asks to connect to the device if it is not
 * connected.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Support.Design.Widget;
using Android.Support.V4.Widget;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using CORE;
using CORE.Storage;
using Droid.Fragments;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using CORE.ViewModels;
using static CoreBluetooth.Device.ConnexionState;
using Droid.Dialogs;
using FFImageLoading;
using FFImageLoading.Transformations;
using Android.Support.V4.App;
using Android.Support.V4.View;
using Ralrarex.Droid.Utils;
using Ralrarex.Common;
using Droid.Views;
using Android.Net;
using Support = Android.Support.V4.App.Fragment;

namespace Droid.Activitys
{
    /// <summary>
    /// Orientation and screen-size changes are handled in place, so rotating does not recreate the
    /// activity and its fragments.
    /// </summary>
    [Activity(Label = "HomeActivity", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class HomeActivity : Base.BaseMenuActivity, Fragments.INavigator
    {
        PumpGraphicsFragment _graphFragment;
        PumpSettingsFragment _settingsFragment;
        HomeFragment _homeFragment;
        public const string DEVICE = "device";

        ImageView imgAdmin;
        ImageView imgDemo;
        ImageView imgSlider;
        ImageView imgPadlock;
        TextView txtModelName;
        TextView txtName;
        ImageView imgAir;
        ImageView imgInfo;
        View infoView;
        DrawerLayout drawer_layout;
        MenuView menu;
        /// <summary>
        /// Last fragment passed to PushFragment.
        /// </summary>
        Support _fragment;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.Home);

            // Order matters: views must be found before SetupMenu uses the menu, and SetupTabs
            // must create _graphFragment and _homeFragment before SetupMenu passes them on.
            InjectViews();
            SetupTabs();
            SetupMenu();

            // The admin icon appears only for admin users, and the demo icon only in
            // demo-without-login mode.
            imgAdmin.Visibility = UserViewModel.IsAdmin ? ViewStates.Visible : ViewStates.Gone;
            imgDemo.Visibility = CORE.UserState.UserStateMode == UserStateMode.DemoWithoutLogin ? ViewStates.Visible : ViewStates.Gone;

            imgSlider.OnTouch(OnImgSlider, true);
            imgPadlock.OnTouch(OnImgPadlock, false);
            // A new InfoDialog is created on each touch.
            infoView.OnTouch(() => { new InfoDialog().Show(SupportFragmentManager, "info_dialog"); });
        }

        protected override void SetupReactiveSubscriptions()
        {
            base.SetupReactiveSubscriptions();
            Device.Listener.Name.WhenUpdated.Subscribe(name =>
            {
                // Null or empty names are ignored, so the previous text stays on screen.
                if (!string.IsNullOrEmpty(name))
                {
                    txtName.Text = name;
                }
            }).DisposeWith(SubscriptionDisposables);

            Device.Listener.ModelName.WhenUpdated.Subscribe(name =>
            {
                if (!string.IsNullOrEmpty(name))
                {
                    txtModelName.Text = name;
                }
            }).DisposeWith(SubscriptionDisposables);

            Listener.AirDetect.WhenUpdated.Subscribe(hasAir =>
            {
                imgAir.Visibility = hasAir ? ViewStates.Visible : ViewStates.Gone;
            }).DisposeWith(SubscriptionDisposables);

            // Both flags go through SetPadlockState, which reads the current Device.Info values
            // rather than the emitted data, so the icon always reflects both flags together.
            Listener.IsPadlockOn.WhenUpdated.Subscribe(data => SetPadlockState()).DisposeWith(SubscriptionDisposables);
            Listener.IsRemoteControlled.WhenUpdated.Subscribe(data => SetPadlockState()).DisposeWith(SubscriptionDisposables);
        }

        private void OnImgSlider()
        {
            drawer_layout.OpenDrawer(menu);
        }

        private async void OnImgPadlock()
        {
            // Catching here keeps failures of the padlock toggle from escaping this async void
            // handler; they are only logged.
            try
            {
                await Device.TooglePadlock();
            }
            catch (Exception ex)
            {
                DeviceLog.Log(ex);
            }
        }

        void SetPadlockState()
        {
            // Example: remote control on and padlock on gives the remote icon; remote off and
            // padlock on gives the parental icon.
            if(Device.Info.IsRemoteControlled)
                imgPadlock.SetImageResource(Resource.Drawable.notification_remote);
            else if(Device.Info.IsPadlockOn)
                imgPadlock.SetImageResource(Resource.Drawable.notification_parental);
            else
                imgPadlock.SetImageResource(Resource.Drawable.notification_no_message);
        }

        protected override void OnResume()
        {
            base.OnResume();
            ConnectToDeviceIfNotConnected();
        }


        void InjectViews()
        {
            drawer_layout = FindViewById<DrawerLayout>(Resource.Id.drawer_layout);
            imgSlider = FindViewById<ImageView>(Resource.Id.img_menu);
            imgPadlock = FindViewById<ImageView>(Resource.Id.img_padlock);
            imgAdmin = FindViewById<ImageView>(Resource.Id.img_admin);
            imgDemo = FindViewById<ImageView>(Resource.Id.img_demo);
            imgAir = FindViewById<ImageView>(Resource.Id.img_air);
            imgInfo = FindViewById<ImageView>(Resource.Id.img_info);
            menu = FindViewById<MenuView>(Resource.Id.menu);
            txtModelName = FindViewById<TextView>(Resource.Id.txt_modelname);
            txtName = FindViewById<TextView>(Resource.Id.txt_name);
            // Same view id as imgInfo; this reference is the one given the touch handler.
            infoView = FindViewById(Resource.Id.img_info);

            // Fonts are set after the text views are found, since SetFonts reads them.
            SetFonts();
        }

        void SetFonts()
        {
            txtModelName.Typeface = FontManager.Get(Ralrarex.Common.Fonts.OpenSans_Bold);
            txtName.Typeface = FontManager.Get(Ralrarex.Common.Fonts.OpenSans_Regular);
        }

        public void PopFragment()
        {
            // Passing a null name with the inclusive flag pops every back-stack entry, which
            // leaves the tab host set in SetupTabs.
            SupportFragmentManager.PopBackStack(null, Android.Support.V4.App.FragmentManager.PopBackStackInclusive);
        }

        public void PushFragment(Support fragment)
        {
            _fragment = fragment;
            Android.Support.V4.App.FragmentTransaction ft = SupportFragmentManager.BeginTransaction();
            // Added to the back stack, so Back returns to the previous content of home_frame.
            ft.Replace(Resource.Id.home_frame, fragment);
            ft.AddToBackStack(null);
            ft.Commit();
        }

        void SetupTabs()
        {
            _graphFragment = new PumpGraphicsFragment();
            _settingsFragment = new PumpSettingsFragment();

            var fragments = new List<(string title, Support fragment)>
            {
                (title: CORE.THome.Graphics, fragment: _graphFragment),
                (title: CORE.THome.Diagnosis, fragment: _settingsFragment),
            };

            _homeFragment = new HomeFragment(fragments);

            Android.Support.V4.App.FragmentTransaction ft = SupportFragmentManager.BeginTransaction();
            // Not added to the back stack, so the tab host stays as the base content under pushed
            // fragments.
            ft.Replace(Resource.Id.home_frame, _homeFragment).Commit();
        }

        private void SetupMenu()
        {
            menu.SetBaseActivity(this, _graphFragment, _homeFragment);
        }

        private void DiagnosisTab()
        {
            // On tablets these tab switches do nothing.
            if (IsRuningOnTablet)
                return;

            _homeFragment.DiagnosisTab();
        }

        private void GraphicsTab()
        {
            if (IsRuningOnTablet)
                return;

            _homeFragment.GraphicsTab();
        }
    }
}
