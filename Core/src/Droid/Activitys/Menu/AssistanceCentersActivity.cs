/*
 * Shows assistance centers grouped by city. A header names the current city and its center count,
 * a list below it shows that city's centers, and a dropdown list of all cities lets the user
 * switch. SetupUserInterface builds both RecyclerViews with empty adapters and starts a load.
 * SetData fills them from the view model and shows the first city. CityItemClick swaps the header
 * and the list when a dropdown entry is tapped, and _selectedCity keeps the shown city's position
 * so tapping it again does nothing.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Ralrarex.Droid.Widgets;
using Ralrarex.Droid.Anim.Views;
using Ralrarex.Droid.Anim;
using Droid.Adapters;
using Droid.Activitys.Base;
using Droid.Extensions;
using Droid.Fragments;
using Droid.Utils;
using Rx.Extensions;
using System;
using System.Collections.Generic;
using Core.ViewModels;
using System.Reactive.Linq;
using Droid.Adpaters;
using System.Linq;
using Core.Screens;
using Plugin.ExternalMaps;
using Plugin.ExternalMaps.Abstractions;
using System.Reactive.Disposables;

namespace Droid.Activitys.Menu
{
    [Activity(Label = "AssistanceCentersActivity", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class AssistanceCentersActivity : BaseMenuActivity
    {
        AssistanceCentersViewModel ViewModel { get; set; }
        /// <summary>
        /// Holds the centers of the city shown in the header; its whole list is replaced on each
        /// city change.
        /// </summary>
        RVAssistanceAdapter _adapter;
        /// <summary>
        /// Holds one Item per city for the dropdown; each Item's Data carries the AssistanceCity it
        /// was built from, which CityItemClick reads back.
        /// </summary>
        RVStringAdapter _top_adapter;
        (Core.Model.Item city, int position) _selectedCity;

        RelativeLayout CityLL { get; set; }
        TextView City { get; set; }
        TextView CityCount { get; set; }
        RecyclerView CityRecycler { get; set; }

        ImageView CityArrowUp { get; set; }
        ImageView CityArrowDown { get; set; }

        /// <summary>
        /// The dropdown panel around CityTopRecycler; tapping the header toggles it, and a touch on
        /// it or a city pick hides it.
        /// </summary>
        LinearLayout CityTopLL { get; set; }
        RecyclerView CityTopRecycler { get; set; }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.ActivityAssistanceCenters);
        }

        /// <summary>
        /// Reads CityRecycler and CityTopRecycler, so the views must already be injected. Both
        /// adapters start empty and SetData fills them once the view model answers.
        /// </summary>
        protected override void SetupUserInterface()
        {
            base.SetupUserInterface();

            ViewModel = new AssistanceCentersViewModel();

            (CityRecycler.GetItemAnimator() as SimpleItemAnimator).SupportsChangeAnimations = false;
            // Change animations were just switched off, so rows don't cross-fade when the
            // adapter's content is replaced.
            _adapter = new RVAssistanceAdapter(new List<Core.Model.AssistanceCenter>());

            CityRecycler.SetLayoutManager(new LinearLayoutManager(this));
            CityRecycler.SetAdapter(_adapter);

            (CityTopRecycler.GetItemAnimator() as SimpleItemAnimator).SupportsChangeAnimations = false;
            _top_adapter = new RVStringAdapter(new List<Core.Model.Item>());

            CityTopRecycler.SetLayoutManager(new LinearLayoutManager(this));
            CityTopRecycler.SetAdapter(_top_adapter);

            RegisterViewModel(ViewModel);

            // SetData is async void, so this method returns before the list arrives; SetLang
            // starts another load as well.
            ViewModel.Update();
            SetData();
        }

        /// <summary>
        /// Fills the header, the center list and the dropdown from the view model. With no view
        /// model, a null result or zero cities, it shows the empty label with "(0)" and clears the
        /// center list, but the dropdown keeps its old entries.
        /// </summary>
        private async void SetData()
        {
            IList<Core.Model.AssistanceCity> assistanceCities = null;
            if (ViewModel != null)
            {
                var output = (await ViewModel.GetAssistanceCenterList());
                assistanceCities = output?.AssistanceCitys;
            }
            if (assistanceCities == null || assistanceCities.Count == 0)
            {
                City.Text = TAssistance.Empty;
                CityCount.Text = "(0)";
                _adapter?.Clear();
            }
            else
            {
                // The first city is shown by default, and _selectedCity goes back to its (null, 0)
                // start to match.
                _selectedCity = default;
                City.Text = assistanceCities[0].City.ToUpper();
                // A city whose AssistanceCenters is null gets a blank count rather than "(0)";
                // with 3 centers the text is "(3)".
                CityCount.Text = assistanceCities[0].AssistanceCenters == null ? "" : $"({assistanceCities[0].AssistanceCenters.Count})";
                // A null center list becomes an empty one, so the adapter is cleared rather than
                // left holding the previous city's rows.
                _adapter.ClearAndReplace(assistanceCities[0].AssistanceCenters ?? new List<Core.Model.AssistanceCenter>());
                _top_adapter.ClearAndReplace(assistanceCities.Select(item => new Core.Model.Item
                {
                    Label = item.City.ToUpper(),
                    SubLabel = item.AssistanceCenters == null ? "" : $"({item.AssistanceCenters.Count})",
                    Data = item
                }));
            }
        }

        protected override void SetLang()
        {
            Console.WriteLine("SetLang: " + TAssistance.Title);
            base.SetLang();
            // The title and the data are refreshed together, so a language switch reloads the list
            // and goes back to the first city.
            MenuTitle.Text = TAssistance.Title;
            SetData();
        }

        protected override void SetupReactiveSubscriptions()
        {
            base.SetupReactiveSubscriptions();
            // Tapping the header opens the dropdown when it is hidden and closes it when it is
            // shown.
            CityLL.WhenClick(() =>
            {
                CityTopLL.Visibility = CityTopLL.Visibility == ViewStates.Visible ? ViewStates.Gone : ViewStates.Visible;
            }).DisposeWith(SubscriptionDisposables);

            CityTopLL.WhenTouch(() =>
             {
                 CityTopLL.Visibility = ViewStates.Gone;
             }).DisposeWith(SubscriptionDisposables);

            _top_adapter.WhenItemClick()
                .Select(args =>
                {
                    // Reshapes the click into the tuple that CityItemClick takes.
                    return (args.Item, args.Position);
                })
                .Subscribe(CityItemClick).DisposeWith(SubscriptionDisposables);
        }

        /// <summary>
        /// The dropdown closes on every pick, even for the city already shown, which then returns
        /// early. For example, with city 0 shown, picking position 2 stores (item, 2) and switches
        /// the header and the list to that city. If the Item's Data isn't an AssistanceCity, the
        /// position is still stored but nothing on screen changes.
        /// </summary>
        private void CityItemClick((Core.Model.Item city, int position) city)
        {
            CityTopLL.Visibility = ViewStates.Gone;
            if (_selectedCity.position == city.position)
                return;

            _selectedCity = city;

            if (!(_selectedCity.city.Data is Core.Model.AssistanceCity assistanceCity))
                return;

            City.Text = assistanceCity.City.ToUpper();
            CityCount.Text = assistanceCity.AssistanceCenters == null ? "" : $"({assistanceCity.AssistanceCenters.Count})";

            _adapter.ClearAndReplace(assistanceCity.AssistanceCenters ?? new List<Core.Model.AssistanceCenter>());
        }

        protected override void InjectViews()
        {
            CityLL = FindViewById<RelativeLayout>(Resource.Id.CityLL);
            City = FindViewById<TextView>(Resource.Id.City);
            CityCount = FindViewById<TextView>(Resource.Id.CityCount);
            CityRecycler = FindViewById<RecyclerView>(Resource.Id.CityRecycler);
            CityTopLL = FindViewById<LinearLayout>(Resource.Id.CityTopLL);
            CityTopRecycler = FindViewById<RecyclerView>(Resource.Id.CityTopRecycler);
            CityArrowUp = FindViewById<ImageView>(Resource.Id.CityArrowUp);
            CityArrowDown = FindViewById<ImageView>(Resource.Id.CityArrowDown);
        }
    }
}
