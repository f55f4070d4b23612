using System.IO;
using System.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using Core;
using Core.Dto;
using Core.Model;
using Core.Screens;
using Core.Services;
using Core.Storage;
using Core.ViewModels;
using Core.ViewModels.Assistant;
using Core.ViewModels.News;
using Xunit;

namespace Web.Tests
{
    /// <summary>
    /// The truck-cover screens' web jobs, called as the screens call their view models, against the
    /// local server.
    /// </summary>
    [Collection("web")]
    public class TruckWebTests
    {
        const string Installer = "installer@example.com";

        public TruckWebTests()
        {
            TestRun.Seen.Clear();
        }

        static Task<bool> Login(string email, string pin) => TestRun.Within(new LoginViewModel().Login(email, pin, true));

        static async Task<string> Register(RegisterViewModel viewModel, string pin = "1357")
        {
            var model = viewModel.Model;
            model.Company = "Fleet";
            model.Street = "Via Roma 2";
            model.City = "Milano";
            model.Nation = Constants.Nations[0];
            model.CountryCode = Constants.CountryCodes[0];
            model.Phone = "021234567";
            model.Email = TestRun.NewEmail();
            model.Pin = model.VPin = pin;
            model.Privacy4 = model.FirstStep = model.SecondStep = true;
            Assert.True(await TestRun.Within(viewModel.Register().ToTask()), TestRun.Shown);
            return model.Email;
        }

        static async Task<TruckViewModel> LoginWithTruck(string code)
        {
            Assert.True(await Login(await Register(new RegisterViewModel()), "1357"), TestRun.Shown);
            var trucks = new TruckViewModel();
            Assert.True(await TestRun.Within(trucks.AddTruck(new TruckModel { Code = code, CoverName = code, Name = "Truck " + code })));
            return trucks;
        }

        [Fact]
        public async Task LoginKeepsTheUserForOfflineUse()
        {
            Assert.True(await Login(Installer, "1234"), TestRun.Shown);
            Assert.True(LoginViewModel.IsLoggedIn && !string.IsNullOrEmpty(AppService.Token));
            Assert.Equal((Installer, "1234", true, true), (Settings.Login.Email, Settings.Login.Pin, Settings.Login.Remember, Settings.Login.Sound));
            Assert.Equal((Installer, "1234"), (Settings.Data.OfflineLogin.Email, Settings.Data.OfflineLogin.Pin));
        }

        [Fact]
        public async Task RegisterShowsTheTermsThenRegisters()
        {
            var viewModel = new RegisterViewModel();
            var terms = new TaskCompletionSource<bool>();
            viewModel.GetTerms(() => terms.TrySetResult(true));
            await TestRun.Within(terms.Task);
            Assert.Equal(TestRun.Url + "/docs/terms.pdf", Settings.Data.TermsAndConditionsLink);

            var email = await Register(viewModel);
            Assert.Equal((email, "+39021234567"), (viewModel.RequestModel.Email, viewModel.RequestModel.Phone));
            Assert.True(await Login(email, "1357"), TestRun.Shown);
        }

        [Fact]
        public async Task ForgotPinMailsANewPinThatLogsIn()
        {
            var email = await Register(new RegisterViewModel());
            Assert.True(await TestRun.Within(new ForgotViewModel().ResetPin(email).ToTask()), TestRun.Shown);
            Assert.True(await Login(email, await TestRun.MailedPin(email)), TestRun.Shown);
        }

        [Fact]
        public async Task PinUsernameAndSoundAreChanged()
        {
            Assert.True(await Login(await Register(new RegisterViewModel()), "1357"), TestRun.Shown);
            var viewModel = new ChangeDataViewModel();
            Assert.True(await TestRun.Within(viewModel.ChangePin("1357", "2468").ToTask()), TestRun.Shown);
            var email = TestRun.NewEmail();
            Assert.True(await TestRun.Within(viewModel.ChangeUsername("2468", email).ToTask()), TestRun.Shown);
            Assert.True(Settings.Login.Sound);
            viewModel.ChangeSound(false);
            await TestRun.Until(() => !Settings.Login.Sound, "the sound saved");

            Assert.True(await Login(email, "2468"), TestRun.Shown);
            Assert.False(Settings.Login.Sound);
        }

        [Fact]
        public async Task TrucksAreAddedRemovedAndTheOfflineQueueReplayed()
        {
            var trucks = await LoginWithTruck("CR-00001");
            Assert.True(await TestRun.Within(trucks.AddTruck(new TruckModel { Code = "CR-00002", CoverName = "CR-00002" })));
            Assert.True(await TestRun.Within(trucks.RemoveTruck(0)));
            Assert.Equal(new[] { "CR-00002" }, trucks.Data.Trucks.Select(t => t.Code));

            // Refused without the token, the new truck waits in the offline queue.
            var token = AppService.Token;
            AppService.Token = null;
            Assert.True(await TestRun.Within(trucks.AddTruck(new TruckModel { Code = "CR-00003", CoverName = "CR-00003" })));
            AppService.Token = token;
            Assert.Single(trucks.Data.AddList);
            trucks.Update();
            // The replayed add reloads the list from the server before it leaves the queue.
            await TestRun.Until(() => trucks.Data.AddList.Count == 0, "the queue replayed");
            Assert.Equal(new[] { "CR-00002", "CR-00003" }, trucks.Data.Trucks.Select(t => t.Code));
        }

