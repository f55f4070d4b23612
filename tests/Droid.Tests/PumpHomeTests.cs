/*
 * Drives the pump home screen against the shared simulated pump as a user works it, then checks
 * the mode-code, min-max and unit conversions that the screen relies on. Home logs in, picks the
 * pump in the scanner and waits until values arrive. If the phone is already on a ready home, it
 * reuses that home, so tests share one session and the pump's state. For that reason each test
 * that changes the pump (air, padlock, remote control, power, flow, alarm, units) puts the pump
 * back in a finally block or in its final steps. Until and WaitFor poll the text dump of the
 * screen, so assertions compare plain strings.
 */
using System.IO;
using System.Linq;
using System.Reactive.Concurrency;
using Android;
using CORE;
using CORE.Extensions;
using CORE.Language.Screens;
using CORE.Model;
using CoreBluetooth;
using CoreBluetooth.Device;
using Devices;
using Droid.Activitys;
using Droid.Fragments;
using ReactiveUI;
using TUnit;
using Xunit;
using Settings = CORE.Storage.Settings;
using static CoreBluetooth.Command.RemoteControl;

namespace Droid.Tests
{
    /// <summary>
    /// The pump home on the simulated pump as a user works it, then the rules it rests on.
    /// </summary>
    public class PumpHomeTests
    {
        /// <summary>
        /// A single simulated pump shared by all tests, so a value one test leaves set is seen by
        /// the next.
        /// </summary>
        static SimulatedPump Pump => SimulatedDevices.Pump;

        static string Until(Phone phone, string text)
        {
            // On timeout the assertion message is the screen dump, and the return value is a fresh
            // dump taken once the text has appeared.
            Assert.True(phone.WaitFor(() => phone.Screen().Contains(text)), phone.Screen());
            return phone.Screen();
        }

        /// <summary>
        /// Ready means the connected device is a started BlePumpDevice that is not loading and has
        /// at least one value handler. Home waits on this before any value can be asserted.
        /// </summary>
        static bool Ready() => ConnexionState.Device is BlePumpDevice d && d.IsStarted && !d.Listener.LoadingState.Current && d.ValueHandlers.Count > 0;

        /// <summary>
        /// Login, the scanner, the pump: the home on the connected simulated pump (kept when already there).
        /// </summary>
        static Phone Home()
        {
            var phone = App.Phone;
            // Reuse path: clicking tab_param returns to the first page, because an earlier test
            // may have left the diagnosis tab open.
            if (phone.Activity is HomeActivity && Ready())
            {
                phone.Run("click tab_param");
                return phone;
            }
            TestSetup.StartServer();
            // With the tutorial off, login leads straight to the scanner that lists the pump.
            Settings.ShowTutorial = false;
            phone = Phone.Start(typeof(Resource).Assembly, TextWriter.Null);
            phone.Run("type txt_email installer@example.com");
            phone.Run("type txt_pin 1234");
            // The scanner's subscription is made on the task pool; here it is in place before the scan starts.
            var taskpool = RxApp.TaskpoolScheduler;
            // The immediate scheduler stays only for the login and the pump pick, and the finally
            // block restores the task pool even when Until times out.
            RxApp.TaskpoolScheduler = ImmediateScheduler.Instance;
            try
            {
                phone.Run("click btn_login");
                Until(phone, Pump.Name);
                phone.Run("click " + Pump.Name);
            }
            finally { RxApp.TaskpoolScheduler = taskpool; }
            Assert.True(phone.WaitFor(Ready));
            // The rotation text appears only once the pump's values have been shown, so tests can
            // read the home right after Home returns.
            Until(phone, "txtRotation TextView \"2400 rpm\"");
            return phone;
        }

        // ---- the jobs ----

        [Fact]
        public void TheHeaderShowsThePumpItsAirAndNoBadgeForAnInstaller()
        {
            var phone = Home();
            var screen = phone.Screen();
            Assert.Contains($"txt_name TextView \"{Pump.Name}\"", screen);
            Assert.Contains("txt_modelname TextView \"Pump 70\"", screen);
            Assert.Contains("img_admin ImageView gone", screen);
            Assert.Contains("img_demo ImageView gone", screen);

            Pump.AirDetected = true;
            // A type name followed directly by a newline means the view has no "gone" or
            // "invisible" flag, so the air icon is visible. The flag is reset in finally, and the
            // next line waits for the icon to hide again.
            try { Until(phone, "img_air ImageView\n"); }
            finally { Pump.AirDetected = false; }
            Until(phone, "img_air ImageView gone");
        }

