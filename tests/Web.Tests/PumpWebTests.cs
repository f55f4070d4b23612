using System.Threading.Tasks;
using CORE.Helpers;
using CORE.Services;
using CORE.Services.Dto;
using CORE.ViewModels;
using Xunit;

namespace Web.Tests
{
    /// <summary>
    /// The pump app's web call that no screen makes (the user's online PIN change), against the local server.
    /// </summary>
    [Collection("web")]
    public class PumpWebTests
    {
        readonly UserManager _users = new UserManager();

        public PumpWebTests()
        {
            TestRun.Seen.Clear();
        }

        Task<bool> Login(string email, string pin) => TestRun.Within(_users.TryLogin(email, pin, false));

        static async Task<string> NewUser(string pin)
        {
            var email = TestRun.NewEmail();
            var user = new RegisterDto { email = email, name = "Tester", pin = pin, company_name = "Tests", nation = "Italy" };
            Assert.NotNull(await TestRun.Within(AppViewModel.Wrap(NetUtils.Service.Register(user))));
            return email;
        }

        [Fact]
        public async Task UserChangesThePinOnline()
        {
            var email = await NewUser("4321");
            Assert.True(await Login(email, "4321"), TestRun.Shown);
            Assert.True(await TestRun.Within(UserViewModel.TryChangePin("4321", "8642", "8642")), TestRun.Shown);
            Assert.True(await Login(email, "8642"), TestRun.Shown);
        }
    }
}
