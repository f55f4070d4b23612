/*
 * Tests the pump side's web calls against the local server through the TestRun helpers, including
 * one where a proxy returns an error page. The web collection shares this class's run with the
 * truck tests, so they never run at the same time. xUnit makes a new instance for each test, so
 * the constructor clears TestRun.Seen before every test.
 */
using System;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using CORE.Helpers;
using CORE.Services;
using CORE.Services.Dto;
using CORE.ViewModels;
using Xunit;

namespace Web.Tests
{
    /// <summary>
    /// The pump app's web call that no screen makes (the user's online PIN change), against the local server, and
    /// an error page in place of its answer.
    /// </summary>
    [Collection("web")]
    public class PumpWebTests
    {
        readonly UserManager _users = new UserManager();

        public PumpWebTests()
        {
            TestRun.Seen.Clear();
        }

        /// <summary>
        /// Logs in without remembering the user; Within wraps the call.
        /// </summary>
        Task<bool> Login(string email, string pin) => TestRun.Within(_users.TryLogin(email, pin, false));

        static async Task<string> NewUser(string pin)
        {
            // A fresh email for each call, so every new user is distinct.
            var email = TestRun.NewEmail();
            var user = new RegisterDto { email = email, name = "Tester", pin = pin, company_name = "Tests", nation = "Italy" };
            // The wrapped register call must yield a result for the user to count as created.
            Assert.NotNull(await TestRun.Within(AppViewModel.Wrap(NetUtils.Service.Register(user))));
            return email;
        }

        [Fact]
        public async Task AnErrorPageInsteadOfTheServersAnswerEndsTheCallWithAnError()
        {
            // a proxy in front of the server answers the login with an HTML page
            var url = "http://127.0.0.1:" + TestRun.FreePort();
            // The listener answers a single request with a 502 and an HTML body, then stops
            // serving.
            using var proxy = new HttpListener();
            proxy.Prefixes.Add(url + "/");
            proxy.Start();
            _ = Task.Run(async () =>
            {
                var context = await proxy.GetContextAsync();
                // Reads the whole request body before answering.
                await context.Request.InputStream.CopyToAsync(System.IO.Stream.Null);
                context.Response.StatusCode = 502;
                context.Response.ContentType = "text/html";
                await context.Response.OutputStream.WriteAsync(Encoding.UTF8.GetBytes("<html><body>Bad gateway</body></html>"));
                context.Response.Close();
            });
            CORE.Service service;
            // The service is built while the variable points at the proxy, and the finally
            // restores the local server's address for every later service.
            Environment.SetEnvironmentVariable("APP_SERVER_URL", url);
            try { service = new CORE.Service(); }
            finally { Environment.SetEnvironmentVariable("APP_SERVER_URL", TestRun.Url); }

            // The login yields null, and the error is shown to the user.
            Assert.Null(await TestRun.Within(AppViewModel.Wrap(service.Login("1234", "someone@example.com"))));
            await TestRun.Until(() => TestRun.Shown.Contains("error: "), "the error shown");
        }

        [Fact]
        public async Task UserChangesThePinOnline()
        {
            // Registers with one PIN, changes it online, then checks that the new PIN logs in.
            var email = await NewUser("4321");
            Assert.True(await Login(email, "4321"), TestRun.Shown);
            Assert.True(await TestRun.Within(UserViewModel.TryChangePin("4321", "8642", "8642")), TestRun.Shown);
            Assert.True(await Login(email, "8642"), TestRun.Shown);
        }
    }
}
