using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Core.Model;
using CORE.ViewModels;
using Droid.Adapter;
using Droid.Adapters;
using ReactiveUI;
using Xunit;

namespace Droid.Tests
{
    public class ListTests
    {
        static RecyclerView List(Activity activity, RecyclerView.Adapter adapter)
        {
            var list = new RecyclerView(activity) { Id = Resource.Id.content };
            list.SetLayoutManager(new LinearLayoutManager(activity));
            list.SetAdapter(adapter);
            return list;
        }

        [Fact]
        public void PumpSettingRowsFollowTheirViewModelsAndTellTheTappedRow()
        {
            var phone = App.Phone;
            var worktime = new PumpSettingsViewModel { Name = "Work time", Value = "--", Icon = Resource.Drawable.icone_parametres_temps_on };
            var alarms = new PumpSettingsViewModel { Name = "Alarms", Value = "0", IsValid = true, Icon = Resource.Drawable.icone_parametres_alarmes_off };
            var tapped = new List<int>();
            var screen = App.Show(a =>
            {
                var adapter = new PumpSettingAdapter(new ReactiveList<PumpSettingsViewModel> { worktime, alarms });
                adapter.SelectedItem.Subscribe(tapped.Add);
                return List(a, adapter);
            });
            var rows = screen.FindViewById<RecyclerView>(Resource.Id.content);
            Assert.Equal(ViewStates.Invisible, rows.GetChildAt(1).FindViewById(Resource.Id.iconPumpSettingValue).Visibility);
            Assert.Equal(CORE.Colors.ValidColor.ToArgb(), rows.GetChildAt(1).FindViewById<TextView>(Resource.Id.valueTextView).CurrentTextColor.ToArgb());

            phone.Send(() =>
            {
                worktime.Value = "1250 h";
                alarms.IsValid = false;
                alarms.ShowAction = true;
                alarms.Icon = Resource.Drawable.icone_parametres_alarmes_on;
            });
            var text = phone.Run("row content 1");

            Assert.Equal(new[] { 1 }, tapped);
            Assert.Contains("titleTextView TextView \"Work time\"", text);
            Assert.Contains("valueTextView TextView \"1250 h\"", text);
            Assert.Contains("image=icone_parametres_alarmes_on", text);
            var alarmRow = rows.GetChildAt(1);
            Assert.Equal(ViewStates.Visible, alarmRow.FindViewById(Resource.Id.iconPumpSettingValue).Visibility);
            Assert.Equal(CORE.Colors.InvalidColor.ToArgb(), alarmRow.FindViewById<TextView>(Resource.Id.valueTextView).CurrentTextColor.ToArgb());
        }

        [Fact]
        public void AssistanceRowsShowTheirCentresOpenTheMapAndTellTheTappedRow()
        {
            var phone = App.Phone;
            var centres = new List<AssistanceCenter>
            {
                new AssistanceCenter { Location = "Milano", Address = "Via Roma 1", Phone = "02 1234", Reference = "Rossi", Position = new Position { Latitude = 45.5, Longitude = 9.25 } },
                new AssistanceCenter { Location = "Torino", Address = "Corso Francia 2", Email = "torino@example.com" },
            };
            RVAssistanceAdapter adapter = null;
            var clicks = new List<(string, int)>();
            var screen = App.Show(a =>
            {
                adapter = new RVAssistanceAdapter(centres);
                adapter.WhenItemClick().Subscribe(e => clicks.Add((e.Item.Location, e.Position)));
                return List(a, adapter);
            });
            var rows = screen.FindViewById<RecyclerView>(Resource.Id.content);

            // Coordinates go to the map before the street; a centre without them is found by its street.
            phone.Run("row content 0 llAddress");
            phone.Run("row content 1 llAddress");
            Assert.Contains("maps: Milano at 45.5,9.25", phone.Log);
            Assert.Contains("maps: Torino at Corso Francia 2", phone.Log);
            Assert.Equal(ViewStates.Gone, rows.GetChildAt(0).FindViewById(Resource.Id.txtEmail).Visibility);
            Assert.Equal(ViewStates.Gone, rows.GetChildAt(1).FindViewById(Resource.Id.lblRef).Visibility);
            Assert.Empty(clicks);

            var text = phone.Run("row content 1");
            Assert.Equal(new[] { ("Torino", 1) }, clicks);
            Assert.Contains("txtEmail TextView \"torino@example.com\"", text);
            Assert.True(rows.GetChildAt(1).Selected);
            Assert.False(rows.GetChildAt(0).Selected);

            phone.Send(() => adapter.ClearAndReplace(centres.Take(1)));
            Assert.Equal(1, rows.ChildCount);
            Assert.False(rows.GetChildAt(0).Selected);
        }
    }
}
