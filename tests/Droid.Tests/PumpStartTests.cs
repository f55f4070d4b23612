/*
 * Drives the app's first screens on a fresh phone for each scenario: login with remember-me and
 * offline fallback, tutorial, BLE scanner, registration, PIN reset, demo, and input checks. Start
 * brings up the test server, sets whether the tutorial shows, stops any running scan and launches
 * a new phone. Login fills the form and submits it. Toasts reads the phone log from a given index,
 * so a test compares only the messages that appeared after its own mark. Settings persists across
 * starts; tests that change the server URL restore it in finally.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android;
using Android.Widget;
using CORE;
using CORE.Services;
using CORE.Services.Dto;
using CORE.ViewModels;
using Settings = CORE.Storage.Settings;
using Xunit;

namespace Droid.Tests
{
    /// <summary>
    /// The pump app's first screens as a user works them: login, tutorial, scanner, register, reset PIN, demo.
    /// </summary>
    public class PumpStartTests
    {
        const string Installer = "installer@example.com";

        static Phone Start(bool tutorial = false)
        {
            TestSetup.StartServer();
            Settings.ShowTutorial = tutorial;
            // a restart ends the scan an open scanner left running
            Plugin.BLE.CrossBluetoothLE.Current.Adapter.StopScanningForDevicesAsync();
            return Phone.Start(typeof(Resource).Assembly, TextWriter.Null);
        }

        static void Login(Phone phone, string email, string pin, bool remember = false)
        {
            phone.Run("type txt_email " + email);
            phone.Run("type txt_pin " + pin);
            // Clicks only when the box differs from the wanted state, so the checkbox ends at
            // remember whatever the last start left.
            if (phone.Find<CheckBox>("cb_remember_me").Checked != remember) phone.Run("check cb_remember_me");
            phone.Run("click btn_login");
        }

        static string Until(Phone phone, string text)
        {
            Assert.True(phone.WaitFor(() => phone.Screen().Contains(text)), phone.Screen());
            return phone.Screen();
        }

        /// <summary>
        /// Skips the log lines before from and keeps non-empty toasts with their 7-character
        /// "toast: " prefix removed.
        /// </summary>
        static string[] Toasts(Phone phone, int from) => phone.Log.Skip(from).Where(l => l.StartsWith("toast: ") && l.Length > 7).Select(l => l.Substring(7)).ToArray();

        [Fact]
        public void RememberMeFillsTheNextStartOnlyWhenChecked()
        {
            var phone = Start();
            Login(phone, Installer, "1234", true);
            Until(phone, "-- BleScannerDialog --");
            // The start after a remembered login shows the email and PIN already filled in and the
            // box checked.
            var screen = Start().Screen();
            Assert.Contains("EditText \"installer@example.com\"", screen);
            Assert.Contains("EditText \"1234\"", screen);
            Assert.Contains("cb_remember_me CheckBox \"Remember me\" checked", screen);

            // Logging in again with remember unchecked clears the saved values, so the following
            // start shows an empty email and an unchecked box.
            Login(phone, Installer, "1234");
            Until(phone, "-- BleScannerDialog --");
            screen = Start().Screen();
            Assert.DoesNotContain("installer@example.com", screen);
            Assert.Contains("unchecked", screen);
        }

        [Fact]
        public void TheTutorialPagesOnThenSkipGoesToTheScannerAndItIsNotShownAgain()
        {
            var phone = Start(tutorial: true);
            Login(phone, Installer, "1234");
            Until(phone, "page=1/5");
            Assert.Contains("page=2/5", phone.Run("click activity_tutorial_action"));
            // Paging to index 4, the last of the five pages, hides the next action.
            Assert.Contains("activity_tutorial_action ImageButton invisible", phone.Run("page activity_tutorial_pager 4"));
            phone.Run("click activity_tutorial_skip");
            Assert.StartsWith("== LoginActivity ==", Until(phone, "-- BleScannerDialog --"));
            Assert.False(Settings.ShowTutorial);

            // Back closes the scanner; logging in again goes straight to the scanner, since the
            // tutorial is not shown again.
            Assert.DoesNotContain("BleScannerDialog", phone.Run("back"));
            phone.Run("click btn_login");
            Assert.StartsWith("== LoginActivity ==", Until(phone, "-- BleScannerDialog --"));
        }

        [Fact]
        public void ThePumpChosenInTheScannerIsConnectedAndItsHomeOpens()
        {
            var phone = Start();
            Login(phone, Installer, "1234");
            var screen = Until(phone, "Pump 4F2A");
            // The scanner's first entry is the demo pump, listed before the simulated pump.
            Assert.Contains("[0]\n    text TextView \"Demo\"", screen);
            phone.Run("click Pump 4F2A");
            screen = Until(phone, "txt_name TextView \"Pump 4F2A\"");
            Assert.StartsWith("== HomeActivity ==", screen);
            Assert.DoesNotContain("txt_modelname TextView \"\"", screen);
        }

        [Fact]
        public void OfflineTheSavedLoginIsTakenAnotherPinIsRefusedAndResetNeedsTheNet()
        {
            var phone = Start();
            Login(phone, Installer, "1234");
            Until(phone, "-- BleScannerDialog --");
            // Port 1 on the loopback address cannot be reached, so login falls back to the
            // credentials saved by the successful login above.
            Environment.SetEnvironmentVariable("APP_SERVER_URL", "http://127.0.0.1:1");
            try
            {
                phone = Start();
                Login(phone, Installer, "1111");
                Until(phone, "title \"" + TAlert.Error + "\"");
                phone.Run("dialog positive");
                Login(phone, Installer, "1234");
                Until(phone, "-- BleScannerDialog --");
                Assert.Equal(UserStateMode.Offline, UserState.UserStateMode);

                phone = Start();
                int seen = phone.Log.Count;
                phone.Run("click btn_resetpin");
                phone.Run("type txt_email " + Installer);
                phone.Run("click btn_ok");
                // Reset PIN cannot work without the server and shows the no-internet toast
                // instead.
                Assert.True(phone.WaitFor(() => Toasts(phone, seen).Contains(TAlert.NoInternet)));
            }
            finally
            {
                Environment.SetEnvironmentVariable("APP_SERVER_URL", TestSetup.ServerUrl);
            }
        }

        [Fact]
        public void TheSixDigitAdminPinOpensTheHomeWithTheAdminBadge()
        {
            var phone = Start();
            // The admin PIN is read from Settings; the assertions expect the visible admin badge
            // and LoginType.Admin.
            Login(phone, "admin@example.com", Settings.PinAdmin);
            Until(phone, "text TextView \"Demo\"");
            phone.Run("click Demo");
            var screen = Until(phone, "== HomeActivity ==");
            Assert.Contains("img_admin ImageView\n", screen);
            Assert.Equal(LoginType.Admin, Settings.LoginType);
        }

        [Fact]
        public async Task ResetPinSendsTheEmailShowsTheServersErrorAndCancelCloses()
        {
            var email = "start.reset@example.com";
            var phone = Start();
            // Registers the account through the service directly, so the reset below has a known
            // user on the server.
            Assert.True((await NetUtils.Service.Register(new RegisterDto { email = email, name = "Reset", pin = "4321", company_name = "Tests" })).IsValid);
            phone.Run("click btn_resetpin");
            Assert.DoesNotContain("AlertDialog", phone.Run("click btn_cancel"));

            phone.Run("click btn_resetpin");
            phone.Run("type txt_email nobody@example.com");
            phone.Run("click btn_ok");
            // An unknown email shows the server's own message in an alert, which must be dismissed
            // before the form can be retried.
            Until(phone, "message \"No user with this email.\"");
            phone.Run("dialog positive");
            phone.Run("type txt_email " + email);
            phone.Run("click btn_ok");
            Assert.True(phone.WaitFor(() => !phone.Screen().Contains("AlertDialog")), phone.Screen());
            // The server log line confirms that a new PIN was sent to the registered email.
            Assert.True(phone.WaitFor(() => TestSetup.ServerLines.Any(l => l.Contains("new PIN for " + email))));
        }

        [Fact]
        public void ANewUserRegistersLogsInAndChangesTheDataFromTheDrawer()
        {
            var phone = Start();
            phone.Run("click btn_register");
            phone.Run("type editCompany Start Tests");
            phone.Run("type editInstaller New Installer");
            phone.Run("click llNation");
            Assert.Contains("txtNation TextView \"Italy\"", phone.Run("click Italy"));
            phone.Run("type editEmail start.register@example.com");
            phone.Run("type editPin 2468");
            phone.Run("type editConfirmPin 2468");
            phone.Run("check CheckTerms1");
            phone.Run("click btnSave");
            Until(phone, "== LoginActivity ==");

            Login(phone, "start.register@example.com", "2468");
            Until(phone, "text TextView \"Demo\"");
            phone.Run("click Demo");
            Until(phone, "== HomeActivity ==");
            phone.Run("click img_menu");
            phone.Run("click Settings");
            var screen = phone.Run("click " + TRegister.UserDetail);
            Assert.Contains("editCompany EditText \"Start Tests\"", screen);
            // In the drawer's user details the PIN row is hidden, and saving changes the company
            // stored in Settings.
            Assert.Contains("lyPin LinearLayout gone", screen);
            phone.Run("type editCompany Renamed Tests");
            phone.Run("click btnSave");
            Until(phone, "== HomeActivity ==");
            Assert.Equal("Renamed Tests", Settings.User.Company);
        }

        [Fact]
        public void DemoOpensTheDemoPumpWithoutLogin()
        {
            var phone = Start();
            phone.Run("click btn_demo");
            var screen = Until(phone, "txt_name TextView \"Demo\"");
            Assert.Contains("img_demo ImageView\n", screen);
            // The demo opens without a login and leaves LoginType.None.
            Assert.Equal(LoginType.None, Settings.LoginType);
        }

        [Fact]
        public void LoginRefusesMissingOrMalformedInputWithItsOwnMessagesAndCapsThePin()
        {
            var phone = Start();
            int seen = phone.Log.Count;
            Login(phone, "", "");
            Login(phone, Installer, "");
            Login(phone, "installer", "1234");
            Login(phone, Installer, "12345");
            // One toast for each failed attempt, in order: empty email, empty PIN, invalid email,
            // then a five-digit PIN refused as wrong.
            Assert.Equal(new[] { TLogin.EmptyEmail, TLogin.EmptyPin, TLogin.InvalidEmail, TLogin.WrongPin }, Toasts(phone, seen));
            // Typing seven digits keeps only six, so six is the PIN field's limit.
            Assert.Contains("EditText \"123456\"", phone.Run("type txt_pin 1234567"));

            // A well-formed login with an unknown PIN passes the local checks and gets the
            // server's refusal.
            Login(phone, Installer, "9999");
            Until(phone, "message \"Wrong email or PIN.\"");
        }

        [Fact]
        public void RegisterChecksTheFormInOrderAndBackClosesTheNationListFirst()
        {
            var phone = Start();
            phone.Run("click btn_register");
            int seen = phone.Log.Count;
            foreach (var line in new[] { "type editCompany Tests", "type editInstaller Tester", "type editEmail new@example.com", "type editPin 1234", "type editConfirmPin 1234" })
            {
                // Saving before each field is filled fails on the first field still missing, so
                // the toasts come out in the form's own order, ending with the privacy check.
                phone.Run("click btnSave");
                phone.Run(line);
            }
            phone.Run("click btnSave");
            Assert.Equal(new[] { TRegister.Company + " " + TRegister.Mandatory, TRegister.Installer + " " + TRegister.Mandatory, TRegister.ValidEmail,
                TRegister.Length + 4, TRegister.Match, TRegister.PrivacyCheck }, Toasts(phone, seen));

            phone.Run("click llNation");
            // The first back closes the nation list, and only the second leaves the register
            // screen for login.
            Assert.Contains("country_ll LinearLayout gone", phone.Run("back"));
            Assert.StartsWith("== LoginActivity ==", phone.Run("back"));
        }

        [Fact]
        public void TutorialNextOnTheLastPageEndsIt()
        {
            int ended = 0;
            _ = App.Phone; // loads the texts
            // Two pages, with a callback that counts how often the tutorial ends.
            var tutorial = new TutorialViewModel(new object[] { 1, 2 }, () => ended++);
            tutorial.NextCommand.Execute().Subscribe();
            // The first Next moves to page 1, the last one, hides the next action and does not end
            // the tutorial.
            Assert.Equal((1, false, 0), (tutorial.CurrentPage, tutorial.NextActionVisible, ended));
            tutorial.NextCommand.Execute().Subscribe();
            // Next on the last page calls the end callback exactly once.
            Assert.Equal(1, ended);
        }
    }
}
