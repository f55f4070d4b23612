/*
 * Starts the app with no session and checks that it opens on the login screen, with every login
 * control present and the login button labelled.
 */
using System.IO;
using Android;
using Xunit;

namespace Droid.Tests
{
    public class StartTests
    {
        [Fact]
        public void TheAppStartsOnTheLoginScreen()
        {
            var screen = Phone.Start(typeof(Resource).Assembly, TextWriter.Null).Screen();

            Assert.StartsWith("== LoginActivity ==", screen);
            foreach (var view in new[] { "txt_email", "txt_pin", "cb_remember_me", "btn_login", "btn_resetpin", "btn_register", "btn_demo" })
                Assert.Contains(view, screen);
            Assert.Contains("btn_login Button \"Log in\"", screen);
        }
    }
}