        [Fact]
        public void TheDemoPumpShowsItsValuesAndChartAndTakesTheModeControls()
        {
            // Starts a fresh phone, because the demo pump is reached from the login screen without
            // logging in.
            var phone = Phone.Start(typeof(Resource).Assembly, TextWriter.Null);
            phone.Run("click btn_demo");
            Assert.Contains("txtVolume TextView \"1500 l/h\"", Until(phone, "A1(11)*"));
            // Static curve index 2 makes the constant button select C3, which the following
            // assertion shows.
            PumpFragment._currentConstantCurve = 2;
            phone.Run("click constantChartButton");
            Assert.Contains("constantArrowsValue TextView \"C3\"", Until(phone, "C3(11)*"));
        }

        [Fact]
        public void ThePadlockIconTogglesThePumpsPadlockAndTheModeControlsFollow()
        {
            var phone = Home();
            phone.Run("click img_padlock");
            // Locking shows the parental notification, sets the pump's padlock and disables the
            // mode buttons; the second click undoes all three.
            var screen = Until(phone, "image=notification_parental");
            Assert.True(Pump.Padlock);
            Assert.Contains("minmaxChartButton LinearLayout disabled", screen);

            phone.Run("click img_padlock");
            screen = Until(phone, "image=notification_no_message");
            Assert.False(Pump.Padlock);
            Assert.Contains("minmaxChartButton LinearLayout\n", screen);
        }

        [Fact]
        public void RemoteControlOutranksThePadlockHidesTheControlsAndKeepsThePadlock()
        {
            var phone = Home();
            // Selects constant mode first, so its arrow controls are visible before remote control
            // hides them.
            phone.Run("click constantChartButton");
            Until(phone, "llArrowOrange LinearLayout\n");
            phone.Run("click img_padlock");
            Until(phone, "image=notification_parental");

            Pump.RemoteControlled = true;
            try
            {
                var screen = Until(phone, "image=notification_remote");
                Assert.Contains("chartControlsView LinearLayout invisible", screen);
                Assert.Contains("constantChartButton LinearLayout disabled", screen);
                phone.Run("click img_padlock");
                // Settle lets any effect of the padlock click land before the check that the
                // padlock is still on, which shows that remote control takes precedence over the
                // click.
                phone.Settle();
                Assert.True(Pump.Padlock);
            }
            finally { Pump.RemoteControlled = false; }
            // After remote control ends, the parental notification returns, and the padlock is
            // released so later tests that reuse the home start unlocked.
            Until(phone, "image=notification_parental");
            phone.Run("click img_padlock");
            Until(phone, "image=notification_no_message");
        }

        [Fact]
        public void TheInfoIconOpensTheInfoDialog()
        {
            var phone = Home();
            Assert.Contains("-- InfoDialog --", phone.Run("click img_info"));
            // Closes the dialog so a reused home is not left underneath it.
            phone.Run("back");
        }

        [Fact]
        public void TheTabsShowTheLiveValuesAsThePumpNotifiesThem()
        {
            var phone = Home();
            var screen = phone.Screen();
            Assert.Contains("viewPager ViewPager page=1/2", screen);
            Assert.Contains("txtPressure TextView \"3.5 m\"", screen);

            Pump.PowerWatts = 50;
            Pump.FlowLitresPerHour = 1200;
            // Waits for both values, then restores 100 W and 1600 l/h in finally. The units test
            // expects 1600 l/h, which it reads as 1.6 m³/h.
            try { Until(phone, "txtVolume TextView \"1200 l/h\""); Until(phone, "txtPower TextView \"50 W\""); }
            finally { Pump.PowerWatts = 100; Pump.FlowLitresPerHour = 1600; }

            Assert.Contains("viewPager ViewPager page=2/2", phone.Run("click tab_diag"));
            Assert.Contains("page=1/2", phone.Run("click tab_param"));
        }

