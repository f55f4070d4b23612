/*
 * Checks two list adapters inside a bare RecyclerView: the pump-setting adapter colours each value
 * by its view model's validity, and the assistance-centre adapter turns a tap on a centre's
 * address into a map lookup. The List helper builds the list with the id that the tests later
 * search for, and App.Show puts it on the test phone.
 */
using System.Collections.Generic;
using Android.App;
using Android.Support.V7.Widget;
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
        /// <summary>
        /// The Id must be Resource.Id.content, because Colour and the "row content 0" command both
        /// find the list by that id.
        /// </summary>
        static RecyclerView List(Activity activity, RecyclerView.Adapter adapter)
        {
            var list = new RecyclerView(activity) { Id = Resource.Id.content };
            list.SetLayoutManager(new LinearLayoutManager(activity));
            list.SetAdapter(adapter);
            return list;
        }

        [Fact]
        public void PumpSettingValuesTakeTheColourOfTheirValidity()
        {
            var phone = App.Phone;
            var alarms = new PumpSettingsViewModel { Name = "Alarms", Value = "0", IsValid = true, Icon = Resource.Drawable.icone_parametres_alarmes_off };
            var screen = App.Show(a => List(a, new PumpSettingAdapter(new ReactiveList<PumpSettingsViewModel> { alarms })));
            // Each call reads the colour again through phone.Send, so the second assertion sees
            // the colour that follows the IsValid change.
            int Colour() => phone.Send(() => screen.FindViewById<RecyclerView>(Resource.Id.content).GetChildAt(0).FindViewById<TextView>(Resource.Id.valueTextView).CurrentTextColor.ToArgb());
            Assert.Equal(CORE.Colors.ValidColor.ToArgb(), Colour());

            // The change goes through phone.Send, so the adapter's reaction runs there, the same
            // way the Colour reads do.
            phone.Send(() => alarms.IsValid = false);

            Assert.Equal(CORE.Colors.InvalidColor.ToArgb(), Colour());
        }

        [Fact]
        public void ACentreWithoutCoordinatesIsFoundOnTheMapByItsStreet()
        {
            var phone = App.Phone;
            var centres = new List<AssistanceCenter> { new AssistanceCenter { Location = "Torino", Address = "Corso Francia 2", Email = "torino@example.com" } };
            App.Show(a => List(a, new RVAssistanceAdapter(centres)));

            // Taps the address part of row 0; the centre has no coordinates, so the log line built
            // from its location and address shows how it was looked up.
            phone.Run("row content 0 llAddress");

            Assert.Contains("maps: Torino at Corso Francia 2", phone.Log);
        }
    }
}
