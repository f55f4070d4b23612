/*
 * Shows four pump readings (work time, shutdowns, energy and alarms) as rows in a recycler list
 * and keeps them live from the Bluetooth listener. The row view models are fields, so they outlive
 * the view. SetupUserInterface fills the list once and builds the adapter.
 * SetupReactiveSubscription then wires row taps and device updates into those same objects, and
 * the adapter's bindings push the changes to the rows. SetupUserInterface must run first, because
 * the subscription step uses the adapter it creates.
 */
using System;
using System.Reactive;
using System.Reactive.Disposables;
using Android.Support.V7.Widget;
using Android.Views;
using CORE;
using CORE.Language;
using CORE.ViewModels;
using Droid.Activitys;
using Droid.Adapter;
using ReactiveUI;

namespace Droid.Fragments
{
    public class PumpSettingsFragment : PumpFragment
    {
        PumpSettingAdapter _adapter;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Android.OS.Bundle savedInstanceState)
        {
            return inflater.Inflate(Resource.Layout.FragmentPump_Settings, container, false);
        }

        public override void SetupUserInterface()
        {
            base.SetupUserInterface();

            // Items is a field that survives view recreation, so the emptiness check stops the
            // four rows from being added again each time the interface is rebuilt.
            if (Items.IsEmpty)
            {
                Items.Add(Worktime);
                Items.Add(Shutdowns);
                Items.Add(Energy);
                Items.Add(Alarms);
            }

            _adapter = new PumpSettingAdapter(Items);
            RecyclerView.SetLayoutManager(new LinearLayoutManager(Context));
            RecyclerView.HasFixedSize = true;
            RecyclerView.SetAdapter(_adapter);

            // Tied to the view, so it lives beyond pause and ends with the view.
            LanguageManager.WhenLanguageChange.Subscribe(_ => 
            {
                SetLanguage();
            }).DisposeWith(ViewDisposable);
        }

        /// <summary>
        /// Only names are refreshed; values stay as the device last reported them.
        /// </summary>
        void SetLanguage()
        {
            Worktime.Name = THome.WorkTimer;
            Shutdowns.Name = THome.Shutdowns;
            Energy.Name = THome.Energy;
            Alarms.Name = THome.Alarms;
        }

        public override void SetupReactiveSubscription(System.Reactive.Disposables.CompositeDisposable disp)
        {
            base.SetupReactiveSubscription(disp);


            // Only the alarms row reacts to a tap; the row at the tapped position is matched by
            // reference against the Alarms view model.
            _adapter.SelectedItem.Subscribe(index =>
            {
                if (Items[index] == Alarms)
                {
                    Navigator.PushFragment(new AlarmFragment());
                }
            })
            .DisposeWith(disp);

            // When the flag is true, the action icon shows, the row is marked invalid so text and
            // icon take the invalid colour, and the 'on' icon is used; false hides the icon and
            // restores the valid colour. The value is the device's alarm count, e.g. three alarms
            // give "3".
            CoreBluetooth.Device.ConnexionState.Listener.HaveAlarms.WhenUpdated.Subscribe((showAlarm) =>
            {
                Alarms.ShowAction = showAlarm;
                Alarms.IsValid = !showAlarm;
                Alarms.Icon = showAlarm ? Resource.Drawable.icone_parametres_alarmes_on : Resource.Drawable.icone_parametres_alarmes_off;
                Alarms.Value = CoreBluetooth.Device.ConnexionState.Device.Info.Alarms.Count.ToString();
            }).DisposeWith(disp);

            CoreBluetooth.Device.ConnexionState.Listener.WorkTime.WhenUpdated.Subscribe((value) =>
            {
                Worktime.Value = value;
            }).DisposeWith(disp);

            CoreBluetooth.Device.ConnexionState.Listener.Shutdowns.WhenUpdated.Subscribe((value) =>
            {
                Shutdowns.Value = value;
            }).DisposeWith(disp);

            CoreBluetooth.Device.ConnexionState.Listener.Energy.WhenUpdated.Subscribe((value) =>
            {
                Energy.Value = value;
            }).DisposeWith(disp);
        }

        /// <summary>
        /// Null until InjectViews runs, which has to happen before SetupUserInterface uses it.
        /// </summary>
        RecyclerView RecyclerView { get; set; }


        /// <summary>
        /// Each reading starts at a "--" placeholder until the first device update replaces it.
        /// </summary>
        PumpSettingsViewModel Worktime = new PumpSettingsViewModel
        {
            Name = THome.WorkTimer,
            Value = "--",
            Icon = Resource.Drawable.icone_parametres_temps_on
        };

        PumpSettingsViewModel Shutdowns = new PumpSettingsViewModel
        {
            Name = THome.Shutdowns,
            Value = "--",
            Icon = Resource.Drawable.icone_parametres_arret_on
        };

        PumpSettingsViewModel Energy = new PumpSettingsViewModel
        {
            Name = THome.Energy,
            Value = "--",
            Icon = Resource.Drawable.icone_parametres_energie_on
        };

        /// <summary>
        /// Alarms alone starts valid with the 'off' icon, matching the no-alarm state that the
        /// listener later toggles.
        /// </summary>
        PumpSettingsViewModel Alarms = new PumpSettingsViewModel
        {
            IsValid = true,
            Name = THome.Alarms,
            Value = "--",
            Icon = Resource.Drawable.icone_parametres_alarmes_off
        };

        ReactiveList<PumpSettingsViewModel> Items = new ReactiveList<PumpSettingsViewModel>();

        protected override void InjectViews()
        {
            RecyclerView = FindViewById<RecyclerView>(Resource.Id.RecyclerView_parametres);
        }
    }

}
