/*
 * Drives the Android app through the Phone harness. Text commands (type, click, row, press,
 * release, swipe, scroll, dialog, back) act on views found by id or shown text. Each command
 * returns, and Screen() gives, a text dump of the current screen that the asserts search. Tests
 * build on the helpers in order: NewUser registers an account on the local server, LogIn reaches
 * the pump home, Menu walks the drawer, AddCover pairs the simulated cover and PickParts fills the
 * parts field. The server, the cover and the app's static settings and view models last for the
 * whole run, so each test uses its own user and truck codes.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using Android;
using Android.Widget;
using Devices;
using Xunit;
using CoverHome = Droid.Activitys.Menu.HomeActivity;

namespace Droid.Tests
{
    /// <summary>
    /// The drawer and the truck-cover screens, used as a user does: a fresh user logs in (the pump login also signs
    /// in to the truck API), takes the demo pump and goes on through the drawer, with the local server and the
    /// simulated "CR-" cover.
    /// </summary>
    public class DrawerTests
    {
        /// <summary>
        /// One simulated cover serves every test; its counters and percent carry over from one test
        /// to the next.
        /// </summary>
        static SimulatedCover Cover => SimulatedDevices.Cover;

        /// <summary>A new user on the server, so each test starts with no truck and the seed PIN.</summary>
        static string NewUser()
        {
            // The server must be up before the first request goes to it.
            TestSetup.StartServer();
            // Eight hex characters of a new GUID keep every email unique across tests and runs.
            var email = "drawer." + Guid.NewGuid().ToString("N").Substring(0, 8) + "@example.com";
            using var http = new HttpClient();
            // The PIN 1234 is the one LogIn types and the later PIN tests expect.
            var body = new StringContent($"{{\"email\":\"{email}\",\"pin\":\"1234\",\"pin_confirmation\":\"1234\"}}", Encoding.UTF8, "application/json");
            // Blocks on the HTTP call and checks the raw JSON for status_code 0; any other status
            // fails the test here.
            Assert.Contains("\"status_code\":0", http.PostAsync(TestSetup.ServerUrl + "/api/register", body).Result.Content.ReadAsStringAsync().Result);
            return email;
        }

        /// <summary>Logs in on the login screen and takes the demo pump: the pump home, with the drawer.</summary>
        static Phone LogIn(string email = null, bool remember = false)
        {
            // A fresh user is registered only when no email is given, so two LogIn() calls give
            // two different users.
            email ??= NewUser();
            var phone = Phone.Start(typeof(Resource).Assembly, TextWriter.Null);
            // Lines the phone printed while starting are skipped by Logged, which reads only from
            // this index.
            _logStart = phone.Log.Count;
            phone.Run("type txt_email " + email);
            phone.Run("type txt_pin 1234");
            // Runs the check command only when the box's state differs from the one wanted.
            if (phone.Find<CheckBox>("cb_remember_me").Checked != remember) phone.Run("check cb_remember_me");
            phone.Run("click btn_login");
            // A login ends either on the tutorial or directly on the list that shows Demo; the
            // screen dump is the failure message.
            Assert.True(phone.WaitFor(() => phone.Activity is Activitys.TutorialActivity || phone.Screen().Contains("text TextView \"Demo\"")), phone.Screen());
            if (phone.Activity is Activitys.TutorialActivity)
            {
                phone.Run("click activity_tutorial_skip");
                // Skipping the tutorial must still reach the list with Demo.
                Assert.True(phone.WaitFor(() => phone.Screen().Contains("text TextView \"Demo\"")));
            }
            phone.Run("click Demo");
            Assert.True(phone.WaitFor(() => phone.Activity is Activitys.HomeActivity));
            return phone;
        }

        /// <summary>Opens the drawer and taps its entries (a parent, then its sub-item).</summary>
        static string Menu(Phone phone, params string[] entries)
        {
            // The drawer button is clicked first; the dump after the last entry tapped is
            // returned.
            var screen = phone.Run("click img_menu");
            foreach (var entry in entries)
                screen = phone.Run("click " + entry);
            return screen;
        }

        /// <summary>Settings > Add a new engine, the cover picked and named: the cover home with that truck.</summary>
        static void AddCover(Phone phone, string code, string name = "Truck One")
        {
            Menu(phone, "Settings", "Add a new engine");
            // The scan must find the cover before its name can be clicked.
            Assert.True(phone.WaitFor(() => phone.Screen().Contains("text TextView \"" + Cover.Name + "\"")));
            phone.Run("click " + Cover.Name);
            phone.Run("type CodeEditText " + code);
            phone.Run("type NameEditText " + name);
            phone.Run("click access_btn");
            // Up to 15 s for the connection; the dialog that then opens is answered by callers
            // with Later or Update now.
            Assert.True(phone.WaitFor(() => phone.Activity is CoverHome && phone.Screen().Contains("-- DefaultDialog"), 15000), phone.Screen());
        }

        /// <summary>The parts field opens the parts list on top; the rows are tapped and Done closes it.</summary>
        static string PickParts(Phone phone, params int[] rows)
        {
            phone.Run("click PartsEditText");
            // The newline right after rows=6 means the list is shown; a hidden one dumps as rows=6
            // gone.
            Assert.True(phone.WaitFor(() => phone.Screen().Contains("menu_top RecyclerView rows=6\n")));
            foreach (var row in rows)
                phone.Run("row menu_top " + row);
            // The dump after menu_right lets callers check the Send or Save button state.
            return phone.Run("click menu_right");
        }

        /// <summary>
        /// Set by each LogIn, so a test that logs in twice checks only the second phone's lines.
        /// </summary>
        static int _logStart;

        /// <summary>Whether the phone printed the line (a toast, an intent...) since this test's login.</summary>
        static bool Logged(Phone phone, string line) => phone.Log.Skip(_logStart).Any(l => l.Contains(line));

        /// <summary>
        /// Server lines build up over the whole run, so tests match them on their own truck code.
        /// </summary>
        static bool ServerSaid(string line) => TestSetup.ServerLines.Any(l => l.Contains(line));

        /// <summary>What the dialer and the mail composer (stand-ins that write to the console) print while the user acts.</summary>
        static string Printed(Phone phone, params string[] commands)
        {
            // Console output is redirected only while the commands run; the finally restores it
            // even when a command throws.
            var console = Console.Out;
            var printed = new StringWriter();
            Console.SetOut(printed);
            try { foreach (var command in commands) phone.Run(command); }
            finally { Console.SetOut(console); }
            return printed.ToString();
        }

        // ---- the jobs ----

        [Fact]
        public void TheDrawerOpensOnThePumpHomeAndItsParentsToggleTheirEntries()
        {
            var phone = LogIn();

            var screen = Menu(phone, "Settings");
            Assert.Contains("\"Change PIN\"", screen);
            // Clicking an open parent again collapses its entries.
            Assert.DoesNotContain("\"Change PIN\"", phone.Run("click Settings"));
            Assert.Contains("\"This month\"", phone.Run("click Actions"));

            phone.Run("click Home");
            Assert.True(phone.WaitFor(() => phone.Activity is CoverHome));
            // With no truck selected, the cover home shows Not connected.
            Assert.Contains("tv_truck TextView \"Not connected\"", phone.Screen());
        }

        [Fact]
        public void AddingACoverStoresItsTruckAndOffersTheNewerFirmware()
        {
            var phone = LogIn();

            AddCover(phone, "HW-ADD");

            var screen = phone.Screen();
            Assert.Contains("tv_truck TextView \"Truck One\"", screen);
            Assert.Contains("dialog_message TextView \"A new firmware update is available\"", screen);
            // SelectedTruck is static app state, read straight from the view model.
            Assert.Equal("HW-ADD", Core.ViewModels.TruckViewModel.SelectedTruck.Code);
            Assert.Equal(Cover.Id, Core.ViewModels.TruckViewModel.SelectedTruck.Device);
        }

        [Fact]
        public void TheCoverMovesWhileItsButtonIsHeldAndStopsInEmergency()
        {
            var phone = LogIn();
            AddCover(phone, "HW-MOVE");
            phone.Run("click Later");
            // the buttons are locked until the cover's counters are read
            Assert.True(phone.WaitFor(() => !phone.Screen().Contains("img_uncover ImageView disabled")));
            var bar = phone.Find<ImageView>("img_progress");
            // The bar's width follows the cover's percent (match_parent at 100).
            bool Follows() => phone.Send(() => Math.Abs((bar.LayoutParameters.Width < 0 ? 100 : bar.LayoutParameters.Width * 100 / phone.Find("ly_progress").Width) - Cover.CoverPercent) <= 1);

            var opens = Cover.OpenCount;
            phone.Run("press img_uncover");
            // Holding uncover drives the percent to 0, and one hold counts as exactly one open.
            Assert.True(phone.WaitFor(() => Cover.CoverPercent == 0 && Follows()));
            phone.Run("release img_uncover");
            Assert.Equal(opens + 1, Cover.OpenCount);
            phone.Run("press img_cover");
            Assert.True(phone.WaitFor(() => Cover.CoverPercent > 0 && Follows()));
            phone.Run("release img_cover");

            // The radio remote's open button: the cover reports it and the screen hands over to the remote.
            Cover.RemoteButtons = 0x10;
            try { Assert.True(phone.WaitFor(() => phone.Screen().Contains("next_card LinearLayout\n") && phone.Screen().Contains("img_wire ImageView invisible"))); }
            finally { Cover.RemoteButtons = 0; }
            // Once the remote's button is released, the hand-over card goes away again.
            Assert.True(phone.WaitFor(() => phone.Screen().Contains("next_card LinearLayout gone")));

            // The click's own dump already shows the cover button disabled, before the cover
            // reports the stop.
            Assert.Contains("img_cover ImageView disabled", phone.Run("click img_stop"));
            Assert.True(phone.WaitFor(() => Cover.EmergencyStopped));
            phone.Run("press img_stop_pressed");
            // Holding the pressed-stop view ends the emergency; up to 8 s are allowed for the
            // cover to clear it.
            Assert.True(phone.WaitFor(() => !Cover.EmergencyStopped && !phone.Screen().Contains("img_cover ImageView disabled"), 8000));
            phone.Run("release img_stop_pressed");
            // Released, the cover's buttons are back beside the stop's panels and move the cover again.
            phone.Run("press img_uncover");
            Assert.True(phone.WaitFor(() => Cover.CoverPercent < 100));
            phone.Run("release img_uncover");
            Assert.True(phone.WaitFor(() => !phone.Screen().Contains("img_cover ImageView disabled")));
            // The percent after uncovering is kept, so covering must raise it above that value.
            var percent = Cover.CoverPercent;
            phone.Run("press img_cover");
            Assert.True(phone.WaitFor(() => Cover.CoverPercent > percent), phone.Screen());
            phone.Run("release img_cover");
        }

        [Fact]
        public void TheTruckPickerSwitchesTrucks()
        {
            var phone = LogIn();
            AddCover(phone, "HW-ONE");
            AddCover(phone, "HW-TWO", "Truck Two");
            Assert.Contains("tv_truck TextView \"Truck Two\"", phone.Screen());
            phone.Run("click Later");

            // The picker marks the current truck; row 0 is the first truck added.
            var screen = phone.Run("click menu_truck");
            Assert.Contains("text TextView \"Truck Two\" selected", screen);
            phone.Run("row menu_top 0");

            // Switching trucks reconnects, and the dialog seen after AddCover opens again.
            Assert.True(phone.WaitFor(() => phone.Screen().Contains("tv_truck TextView \"Truck One\"") && phone.Screen().Contains("-- DefaultDialog")));
            Assert.Equal("HW-ONE", Core.ViewModels.TruckViewModel.SelectedTruck.Code);
        }

        [Fact]
        public void UpdateFlashesTheServersFirmwareIntoTheCover()
        {
            var phone = LogIn();
            AddCover(phone, "HW-UPD");

            phone.Run("click Update now");
            Assert.Contains("update_state_tv TextView \"A new update is available\"", phone.Screen());
            phone.Run("click update_btn");

            // Flashing may take up to 60 s; the log must show the progress line.
            Assert.True(phone.WaitFor(() => phone.Screen().Contains("update_state_tv TextView \"Update completed\""), 60000), phone.Screen());
            Assert.True(Logged(phone, "Update in progress [1"));
            // The simulated cover receives the full image, 8192 bytes.
            Assert.Equal(8192, Cover.FirmwareImage.Length);
            Assert.Contains("update_progress ProgressBar progress=100/100", phone.Screen());
            Assert.Contains("update_version_tv TextView \"Version 2.1\"", phone.Screen());
        }

        [Fact]
        public void ActionsReadTheCoversCountersAndShowTheTotals()
        {
            var phone = LogIn();
            AddCover(phone, "HW-ACT");
            phone.Run("click Later");

            Menu(phone, "Actions", "This month");

            // The open count on screen must match the cover's counter; the total shown is opens
            // plus closes.
            Assert.True(phone.WaitFor(() => phone.Activity is Activitys.Menu.ActionsActivity && phone.Screen().Contains("nr_open_value_tv TextView \"" + Cover.OpenCount + "\"")), phone.Screen());
            var screen = phone.Screen();
            Assert.Contains("actions_act_actions_nr_value_tv TextView \"" + (Cover.OpenCount + Cover.CloseCount) + "\"", screen);
            Assert.Contains("actions_act_engine_value_tv TextView \"Truck One\"", screen);
        }

        [Fact]
        public void AssistanceCentresListTheServersCentresAndStartTheirActions()
        {
            var phone = LogIn();
            Menu(phone, "Assistance", "Assistance centers");
            // CityLL opens the city list, and its row 1 selects the city whose centres are
            // checked.
            phone.Run("click CityLL");

            var screen = phone.Run("row CityTopRecycler 1");
            Assert.Contains("txtLocation TextView \"Service Milano Nord\"", screen);
            // The dialer and mail composer print to the console, but the maps call goes to the
            // phone log.
            var printed = Printed(phone, "row CityRecycler 0 llAddress", "row CityRecycler 0 txtPhone", "row CityRecycler 1 txtEmail");

            Assert.True(Logged(phone, "maps: Service Milano Nord at 45.512,9.21"));
            Assert.Contains("[dial] +390211111111", printed);
            Assert.Contains("[mail] to milano.sud@service.example", printed);
        }

        [Fact]
        public void TheHelplineShowsTheServersNumberAndDialsIt()
        {
            var phone = LogIn();
            Menu(phone, "Assistance", "Helpline");
            Assert.True(phone.WaitFor(() => phone.Screen().Contains("CallButton Button \"+390200000000\"")));

            Assert.Contains("[dial] +390200000000", Printed(phone, "click CallButton"));
        }

        [Fact]
        public void ANewOrderOfAPickedPartIsSent()
        {
            var phone = LogIn();
            AddCover(phone, "HW-ORD");
            phone.Run("click Later");
            Menu(phone, "Assistance", "New order");

            PickParts(phone, 1, 2);
            phone.Run("click DateImageButton");
            // The date is picked in the dialog and shown as day, full month name and year.
            phone.Run("dialog 2026-11-02");
            phone.Run("dialog positive");
            phone.Run("type NotesEditText Please hurry");
            // After sending, the form still shows its values.
            var screen = phone.Run("click SendButton");

            Assert.Contains("CodeEditText EditText \"HW-ORD\"", screen);
            Assert.Contains("PartsEditText EditText \"Arches\"", screen);
            Assert.Contains("DateEditText EditText \"02 November 2026\"", screen);
            Assert.True(phone.WaitFor(() => Logged(phone, "toast: Your order has been created")));
            // The server logged the order under this test's truck code.
            Assert.True(ServerSaid("for HW-ORD: Arches"));
        }

        [Fact]
        public void ANewInterventionIsSavedListedAndSwipedAway()
        {
            var phone = LogIn();
            AddCover(phone, "HW-INT");
            phone.Run("click Later");
            Menu(phone, "Interventions", "New intervention");

            PickParts(phone, 0, 1);
            phone.Run("type ServiceEditText Garage");
            phone.Run("type NotesEditText Tarp fixed");
            phone.Run("click SaveButton");

            Assert.True(phone.WaitFor(() => phone.Screen().Contains("intervention_parts TextView \"Motor, Tarp\"")), phone.Screen());
            Assert.Contains("intervention_notes TextView \"Tarp fixed\"", phone.Screen());
            // Swiping asks to delete; the positive answer removes it, so the list is then empty.
            phone.Run("swipe list_recycler 0");
            phone.Run("dialog positive");
            Menu(phone, "Interventions", "View interventions");
            Assert.True(phone.WaitFor(() => phone.Screen().Contains("list_recycler RecyclerView rows=0")));
        }

        [Fact]
        public void NewsLoadPageByPageAndOpenTheirDetails()
        {
            var phone = LogIn();
            Menu(phone, "News");

            // Three a page: the next page loads as the list shows its end.
            Assert.True(phone.WaitFor(() => phone.Screen().Contains("\"Winter check\"")), phone.Screen());
            // Scrolling to the end loads the next page, taking the list from 3 to 6 rows.
            phone.Run("scroll news_items_rv");
            Assert.True(phone.WaitFor(() => phone.Screen().Contains("news_items_rv RecyclerView rows=6")), phone.Screen());
            phone.Run("click Firmware 2.0");

            Assert.True(phone.WaitFor(() => phone.Activity is Activitys.Menu.NewsDetailsActivity && phone.Screen().Contains("news_content TextView \"Firmware 2.0 adds the emergency stop counter.\"")), phone.Screen());
        }

        [Fact]
        public void MyManualsOpensTheTrucksManualAndAManualIsRequested()
        {
            var phone = LogIn();
            AddCover(phone, "HW-MAN");
            phone.Run("click Later");
            Menu(phone, "Manuals", "My manuals");

            Assert.True(phone.WaitFor(() => phone.Screen().Contains("text TextView \"Truck One\"")));
            phone.Run("row manuals_rv 0");
            // The manual opens as a PDF from a local file.
            Assert.True(Logged(phone, "application/pdf file://"));

            Menu(phone, "Manuals", "Request a manual");
            phone.Run("type CodeEditText HW-MAN");
            phone.Run("row manual_covers_rv 2");
            phone.Run("click SendButton");
            // the dialog comes when the server has answered
            Assert.True(phone.WaitFor(() => phone.Screen().Contains("\"Your request has been sent\"")));
            Assert.True(ServerSaid("for HW-MAN"));
        }

        [Fact]
        public void TheLanguageListSwitchesBothTextSystems()
        {
            var phone = LogIn();
            try
            {
                Assert.Contains("text TextView \"ENGLISH\" selected", Menu(phone, "Language"));
                // Row 0 of the language list is Italian, row 1 English.
                phone.Run("row menu_bottom 0");

                Assert.Equal(Core.Screens.LanguageManager.Langs.It, Core.Screens.LanguageManager.SelectedLang);
                Assert.Equal("it", CORE.Storage.Settings.CurrentLanguage.ToString().ToLower());
                Assert.Contains("text TextView \"ITALIANO\" selected", Menu(phone, "Language"));
            }
            finally
            {
                Menu(phone, "Language");
                // English is set back even after a failure, since later tests look for English
                // texts.
                phone.Run("row menu_bottom 1");
            }
            Assert.Equal(Core.Screens.LanguageManager.Langs.En, Core.Screens.LanguageManager.SelectedLang);
        }

        [Fact]
        public void ChangePinShowsTheServersErrorForAWrongPinAndChangesIt()
        {
            // Remember me is set so the next start fills in the saved login.
            var phone = LogIn(remember: true);
            Menu(phone, "Settings", "Change PIN");
            phone.Run("type NPinText 4321");
            phone.Run("type VPinText 4321");

            phone.Run("type CPinText 9999");
            phone.Run("click Change");
            // A wrong current PIN shows the server's message and changes nothing.
            Assert.True(phone.WaitFor(() => phone.Screen().Contains("message \"The current PIN is wrong. \"")), phone.Screen());
            phone.Run("dialog positive");
            phone.Run("type CPinText 1234");
            phone.Run("click Change");

            Assert.True(phone.WaitFor(() => phone.Screen().Contains("dialog_title TextView \"Your PIN has been changed\"")), phone.Screen());
            Assert.Equal("4321", Core.Storage.Settings.Login.Pin);
            // the next start fills the new PIN, and the login takes it
            phone = Phone.Start(typeof(Resource).Assembly, TextWriter.Null);
            Assert.Contains("EditText \"4321\"", phone.Screen());
            phone.Run("click btn_login");
            Assert.True(phone.WaitFor(() => phone.Activity is Activitys.TutorialActivity || phone.Screen().Contains("text TextView \"Demo\"")), phone.Screen());
        }

        [Fact]
        public void ChangeUsernameChecksTheCurrentPinAndChangesTheEmail()
        {
            var phone = LogIn();
            Menu(phone, "Settings", "Change username");
            var email = "renamed." + Guid.NewGuid().ToString("N").Substring(0, 8) + "@example.com";
            phone.Run("type EmailEditText " + email);

            phone.Run("type CPinText 1111");
            phone.Run("click Change");
            // A wrong current PIN only raises a toast and keeps the old email.
            Assert.True(Logged(phone, "toast: Wrong email or PIN"));
            phone.Run("type CPinText 1234");
            phone.Run("click Change");

            Assert.True(phone.WaitFor(() => phone.Screen().Contains("dialog_title TextView \"Your username has been changed\"")), phone.Screen());
            Assert.Equal(email, Core.Storage.Settings.Login.Email);
            phone.Run("dialog positive");
            // The entry is found by the app's own text for the user details.
            Assert.Contains("editEmail EditText \"" + email + "\"", Menu(phone, "Settings", CORE.TRegister.UserDetail));
        }

        [Fact]
        public void SoundIsTurnedOnInItsDialog()
        {
            var phone = LogIn();

            // The dialog opens with option 1 marked; dialog 0 chooses the other option.
            Assert.Contains("(*) 1 Disable", Menu(phone, "Settings", "Sound and vibration"));
            phone.Run("dialog 0");
            phone.Run("dialog positive");

            Assert.True(phone.WaitFor(() => Core.Storage.Settings.Login.Sound));
        }

        [Fact]
        public void TermsOpenTheServersPdf()
        {
            var phone = LogIn();

            Menu(phone, "Settings", "Terms and conditions");

            Assert.True(phone.WaitFor(() => Logged(phone, "application/pdf " + TestSetup.ServerUrl + "/docs/terms.pdf")));
        }

        [Fact]
        public void LogoutEndsBothSessionsAndReturnsToLogin()
        {
            var phone = LogIn();

            Menu(phone, "Log out");

            Assert.True(phone.WaitFor(() => phone.Activity is Activitys.LoginActivity));
            Assert.True(string.IsNullOrEmpty(Core.Storage.Settings.Login.Email));
            Assert.Equal(CORE.ViewModels.LoginType.None, CORE.Storage.Settings.LoginType);
            // Logging out clears the token as well as the stored login.
            Assert.Null(CORE.Service.Token);
            // a demo start right after it has no truck session: the truck screens show the server's refusal
            phone.Run("click btn_demo");
            Assert.True(phone.WaitFor(() => phone.Activity is Activitys.HomeActivity));
            Menu(phone, "News");
            Assert.True(phone.WaitFor(() => phone.Screen().Contains("message \"Unauthenticated. \"")), phone.Screen());
            // the refused page is the one the list asks for next
            Assert.Equal(0, ((Activitys.Menu.NewsActivity)phone.Activity).ViewModel.CurrentPage);
            // leaves the news (its list would load more whenever the next start shows a loader)
            phone.Run("dialog positive");
            // The refusal dialog is closed first, then Back leaves the news screen.
            phone.Run("back");
        }

        // ---- the rules and error paths these jobs rest on ----

        [Fact]
        public void WithoutASelectedTruckTheTruckEntriesWarnInsteadOfOpening()
        {
            var phone = LogIn();
            const string internet = "message \"You need to be connected to the internet.\"";

            // With no truck selected, each truck entry shows this warning instead of its screen.
            Assert.Contains(internet, Menu(phone, "Assistance", "New order"));
            phone.Run("dialog negative");
            // the drawer closes the parent's drop-down 600 ms after its entry was tapped
            Assert.True(phone.WaitFor(() => !phone.Screen().Contains("TextView \"Assistance\" selected")));
            Assert.Contains(internet, Menu(phone, "Interventions", "View interventions"));
            phone.Run("dialog negative");
            Assert.True(phone.WaitFor(() => !phone.Screen().Contains("TextView \"Interventions\" selected")));
            Assert.Contains(internet, Menu(phone, "Actions", "This month"));
            phone.Run("dialog negative");
            Assert.Contains("message \"You need to be connected to the truck cover via Bluetooth.\"", Menu(phone, "Update"));
            // None of the warnings left the pump home.
            Assert.IsType<Activitys.HomeActivity>(phone.Activity);
        }

/// <summary>
/// Logs in as a second fresh user after the first one added a truck.
/// </summary>
[Fact]
        public void TheTrucksFollowTheUserWhoLogsIn()
        {
            var phone = LogIn();
            AddCover(phone, "HW-OLD");

            phone = LogIn();
            Menu(phone, "Home");

            Assert.True(phone.WaitFor(() => phone.Activity is CoverHome));
            Assert.Contains("tv_truck TextView \"Not connected\"", phone.Screen());
            // The truck list held in static app state is empty for the new user.
            Assert.Empty(Core.ViewModels.TruckViewModel.TrucksData.Instance.Trucks);
        }

        [Fact]
        public void OrderAndInterventionWaitForAPickedPart()
        {
            var phone = LogIn();
            AddCover(phone, "HW-PART");
            phone.Run("click Later");

            Assert.Contains("SendButton Button \"Send\" disabled", Menu(phone, "Assistance", "New order"));
            // Without disabled after Send in the dump, one picked part is enough to enable it.
            Assert.Contains("SendButton Button \"Send\"\n", PickParts(phone, 0));

            Assert.Contains("SaveButton Button \"Save\" disabled", Menu(phone, "Interventions", "New intervention"));
            // Back closes the open parts list, not the screen, and keeps no pick.
            phone.Run("click PartsEditText");
            Assert.True(phone.WaitFor(() => phone.Screen().Contains("menu_top RecyclerView rows=6\n")));
            phone.Run("row menu_top 0");
            // Back hides the parts list but keeps the screen, and the row tapped is not kept.
            var screen = phone.Run("back");
            Assert.Contains("menu_top RecyclerView rows=6 gone", screen);
            Assert.Contains("SaveButton Button \"Save\" disabled", screen);
        }

        [Fact]
        public void ACancelledSwipeKeepsTheIntervention()
        {
            var phone = LogIn();
            AddCover(phone, "HW-KEEP");
            phone.Run("click Later");
            Menu(phone, "Interventions", "New intervention");
            PickParts(phone, 2);
            phone.Run("click SaveButton");
            Assert.True(phone.WaitFor(() => phone.Screen().Contains("list_recycler RecyclerView rows=1")));

            Assert.Contains("message \"Delete this intervention?\"", phone.Run("swipe list_recycler 0"));
            // Back leaves the delete dialog open; only negative dismisses it.
            Assert.Contains("message \"Delete this intervention?\"", phone.Run("back"));
            Assert.Contains("list_recycler RecyclerView rows=1", phone.Run("dialog negative"));

            Menu(phone, "Interventions", "View interventions");
            // The list again shows the kept intervention.
            Assert.True(phone.WaitFor(() => phone.Screen().Contains("intervention_parts TextView \"Arches\"")));
        }

        [Fact]
        public void ChangePinChecksItsFieldsBeforeAskingTheServer()
        {
            var phone = LogIn();
            Menu(phone, "Settings", "Change PIN");

            var screen = phone.Run("click Change");
            // Clicking with all fields empty flags the current PIN as required.
            Assert.Contains("CPinLayout TextInputLayout hint=\"Current PIN\" error=\"This field is required\"", screen);
            phone.Run("type CPinText 123");
            phone.Run("type NPinText 4321");
            phone.Run("type VPinText 4322");
            // A 3-digit current PIN and new PINs that differ both fail the check.
            screen = phone.Run("click Change");

            Assert.Contains("error=\"" + Core.Screens.TRegister.PinLength + "\"", screen);
            Assert.Contains("VPinLayout TextInputLayout hint=\"Confirm new PIN\" error=\"" + Core.Screens.TRegister.MatchPin + "\"", screen);
            // The checks failed before any server call, so the stored PIN is still 1234.
            Assert.Equal("1234", Core.Storage.Settings.Login.Pin);
        }
    }
}
