using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using CORE;
using CORE.Helpers;
using CORE.Services;
using CORE.Services.Dto;
using CORE.Storage;
using CORE.ViewModels;
using Xunit;

namespace Web.Tests
{
    /// <summary>
    /// The pump app's web jobs, called as its screens call them, against the local server.
    /// </summary>
    [Collection("web")]
    public class PumpWebTests
    {
        const string Installer = "installer@example.com";
        readonly UserManager _users = new UserManager();

        public PumpWebTests()
        {
            TestRun.Seen.Clear();
        }

        Task<bool> Login(string email, string pin, bool rememberMe = false) => TestRun.Within(_users.TryLogin(email, pin, rememberMe));

        static async Task<string> NewUser(string pin)
        {
            var email = TestRun.NewEmail();
            var user = new RegisterDto { email = email, name = "Tester", pin = pin, company_name = "Tests", nation = "Italy" };
            Assert.NotNull(await TestRun.Within(AppViewModel.Wrap(NetUtils.Service.Register(user))));
            return email;
        }

        [Fact]
        public async Task UserLogsInOnlineAndIsRememberedButNotWithAWrongPin()
        {
            Assert.True(await Login(Installer, "1234", true), TestRun.Shown);
            Assert.True(Service.IsOnline);
            Assert.Equal((LoginType.User, UserStateMode.Online), (Settings.LoginType, UserState.UserStateMode));
            Assert.Equal("Demo Installer", Settings.User.Installer);
            Assert.True(await TestRun.Within(_users.GetIsLoggedAsync()), TestRun.Shown);

            Assert.False(await Login(Installer, "9999"));
            await TestRun.Until(() => TestRun.Seen.Contains("error: Wrong email or PIN."), "the wrong PIN error");
        }

        [Fact]
        public async Task UserLogsInOfflineWithTheSavedLogin()
        {
            Assert.True(await Login(Installer, "1234", true), TestRun.Shown);
            // Nothing listens there: the reachability check finds no net.
            Environment.SetEnvironmentVariable("APP_SERVER_URL", TestRun.ClosedUrl);
            try
            {
                Assert.True(await Login(Installer, "1234", true), TestRun.Shown);
                Assert.Equal(UserStateMode.Offline, UserState.UserStateMode);
            }
            finally
            {
                Environment.SetEnvironmentVariable("APP_SERVER_URL", TestRun.Url);
            }
        }

        [Fact]
        public async Task AdminLogsInLocallyAndChangesItsPin()
        {
            var pin = Settings.PinAdmin;
            Assert.True(await Login(Installer, pin), TestRun.Shown);
            Assert.True(UserViewModel.IsAdmin);
            Assert.True(await TestRun.Within(UserViewModel.TryChangePin(pin, "135790", "135790")), TestRun.Shown);
            Assert.False(await Login(Installer, pin));
            Assert.True(await Login(Installer, "135790"), TestRun.Shown);
        }

        [Fact]
        public async Task InstallerRegistersThenEditsTheData()
        {
            var user = new RegisterDto { email = TestRun.NewEmail(), name = "New Installer", pin = "2468", company_name = "First Company", nation = "Italy" };
            Assert.True(await TestRun.Within(UserViewModel.TryRegisterOrChangeUserData(user, "2468", true, true)), TestRun.Shown);
            Assert.True(await Login(user.email, "2468", true), TestRun.Shown);

            user.company_name = "Second Company";
            user.name = "Renamed Installer";
            Assert.True(await TestRun.Within(UserViewModel.TryRegisterOrChangeUserData(user, null, false, false)), TestRun.Shown);
            Assert.Equal(("Second Company", "Renamed Installer", user.email), (Settings.User.Company, Settings.User.Installer, Settings.User.Email));
        }

        [Fact]
        public async Task ResetPinMailsANewPinThatLogsIn()
        {
            var email = await NewUser("4321");
            Assert.True(await TestRun.Within(UserViewModel.TryResetPin(email)), TestRun.Shown);
            Assert.True(await Login(email, await TestRun.MailedPin(email)), TestRun.Shown);
        }

        [Fact]
        public async Task UserChangesThePinOnline()
        {
            var email = await NewUser("4321");
            Assert.True(await Login(email, "4321"), TestRun.Shown);
            Assert.True(await TestRun.Within(UserViewModel.TryChangePin("4321", "8642", "8642")), TestRun.Shown);
            Assert.True(await Login(email, "8642"), TestRun.Shown);
        }

        [Fact]
        public async Task ReportWithAPhotoIsSentAndReadBack()
        {
            Assert.True(await Login(await NewUser("4321"), "4321"), TestRun.Shown);
            var photo = Path.Combine(TestRun.DataDir, "photo.jpg");
            File.WriteAllBytes(photo, new byte[] { 0xFF, 0xD8, 1, 2, 3, 0xFF, 0xD9 });
            var report = new ReportModel
            {
                Name = "Boiler room", Date = DateTime.Now, Company = "Tests", Installer = "Tester", Notes = "Runs quietly",
                Gps = new ReportGps { Latitude = 45.5, Longitude = 9.25 }, InstallationOverview = { photo }
            };
            Assert.NotNull(await TestRun.Within(AppViewModel.Wrap(NetUtils.Service.NewReportAsync(report.ToDto()))));

            var reports = await TestRun.Within(AppViewModel.Wrap(NetUtils.Service.GetReports()));
            var back = Assert.Single(reports.data).report.ToModel();
            Assert.Equal(("Boiler room", "Runs quietly", 9.25), (back.Name, back.Notes, back.Gps.Longitude));
            Assert.Equal(File.ReadAllBytes(photo), File.ReadAllBytes(Assert.Single(back.InstallationOverview)));
        }

        [Fact]
        public async Task ManualsAreListedWithTheirLinks()
        {
            Assert.True(await Login(Installer, "1234"), TestRun.Shown);
            var manuals = (await TestRun.Within(AppViewModel.Wrap(NetUtils.Service.GetManuals()))).data.Select(m => m.ToModel()).ToList();
            Assert.Equal(4, manuals.Count);
            Assert.Contains(manuals, m => m.Model == EModel.ES40HL && m.Language == THome.Lang.IT && m.Link == TestRun.Url + "/manuals/es40hl_it.pdf");
        }

        [Fact]
        public async Task LogoutEndsTheSession()
        {
            Assert.True(await Login(Installer, "1234", true), TestRun.Shown);
            var logout = (Task<ResponseDto<object>>)_users.LogoutAsync();
            Assert.True((await TestRun.Within(logout)).IsValid);
            Assert.False(Service.IsOnline);
            Assert.Equal(LoginType.None, Settings.LoginType);
        }
    }
}
