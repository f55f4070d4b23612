/*
 * Saves the cover chosen in the device list as a truck and opens the cover home. The device's
 * address and name come from TruckViewModel.GetDevice, and the code and name come from this form.
 * After AddTruck, the stored truck with the same code becomes the selected truck.
 */
using System;
using System.Linq;
using System.Reactive.Disposables;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using Core.Model;
using Core.Screens;
using Core.ViewModels;
using Droid.Activitys.Base;
using Droid.Extensions;
using Rx.Extensions;

namespace Droid.Activitys.User
{
    /// <summary>
    /// Adds the cover picked in BtDeviceListDialog (TruckViewModel.GetDevice) as a truck with the
    /// code and name given here, selects it and opens the cover home.
    /// </summary>
    [Activity(Label = "AccessActivity", ScreenOrientation = ScreenOrientation.Portrait)]
    public class AccessActivity : BaseMenuActivity<TruckViewModel>
    {
        private TextView SubTitle { get; set; }
        private EditText Code { get; set; }
        private EditText Name { get; set; }
        private Button Access { get; set; }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.ActivityAccess);
        }

        protected override void InjectViews()
        {
            SubTitle = FindViewById<TextView>(Resource.Id.access_sub_title_tv);
            Code = FindViewById<EditText>(Resource.Id.CodeEditText);
            Name = FindViewById<EditText>(Resource.Id.NameEditText);
            Access = FindViewById<Button>(Resource.Id.access_btn);
        }

        protected override void SetupUserInterface()
        {
            base.SetupUserInterface();
            ViewModel = new TruckViewModel();
            RegisterViewModel(ViewModel);
        }

        protected override void SetLang()
        {
            base.SetLang();
            MenuTitle.Text = TAccess.Title;
            SubTitle.Text = TAccess.SubTitle;
            Code.SetHintCompat(TAccess.Code);
            Name.SetHintCompat(TAccess.Name);
            Access.Text = TAccess.Access;
        }

        protected override void SetupReactiveSubscriptions()
        {
            base.SetupReactiveSubscriptions();
            Access.WhenClick(OnAccessClick).DisposeWith(SubscriptionDisposables);
        }

        private async void OnAccessClick()
        {
            var device = TruckViewModel.GetDevice();
            // With no chosen device, Device is Guid.Empty and CoverName is null.
            var truck = new TruckModel { Device = device?.Adr ?? Guid.Empty, CoverName = device?.Name, Code = Code.Text, Name = Name.Text };
            Loading(true);
            await ViewModel.AddTruck(truck);
            Loading(false);
            // Prefers the stored copy of the truck; if several share the code the first is taken,
            // and if none matches the local model is used.
            TruckViewModel.SelectedTruck = ViewModel.Data.Trucks.FirstOrDefault(item => item.Code == truck.Code) ?? truck;
            // Switching screens must happen on the UI thread after the awaits.
            RunOnUiThread(() => StartNewActivity(typeof(Menu.HomeActivity)));
        }
    }
}
