/*
 * Drives the app on a simulated phone through installation reports, with every screen read back as
 * text. Home starts the local server, logs in and opens the simulated pump. Drawer then reaches a
 * report screen, and Run types, clicks and returns the screen that follows. NewReport and AddPhoto
 * build on these to reach the product page and to add photos one at a time. The later tests call
 * ReportViewModel and UserManager directly against the same server to check saving, listing,
 * refusal and the photo and location limits. The tests share the app's static settings, the
 * server's output lines and the run's data folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android;
using Android.Content.PM;
using Android.Views;
using CORE;
using CORE.Helpers;
using CORE.ViewModels;
using Droid.Activitys;
using Droid.Views;
using Xunit;

namespace Droid.Tests
{
    /// <summary>
    /// Installation reports: new report, saved reports and report view on the simulated pump and the
    /// local server, then the rules they rest on.
    /// </summary>
    public class ReportTests
    {
        /// <summary>
        /// Used as the login email in Home, and matched at the end of the server's line for a sent
        /// report, which ends in "from " plus this address.
        /// </summary>
        const string Installer = "installer@example.com";

        /// <summary>
        /// Writes a four-byte file into the run's data folder, overwriting any earlier file of the
        /// same name, and returns its full path for the photo command or a report field.
        /// </summary>
        static string File(string name)
        {
            var path = Path.Combine(TestSetup.DataDir, name);
            // Fully qualified because inside this class the name File resolves to the helper
            // method, not to System.IO.File.
            System.IO.File.WriteAllBytes(path, new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' });
            return path;
        }

        /// <summary>
        /// Fixes the company and installer that the report view test reads back; an empty name is
        /// listed as "--".
        /// </summary>
        static ReportModel Report(string name) => new ReportModel { Name = name, Date = DateTime.Now, Company = "Tests", Installer = "Tester" };

        /// <summary>The app restarted and logged in, on the simulated pump's home.</summary>
        static Phone Home()
        {
            // Only the first call in a run starts the server; later calls return at once.
            TestSetup.StartServer();
            CORE.Storage.Settings.ShowTutorial = false;
            // a restart ends the scan an open scanner left running
            Plugin.BLE.CrossBluetoothLE.Current.Adapter.StopScanningForDevicesAsync();
            // Set before the app starts so that the started app reads it.
            var phone = Phone.Start(typeof(Resource).Assembly, TextWriter.Null);
            phone.Run("type txt_email " + Installer);
            phone.Run("type txt_pin 1234");
            phone.Run("click btn_login");
            // The screen dump is the failure message, so a timeout shows what was on screen
            // instead.
            Assert.True(phone.WaitFor(() => phone.Screen().Contains("Pump 4F2A")), phone.Screen());
            phone.Run("click Pump 4F2A");
            // The model name showing means the pump's page has loaded and the pump's values are
            // available.
            Assert.True(phone.WaitFor(() => phone.Screen().Contains("txt_modelname TextView \"Pump 70\"")), phone.Screen());
            return phone;
        }

        /// <summary>The address the position is looked up to; Next waits for it.</summary>
        const string Located = "edit_text EditText \"Via Roma 1, Milano, \"";

        /// <summary>
        /// Opens the side menu, then the Reports group, then the entry, and returns the screen
        /// after the last click so callers can check it.
        /// </summary>
        static string Drawer(Phone phone, string entry)
        {
            phone.Run("click img_menu");
            phone.Run("click Reports");
            return phone.Run("click " + entry);
        }

        /// <summary>The drawer's Reports > Report with the general information filled in, on the product page.</summary>
        static Phone NewReport()
        {
            var phone = Home();
            Drawer(phone, "Report");
            // Gives the simulated phone a position together with the address it looks up to.
            phone.Run("gps 45.4642 9.19 Via Roma 1, Milano");
            Assert.True(phone.WaitFor(() => phone.Screen().Contains(Located)));
            phone.Run("type ceName Boiler room");
            // The product page appearing shows that the general page accepted the name and the
            // position.
            Assert.Contains("rlInfo_Prod RelativeLayout\n", phone.Run("click rlNext"));
            return phone;
        }

        static void AddPhoto(Phone phone, string path)
        {
            phone.Run("click rlPhoto");
            phone.Run("photo " + path);
            // Returns only once rlPhoto is enabled again, so a following click or photo acts on a
            // settled page.
            Assert.True(phone.WaitFor(() => phone.Find<View>("rlPhoto").Enabled));
        }

        // ---- the jobs ----

        [Fact]
        public void NewReportGoesThroughItsPagesAndIsSentToTheServer()
        {
            var phone = Home();
            var info = Drawer(phone, "Report");
            // The company and installer fields come filled in before anything is typed.
            Assert.Contains("edit_text EditText \"Demo Company\"", info);
            Assert.Contains("edit_text EditText \"Demo Installer\"", info);
            phone.Run("gps 45.4642 9.19 Via Roma 1, Milano");
            Assert.True(phone.WaitFor(() => phone.Screen().Contains(Located)));
            var located = phone.Screen();
            // The position field shows latitude and longitude in one disabled box; the regex dot
            // matches whatever separates the two numbers.
            Assert.Matches("ceGps CustomEdit\n.*\n +edit_text EditText \"45.4642.9.19\" disabled", located);
            phone.Run("type ceName Boiler room");

            // The product page opens with the pump's model and serial number already in place.
            Assert.Contains("edit_text EditText \"Pump 70-SN20190412\"", phone.Run("click rlNext"));
            phone.Run("type ceInstId Boiler 2");
            // One photo, which the server line later reports as "1 photo(s)".
            AddPhoto(phone, File("boiler.png"));
            // the values page comes once the photos have been gathered on the task pool
            string ValuesPage()
            {
                // Each call to ValuesPage clicks Next once and waits for the values layout before
                // reading the screen.
                phone.Run("click rlNext");
                Assert.True(phone.WaitFor(() => phone.Screen().Contains("rlValue_Settings RelativeLayout\n")));
                return phone.Screen();
            }
            ValuesPage();
            // Going back from the values page must keep the installation id typed earlier.
            Assert.Contains("edit_text EditText \"Boiler 2\"", phone.Run("click rlBack"));
            var values = ValuesPage();
            // These are the readings of the simulated pump as the values page formats them.
            foreach (var value in new[] { "25h 1m 1s", "1600 l/h", "7", "3.5 m", "1.5 kWh", "2400 rpm", "Automatic", "100 W" })
                Assert.Contains("edit_text TextView \"" + value + "\"", values);
            Assert.Contains("graphImg CustomImageView image=", values);
            // On the summary page the email box stays hidden until cbSendEmail is checked.
            Assert.Contains("ceSendEmail CustomEdit gone", phone.Run("click rlNext"));

            Assert.Contains("ceSendEmail CustomEdit\n", phone.Run("check cbSendEmail"));
            phone.Run("type ceSendEmail client@example.com");
            phone.Run("type ceNote Runs quietly");
            // Saving sends the report; the checks that follow wait for the server's line.
            phone.Run("click rlSaveAlarmLog");

            // The server logs each received report with the sender, the report name and the photo
            // count.
            Assert.True(phone.WaitFor(() => TestSetup.ServerLines.Any(l => l.EndsWith("from " + Installer + ": Boiler room, 1 photo(s)"))));
            // After a successful send the app returns to the home activity.
            Assert.StartsWith("== HomeActivity ==", phone.Screen());
        }

        [Fact]
        public async Task SavedReportsListTheUsersOnesWithNameAndDate()
        {
            var phone = Home();
            // Saved through the view model rather than the screens, with an empty name.
            Assert.True(await ReportViewModel.TryNewReport(Report("")));

            Drawer(phone, "All reports");
            Assert.True(phone.WaitFor(() => phone.Screen().Contains("view_button")));
            var list = phone.Screen();

            // The empty name shows as "--", and the date as three two-digit groups, two spaces and
            // a time; the dots match any separator.
            Assert.Matches("title TextView \"--\"\n    date TextView \"\\d\\d.\\d\\d.\\d\\d  \\d\\d:\\d\\d\"", list);
            Assert.Contains("view_button Button \"View\"", list);
        }

        [Fact]
        public async Task ReportViewShowsTheSavedReportWithPhotosAndGraph()
        {
            var phone = Home();
            var report = Report("Cellar");
            report.Email = "client@example.com";
            report.Notes = "Runs quietly";
            report.WorkingPoint = File("graph.png");
            report.InstallationOverview.Add(File("cellar.png"));
            Assert.True(await ReportViewModel.TryNewReport(report));
            Drawer(phone, "All reports");
            Assert.True(phone.WaitFor(() => phone.Screen().Contains("view_button")));

            var rows = phone.Find<Android.Widget.ListView>("listView").Adapter.Count;
            // The report saved just above is the last row; its View button opens it.
            var view = phone.Run($"row listView {rows - 1} view_button");

            Assert.StartsWith("== ReportViewActivity ==", view);
            foreach (var value in new[] { "Cellar", "Tests", "Tester", "client@example.com", "Runs quietly" })
                Assert.Contains("edit_text TextView \"" + value + "\"", view);
            // sent without a position, it reads back with none
            Assert.Contains("gps CustomText\n    text_hint TextView \"GPS position\"\n    edit_text TextView \"\"\n", view);
            Assert.Matches("img1 CustomImageView image=.*cellar.png", view);
            // The report has one photo, so the second photo card stays invisible.
            Assert.Contains("cImg2 CardView invisible", view);
            Assert.Matches("cart CardView\n +graphImg CustomImageView image=.*graph.png", view);
        }

        // ---- the rules they rest on ----

        [Fact]
        public async Task AsAdminReportsAreKeptOnThePhoneAndEachOneIsListed()
        {
            TestSetup.StartServer();
            // The PIN "000000" gives an admin session, as the next assertion checks.
            Assert.True(await new UserManager().TryLogin(Installer, "000000", false));
            Assert.True(UserViewModel.IsAdmin);
            // Counted first so that reports saved by earlier tests in the run don't affect the
            // check.
            var before = (await ReportViewModel.TryGetReports(null)).Count;

            Assert.True(await ReportViewModel.TryNewReport(Report("First")));
            Assert.True(await ReportViewModel.TryNewReport(Report("Second")));

            var names = (await ReportViewModel.TryGetReports(null)).Select(r => r.Name).ToList();
            // New reports are appended in the order they were saved.
            Assert.Equal(new[] { "First", "Second" }, names.Skip(before));
            // As admin, a report is kept on the phone, and the server gets no line for it.
            Assert.DoesNotContain(TestSetup.ServerLines, l => l.EndsWith(": First, 0 photo(s)"));
        }

        [Fact]
        public async Task AReportTheServerRefusesIsNotSavedAndTheListFails()
        {
            TestSetup.StartServer();
            Assert.True(await new UserManager().TryLogin(Installer, "1234", false));
            // The server refuses this token, so both calls below fail.
            CORE.Service.Token = "expired";

            Assert.False(await ReportViewModel.TryNewReport(Report("Refused")));
            // A failed listing yields null rather than an empty list.
            Assert.Null(await ReportViewModel.TryGetReports(null));
        }

        [Fact]
        public void PhotosStopAtThreeAndADeletedOneLeavesNoGap()
        {
            var phone = NewReport();
            foreach (var name in new[] { "a.png", "b.png", "c.png" })
                AddPhoto(phone, File(name));
            // Reads the three image slots' URLs on the UI thread; an empty slot gives null through
            // ?.
            string[] Urls() => phone.Send(() => new[] { Resource.Id.img1, Resource.Id.img2, Resource.Id.img3 }.Select(id => phone.Activity.FindViewById<CustomImageView>(id).ViewModel?.Url).ToArray());
            var urls = Urls();

            // A fourth click opens no image picker and shows a toast instead.
            Assert.DoesNotContain("ImagePicker", phone.Run("click rlPhoto"));
            Assert.Equal("toast: You can add up to 3 photos", phone.Log.Last(l => l.StartsWith("toast: ")));

            // A long click on the first card asks to delete it, and the dialog's positive button
            // confirms.
            phone.Run("longclick cImg1");
            Assert.Contains("cImg3 CardView invisible", phone.Run("dialog positive"));
            // The remaining two photos move up into the first two slots.
            Assert.Equal(new[] { urls[1], urls[2] }, Urls().Take(2));
        }

        [Fact]
        public void WithoutLocationTheAddressIsTypedByHand()
        {
            var phone = Home();
            Drawer(phone, "Report");

            // Two failed answers are tried: an empty result, as when the request is cancelled, and
            // one with a denied permission.
            foreach (var results in new[] { new Permission[0], new[] { Permission.Granted, Permission.Denied } })
            {
                // Answers the location request on the UI thread as the system would, using the
                // location request code.
                phone.Send(() => ((ReportActivity)phone.Activity).OnRequestPermissionsResult(LocationActivity.MY_PERMISSIONS_REQUEST_LOCATION, new string[0], results));
                var screen = phone.Screen();
                Assert.Contains("message \"The location could not be found.\nEnter the address by hand.\"", screen);
                Assert.Contains("text_hint TextView \"Address\"\n      edit_text EditText \"\"\n", screen);
                // Closes the message before the next round so each round opens a fresh one.
                phone.Run("dialog positive");
            }
            Assert.Contains("edit_text EditText \"Via Verdi 5\"", phone.Run("type ceAddr Via Verdi 5"));
            // leaving ends the no-fix timer
            phone.Run("back");
        }
    }
}