        [Fact]
        public void TheModeControlsAreWrittenToThePumpAndTheChartShowsTheModeItReports()
        {
            var phone = Home();
            // Both static indexes are set to 5, so the constant and proportional buttons select C6
            // and P6, each label being the index plus one.
            PumpFragment._currentConstantCurve = PumpFragment._currentProportionalCurve = 5;
            phone.Run("click minmaxChartButton");
            Until(phone, "Min-Max(11)");
            phone.Run("seek minmaxSlider 49");
            // Slider progress 49 is checked against mode 0 and the speed that GetMinMax gives for
            // 50, while the slider itself stays at 49.
            Assert.True(phone.WaitFor(() => Pump.Mode == 0 && Pump.Speed == GetMinMax(50)));
            Until(phone, "minmaxSlider SeekBar progress=49/100");

            phone.Run("click constantChartButton");
            Until(phone, "C6(11)*");
            phone.Run("click constantChartArrowRight");
            Assert.Contains("constantArrowsValue TextView \"C7\"", Until(phone, "C7(11)*"));
            Assert.Equal((int)PumpModeChartType.C22, Pump.Mode);
            // another curve set on the pump without the arrows moves the arrows' curve too
            ConnexionState.Device.SetModeConstant(7).Wait();
            Assert.Contains("constantArrowsValue TextView \"C8\"", Until(phone, "C8(11)*"));

            phone.Run("click proportionalChartButton");
            Until(phone, "P6(11)*");
            phone.Run("click proportionalChartArrowLeft");
            Assert.Contains("proportionalArrowsValue TextView \"P5\"", Until(phone, "P5(11)*"));
            Assert.Equal((int)PumpModeChartType.P36, Pump.Mode);

            phone.Run("click automaticChartButton");
            Assert.Contains("chartControlsView LinearLayout invisible", Until(phone, "A1(11)*"));
            Assert.Equal((int)PumpModeChartType.A48, Pump.Mode);
        }

        [Fact]
        public void ALostPumpShowsTheNoBluetoothOverlayRefusesModesAndComingBackReconnects()
        {
            var phone = Home();
            var mode = Pump.Mode;
            Pump.LoseConnection();
            Until(phone, "NoBleDialogTitle");
            // The log count taken here limits the toast search to entries added after the
            // connection was lost.
            var log = phone.Log.Count;
            phone.Run("click minmaxChartButton");
            Assert.True(phone.WaitFor(() => phone.Log.Skip(log).Contains("toast: " + TPump.DevNotCon)));
            // The refused mode click leaves the pump's mode unchanged.
            Assert.Equal(mode, Pump.Mode);

            // Shows a bare view over the home; going back from it returns to the home, where the
            // overlay must hide and the pump must become ready again.
            App.Show(a => new Android.Views.View(a));
            phone.Run("back");
            Until(phone, "NoBleDialog LinearLayout gone");
            Assert.True(phone.WaitFor(Ready));
        }

        [Fact]
        public void DiagnosisShowsThePumpsCountersAndTheAlarmsRowOpensItsAlarms()
        {
            var phone = Home();
            phone.Run("click tab_diag");
            var screen = Until(phone, "valueTextView TextView \"25h 1m 1s\"");
            Assert.Contains("valueTextView TextView \"7\"", screen);
            Assert.Contains("valueTextView TextView \"1.5 kWh\"", screen);

            // Notifies characteristic 0x25 with a first byte of 2. The test then expects the alarm
            // icon to turn on and the alarm list to show status 0x02. Finally sends the pump's
            // mode byte on the same characteristic, even if an assertion fails.
            Pump.Notify(SimulatedPump.Uuid(0x25), new byte[] { 2, 0 });
            try
            {
                Assert.Contains("image_alarm ImageView\n", Until(phone, "image=icone_parametres_alarmes_on"));
                // Row 3 of the diagnosis list is the alarms row, and it opens the alarm list;
                // image_back returns to the diagnosis tab.
                phone.Run("row RecyclerView_parametres 3");
                Assert.Contains($"text_title TextView \"{TAlarms.X02}\"", Until(phone, "text_status TextView \"0x02\""));
                Assert.Contains("tab_diag", phone.Run("click image_back"));
            }
            finally { Pump.Notify(SimulatedPump.Uuid(0x25), new byte[] { (byte)Pump.Mode, 0 }); }
        }

        [Fact]
        public void UnitsOfMeasureFromTheDrawerChangeTheLiveValuesAndTheChartAxes()
        {
            var phone = Home();
            try
            {
                phone.Run("click img_menu");
                phone.Run("click Settings");
                phone.Run("click Units of measure");
                // Picks item 3 in the first units dialog and item 4 in the second, confirming each
                // with its positive button.
                phone.Run("dialog 3");
                phone.Run("dialog positive");
                phone.Run("dialog 4");
                phone.Run("dialog positive");
                // 1600 l/h reads as 1.6 m³/h and 3.5 m reads as 0.34 bar, and the chart axes and
                // labels change with them.
                var screen = Until(phone, "SfChart x=0..3.5 y=0..0.69");
                Assert.Contains("txtVolume TextView \"1.6 m³/h\"", screen);
                Assert.Contains("txtPressure TextView \"0.34 bar\"", screen);
                Assert.Contains("xLabel TextView \"Q(m³/h)\"", screen);
                Assert.Contains("yLabel VerticalTextView \"H(bar)\"", screen);
            }
            finally
            {
                Settings.CurrentVolumeUnit = TVolume.Units.LH;
                Settings.CurrnetPressureUnit = TPressure.Units.MCA;
                // Restores the base units and restarts the app, so later screens are built again
                // in l/h and m.
                Phone.Start(typeof(Resource).Assembly, TextWriter.Null);
            }
        }

