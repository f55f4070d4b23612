/*
 * Tests the truck side against the local server through its view models, calling them as the
 * screens would, with each call wrapped in TestRun.Within. Register fills a RegisterViewModel with
 * fixed details and a fresh email, then registers. LoginWithTruck registers, logs in and adds one
 * truck. The tests check login after registering, a mailed PIN reset, adding and removing trucks,
 * replay of the offline add queue, and the statistics built from sent open and close counts.
 */
using System.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using Core;
using Core.Model;
using Core.Services;
using Core.ViewModels;
using Xunit;

namespace Web.Tests
{
    /// <summary>
    /// The truck side's web calls that no screen makes, or rules behind them that no screen reaches (register,
    /// forgotten PIN, the offline truck queue, the actions sent), called as the view models are, against the local server.
    /// </summary>
    [Collection("web")]
    public class TruckWebTests
    {
        public TruckWebTests()
        {
            TestRun.Seen.Clear();
        }

        /// <summary>
        /// The third argument true is passed as in a remembered login.
        /// </summary>
        static Task<bool> Login(string email, string pin) => TestRun.Within(new LoginViewModel().Login(email, pin, true));

        static async Task<string> Register(RegisterViewModel viewModel, string pin = "1357")
        {
            var model = viewModel.Model;
            model.Company = "Fleet";
            model.Street = "Via Roma 2";
            model.City = "Milano";
            // The first country code is prefixed to the phone number in the request.
            model.Nation = Constants.Nations[0];
            model.CountryCode = Constants.CountryCodes[0];
            model.Phone = "021234567";
            model.Email = TestRun.NewEmail();
            // The PIN and its confirmation are given the same value.
            model.Pin = model.VPin = pin;
            model.Privacy4 = model.FirstStep = model.SecondStep = true;
            // Register returns an observable, and ToTask awaits its result.
            Assert.True(await TestRun.Within(viewModel.Register().ToTask()), TestRun.Shown);
            return model.Email;
        }

        static async Task<TruckViewModel> LoginWithTruck(string code)
        {
            // A fresh user is registered with the default PIN 1357, then logged in with it.
            Assert.True(await Login(await Register(new RegisterViewModel()), "1357"), TestRun.Shown);
            var trucks = new TruckViewModel();
            Assert.True(await TestRun.Within(trucks.AddTruck(new TruckModel { Code = code, CoverName = code, Name = "Truck " + code })));
            return trucks;
        }

        [Fact]
        public async Task RegisterRegistersAUserWhoLogsIn()
        {
            var viewModel = new RegisterViewModel();
            var email = await Register(viewModel);
            // The request holds the first country code joined to the number: +39 plus 021234567.
            Assert.Equal((email, "+39021234567"), (viewModel.RequestModel.Email, viewModel.RequestModel.Phone));
            Assert.True(await Login(email, "1357"), TestRun.Shown);
        }

        [Fact]
        public async Task ForgotPinMailsANewPinThatLogsIn()
        {
            var email = await Register(new RegisterViewModel());
            Assert.True(await TestRun.Within(new ForgotViewModel().ResetPin(email).ToTask()), TestRun.Shown);
            // MailedPin reads the new PIN sent to that email.
            Assert.True(await Login(email, await TestRun.MailedPin(email)), TestRun.Shown);
        }

        [Fact]
        public async Task TrucksAreAddedRemovedAndTheOfflineQueueReplayed()
        {
            var trucks = await LoginWithTruck("CR-00001");
            Assert.True(await TestRun.Within(trucks.AddTruck(new TruckModel { Code = "CR-00002", CoverName = "CR-00002" })));
            // Index 0 is CR-00001, so only CR-00002 remains.
            Assert.True(await TestRun.Within(trucks.RemoveTruck(0)));
            Assert.Equal(new[] { "CR-00002" }, trucks.Data.Trucks.Select(t => t.Code));

            // Refused without the token, the new truck waits in the offline queue.
            var token = AppService.Token;
            // The add still reports success, but the server refuses it, so the truck goes into
            // AddList.
            AppService.Token = null;
            Assert.True(await TestRun.Within(trucks.AddTruck(new TruckModel { Code = "CR-00003", CoverName = "CR-00003" })));
            // The token is restored before the replay so the queued add can succeed.
            AppService.Token = token;
            Assert.Single(trucks.Data.AddList);
            trucks.Update();
            // The replayed add reloads the list from the server before it leaves the queue.
            await TestRun.Until(() => trucks.Data.AddList.Count == 0, "the queue replayed");
            // The replayed truck is added after the one already there.
            Assert.Equal(new[] { "CR-00002", "CR-00003" }, trucks.Data.Trucks.Select(t => t.Code));
        }

        [Fact]
        public async Task ActionCountsAreSentAndMakeTheStatistics()
        {
            var trucks = await LoginWithTruck("CR-10001");
            // The statistics and the actions below refer to this selected truck.
            TruckViewModel.SelectedTruck = trucks.Data.Trucks.Single();
            // Sends 3 openings and 2 closings.
            await TestRun.Within(ActionsManager.AddOpenCloseActions(3, 2));
            // The cover counts from its start: only the two new openings are sent.
            await TestRun.Within(ActionsManager.AddOpenCloseActions(5, 2));

            var viewModel = new ActionsViewModel { Type = ActionsType.Month };
            Assert.True(await TestRun.Within(viewModel.GetActionsModel()), TestRun.Shown);
            // There are 3 + 2 = 5 openings and 2 closings, so the total is 7.
            Assert.Equal((7, 5, 2), (viewModel.Total, viewModel.TotalOpen, viewModel.TotalClose));
            // The graph items add up to the same total of 7.
            Assert.Equal(7, viewModel.GraphData.Items.Sum(item => item.Value));
        }
    }
}
