/*
 * Lists the manuals of the user's trucks and opens a tapped one as a PDF. The list starts empty
 * and is filled once ManualViewModel.GetManuals returns; rows are labelled with the truck name and
 * carry the manual model for the tap handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Core.Model;
using Core.Screens;
using Core.ViewModels;
using Droid.Activitys.Base;
using Droid.Adpaters;

namespace Droid.Activitys.Menu
{
    /// <summary>
    /// The manuals of the user's trucks (downloaded by ManualViewModel); a tap opens one as PDF.
    /// </summary>
    [Activity(Label = "MyManualsActivity", ScreenOrientation = ScreenOrientation.Portrait)]
    public class MyManualsActivity : BaseMenuActivity<ManualViewModel>
    {
        private RVStringAdapter _adapter;
        private RecyclerView Manuals { get; set; }
        private TextView Empty { get; set; }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.ActivityMyManuals);
        }

        protected override void InjectViews()
        {
            Manuals = FindViewById<RecyclerView>(Resource.Id.manuals_rv);
            Empty = FindViewById<TextView>(Resource.Id.manuals_empty_tv);
        }

        /// <summary>
        /// async void returns to SetContentView at the await, so the base goes on to SetLang while
        /// the manuals load. Results are applied with RunOnUiThread because the continuation may
        /// not be on the UI thread.
        /// </summary>
        protected override async void SetupUserInterface()
        {
            base.SetupUserInterface();
            _adapter = new RVStringAdapter(new List<Item>());
            Manuals.SetLayoutManager(new LinearLayoutManager(this));
            Manuals.SetAdapter(_adapter);

            ViewModel = new ManualViewModel();
            RegisterViewModel(ViewModel);
            var manuals = await ViewModel.GetManuals();
            RunOnUiThread(() =>
            {
                // A manual without a truck gets a null label; the empty text is shown only for a
                // count of 0.
                _adapter.ClearAndReplace(manuals.Select(m => new Item { Label = m.Truck?.Name, Data = m }));
                Empty.Visibility = manuals.Count == 0 ? ViewStates.Visible : ViewStates.Gone;
            });
        }

        protected override void SetLang()
        {
            base.SetLang();
            MenuTitle.Text = TManual.MyManuals.Title;
            Empty.Text = TManual.MyManuals.Empty;
        }

        protected override void SetupReactiveSubscriptions()
        {
            base.SetupReactiveSubscriptions();
            // Needs _adapter, which SetupUserInterface makes during SetContentView.
            _adapter.WhenItemClick()
                .Select(args => (ManualModel)args.Item.Data)
                .Subscribe(OpenManual)
                .DisposeWith(SubscriptionDisposables);
        }

        private void OpenManual(ManualModel manual)
        {
            var intent = new Intent(Intent.ActionView);
            intent.SetDataAndType(manual.IsDownloaded ? Android.Net.Uri.Parse("file://" + manual.Path) : Android.Net.Uri.Parse(manual.Link), "application/pdf");
            // Without any app able to open it, the chooser start throws, and a toast is shown
            // instead.
            try { StartActivity(Intent.CreateChooser(intent, TGeneral.OpenWith)); }
            catch (ActivityNotFoundException) { ShowToast(TGeneral.CouldntOpenPdf); }
        }
    }
}