        // ---- the rules ----

        [Fact]
        public void ModeCodesGiveTheirFamilyCurveNumberAndNameAndIndexesGiveTheirCodes()
        {
            (PumpModeChartCategory, int, string) Of(PumpModeChartType type) => (type.GetChart(), type.GetSelectedCurve(), type.GetOpMode());
            // Each code gives its family, curve number and mode name. For example, C18 is constant
            // curve 3, and an unassigned value such as 2 gives None, 0 and "--".
            Assert.Equal((PumpModeChartCategory.Constant, 3, THome.M_Constant), Of(PumpModeChartType.C18));
            Assert.Equal((PumpModeChartCategory.Proportional, 9, THome.M_Proportional), Of(PumpModeChartType.P40));
            Assert.Equal((PumpModeChartCategory.Automatic, 7, THome.M_Automatic), Of(PumpModeChartType.A54));
            Assert.Equal((PumpModeChartCategory.MinMax, 1, THome.M_MinMax), Of(PumpModeChartType.MinMax0));
            Assert.Equal((PumpModeChartCategory.None, 0, "--"), Of((PumpModeChartType)2));

            // Turns an index into a code. Out-of-range indexes give the fallbacks in the next
            // line: constant 9 gives C16, proportional -1 gives P32, and automatic 7 gives C16.
            Assert.Equal((PumpModeChartType.C24, PumpModeChartType.P33, PumpModeChartType.A50), (8.GetConstants(), 1.GetProportional(), 2.GetAutomatic()));
            Assert.Equal((PumpModeChartType.C16, PumpModeChartType.P32, PumpModeChartType.C16), (9.GetConstants(), (-1).GetProportional(), 7.GetAutomatic()));
            Assert.Equal((0x12, 0x28), (GetConstant(2), GetProportional(8)));
        }

        [Fact]
        public void MinMaxPercentAndPumpFrequencyConvertBothWaysWithinTheirRanges()
        {
            // A percentage from 0 to 100 maps to a frequency from 75 to 232, with 48 giving 150;
            // values outside the range are clamped to the ends.
            Assert.Equal((75, 150, 232), (GetMinMax(0), GetMinMax(48), GetMinMax(100)));
            Assert.Equal((75, 232), (GetMinMax(-5), GetMinMax(120)));
            Assert.Equal((0, 48, 100), (GetMinMaxSelector(75), GetMinMaxSelector(150), GetMinMaxSelector(232)));
            // The inverse turns a frequency into a percentage and gives -1 for anything outside
            // 75..232 instead of clamping.
            Assert.Equal((-1, -1), (GetMinMaxSelector(74), GetMinMaxSelector(233)));
        }

        [Fact]
        public void FlowAndHeadReadInTheChosenUnitsAndKeepTheirBaseValues()
        {
            var flow = Flow.FromLH(3600);
            var head = Head.FromMCA(10);
            try
            {
                // Select is lazy, so each unit is set just before its own ToString while
                // Assert.Equal enumerates. Making the sequence into an array first would format
                // every value in the last unit.
                var flows = new[] { TVolume.Units.LPerH_Lh, TVolume.Units.LM, TVolume.Units.LS, TVolume.Units.M3H, TVolume.Units.GPM, TVolume.Units.FT3MIN }
                    .Select(u => { Settings.CurrentVolumeUnit = u; return flow.ToString(); });
                Assert.Equal(new[] { "3600 l/h", "60 l/min", "1 l/s", "3.6 m³/h", "13.2 gpm", "2.12 ft³/min" }, flows);
                var heads = new[] { TPressure.Units.FT, TPressure.Units.LBFFT2, TPressure.Units.PSI, TPressure.Units.BAR, TPressure.Units.MBAR }
                    .Select(u => { Settings.CurrnetPressureUnit = u; return head.ToString(); });
                Assert.Equal(new[] { "32.8 ft", "2048 lbf/ft²", "14.22 psi", "0.98 bar", "980.6 mbar" }, heads);
                // The base-unit strings stay in l/h and m whatever unit was set last.
                Assert.Equal(("3600 l/h", "10 m"), (flow.ToLHString(), head.ToMCAString()));
            }
            finally
            {
                // Restored in finally, because Settings is shared and the other tests expect l/h
                // and m.
                Settings.CurrentVolumeUnit = TVolume.Units.LH;
                Settings.CurrnetPressureUnit = TPressure.Units.MCA;
            }
        }
    }
}