        [Fact]
        public async Task ActionCountsAreSentAndMakeTheStatistics()
        {
            var trucks = await LoginWithTruck("CR-10001");
            TruckViewModel.SelectedTruck = trucks.Data.Trucks.Single();
            await TestRun.Within(ActionsManager.AddOpenCloseActions(3, 2));
            // The cover counts from its start: only the two new openings are sent.
            await TestRun.Within(ActionsManager.AddOpenCloseActions(5, 2));

            var viewModel = new ActionsViewModel { Type = ActionsType.Month };
            Assert.True(await TestRun.Within(viewModel.GetActionsModel()), TestRun.Shown);
            Assert.Equal((7, 5, 2), (viewModel.Total, viewModel.TotalOpen, viewModel.TotalClose));
            Assert.Equal(7, viewModel.GraphData.Items.Sum(item => item.Value));
        }

        [Fact]
        public async Task AssistanceCentresAreGroupedByCity()
        {
            Assert.True(await Login(Installer, "1234"), TestRun.Shown);
            var model = await TestRun.Within(new AssistanceCentersViewModel().GetAssistanceCenterList());
            Assert.Equal(new[] { "Milano", "Roma", "Verona" }, model.AssistanceCitys.Skip(1).Select(city => city.City));
            Assert.Equal(2, model.AssistanceCitys[1].AssistanceCenters.Count);
            Assert.Equal(10.9916, model.AssistanceCitys[3].AssistanceCenters.Single().Position.Longitude);
        }

        [Fact]
        public async Task NewsAreLoadedPageByPage()
        {
            Assert.True(await Login(Installer, "1234"), TestRun.Shown);
            var viewModel = new NewsListViewModel();
            await viewModel.InitAsync();
            await TestRun.Until(() => viewModel.Items.Count == 3 && !viewModel.IsLoadingMore, "the first page");
            viewModel.LoadMoreItems();
            await TestRun.Until(() => viewModel.Items.Count == 6 && !viewModel.IsLoadingMore, "the second page");
            Assert.Equal((2, 2), (viewModel.CurrentPage, viewModel.TotalPages));
            Assert.Equal(Enumerable.Range(1, 6), viewModel.Items.Select(item => item.Id));
            Assert.NotNull(Settings.Data.GetNews(2));
        }

        [Fact]
        public async Task ManualsAreFetchedRequestedAndDownloaded()
        {
            await LoginWithTruck("CR-20001");
            var viewModel = new ManualViewModel();
            var manual = Assert.Single(await TestRun.Within(viewModel.GetManuals()), m => m.Truck.Code == "CR-20001");
            Assert.True(manual.IsDownloaded);
            File.Delete(manual.Path);
            Assert.True(await TestRun.Within(viewModel.DownloadManual(manual)));
            Assert.StartsWith("%PDF", File.ReadAllText(manual.Path));
            Assert.True(await TestRun.Within(viewModel.RequestManual(new ManualDto { cover_code = "CR-20001", name = "Tester", c_cabriole = true })), TestRun.Shown);
        }

        [Fact]
        public async Task FirmwareVersionsComeFromTheServer()
        {
            Assert.True(await Login(Installer, "1234"), TestRun.Shown);
            var viewModel = new UpdateViewModel();
            // No cover is connected, so it reports no version and is not up to date.
            Assert.False(await TestRun.Within(viewModel.CheckVersion()));
            Assert.Equal(("2.1", "1.4"), (viewModel.Model.TelranexVersion, viewModel.Model.BleVersion));
            Assert.True(viewModel.HasServerData);
        }

        [Fact]
        public async Task OrderOfTheSelectedPartsIsSent()
        {
            Assert.True(await Login(Installer, "1234"), TestRun.Shown);
            var viewModel = new NewOrderViewModel("CR-30001", "Order truck");
            await TestRun.Within(viewModel.InitAsync());
            viewModel.PartsItems[0].Selected = viewModel.PartsItems[1].Selected = true;
            Assert.Equal("Motor, Tarp", viewModel.PartsString);
            await TestRun.Within(viewModel.Send.Execute().ToTask());
            await TestRun.Until(() => TestRun.Seen.Contains("toast: " + TNewOrder.OrderCreated), "the order toast");
        }

        [Fact]
        public async Task InterventionIsRegisteredListedAndDeleted()
        {
            await LoginWithTruck("CR-40001");
            var register = new RegisterInterventionViewModel("CR-40001", "Service truck") { ServiceName = "Garage", NotesString = "Tarp fixed" };
            await TestRun.Within(register.InitAsync());
            register.PartsItems[1].Selected = true;
            var saved = false;
            register.OnSave = ok => saved |= ok;
            await TestRun.Within(register.Save.Execute().ToTask());
            Assert.True(saved, TestRun.Shown);

            var list = new ViewInterventionsViewModel();
            Assert.True(await TestRun.Within(list.GetInterventionList()));
            var intervention = Assert.Single(list.GetInterventionListForTruck("CR-40001", "Service truck"));
            Assert.Equal(("Tarp", "Garage", "Tarp fixed"), (intervention.Parts, intervention.ServiceName, intervention.Notes));
            Assert.True(await TestRun.Within(list.DeleteIntervention(intervention.Id)));
            Assert.True(await TestRun.Within(list.GetInterventionList()));
            Assert.Empty(list.GetInterventionListForTruck("CR-40001", "Service truck"));
        }

        [Fact]
        public async Task HelplineNumberIsShownAndKept()
        {
            Assert.True(await Login(Installer, "1234"), TestRun.Shown);
            var viewModel = new HelplineViewModel();
            await TestRun.Within(viewModel.InitAsync());
            Assert.Equal("+390200000000", viewModel.Phone);
            Assert.True(viewModel.ButtonVisible);
            Assert.Equal("+390200000000", Settings.Data.HelplinePhone);
        }
    }
}
