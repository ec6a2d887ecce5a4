/*
 * Drives the login dialog end to end against the shared web service fixture and a recording
 * server. Refused logins must leave the dialog open with one error message, and an accepted one
 * must fill the session fields. A salt returned by one login must turn the next password into its
 * bcrypt hash. Each test points LibData.ServerURL at its own server first, because the login call
 * reads that static on every request.
 */
using System;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using Newtonsoft.Json.Linq;
using Xunit;
using zenriRix.CombAPI.Helpers;
using zenriRix.SoldeNia;
using zenriRix.SoldeNia.Helpers;

namespace Security.Tests
{
    /// <summary>
    /// The login dialog (frmLogin) as its user drives it.
    /// </summary>
    public class LoginTests : IClassFixture<WebServiceFixture>
    {
        private readonly WebServiceFixture server;

        public LoginTests(WebServiceFixture server)
        {
            this.server = server;
        }

        /// <summary>
        /// Fills both fields on a fresh form and clicks Log in. DialogResult stays None unless the
        /// click accepted the login, and the form is disposed once that result is read.
        /// </summary>
        private static DialogResult LogIn(string username, string password)
        {
            using (var form = new frmLogin())
            {
                form.Show();
                Ui.Field<TextEdit>(form, "txtUsername").Text = username;
                Ui.Field<TextEdit>(form, "txtPassword").Text = password;
                Ui.AnswerDialogs();
                Ui.Field<SimpleButton>(form, "btnLogin").PerformClick();
                return form.DialogResult;
            }
        }

        [Fact]
        public void RefusedLoginSaysSoAndAcceptedLoginKeepsTheUser()
        {
            LibData.ServerURL = server.Url;

            Assert.Equal(DialogResult.None, LogIn("demo", "wrong"));
            Assert.Equal(new[] { "Invalid login details." }, Ui.Dialogs);
            // An empty password is refused in frmLogin before any request goes out, yet it must
            // show the same message as a wrong one.
            Assert.Equal(DialogResult.None, LogIn("demo", ""));
            Assert.Equal(new[] { "Invalid login details." }, Ui.Dialogs);

            Assert.Equal(DialogResult.OK, LogIn("demo", "demo123"));
            Assert.Empty(Ui.Dialogs);
            Assert.False(string.IsNullOrEmpty(AppData.Token));
            Assert.False(string.IsNullOrEmpty(AppData.CurrentUser));
            Assert.False(string.IsNullOrEmpty(AppData.CurrentCompany));
            Assert.False(string.IsNullOrEmpty(AppData.CurrentRole));
        }

        [Fact]
        public void SaltStoredByOneLoginHashesTheNextPassword()
        {
            const string salt = "$2a$10$abcdefghijklmnopqrstuu";
            using (var recorder = new RecordingServer("{\"Token\":\"t\",\"UserID\":7,\"UserSalt\":\"" + salt + "\"}"))
            {
                LibData.ServerURL = recorder.Url;
                // A fresh username on each run means no salt is stored for it yet, so the first
                // login must send the password as typed.
                var username = "user" + Guid.NewGuid().ToString("N");

                Assert.Equal(DialogResult.OK, LogIn(username, "secret"));
                Assert.Equal(DialogResult.OK, LogIn(username, "secret"));

                // Bodies[0] is the first request, sent in plain. Bodies[1] must carry the hash of
                // the same password made with the salt that the first response returned.
                Assert.Equal("secret", (string)JObject.Parse(recorder.Bodies[0])["password"]);
                Assert.Equal(BCrypt.Net.BCrypt.HashPassword("secret", salt), (string)JObject.Parse(recorder.Bodies[1])["password"]);
                Assert.Equal(username, (string)JObject.Parse(recorder.Bodies[1])["username"]);
            }
        }

        [Fact]
        public void FirstTimePasswordCannotBeWorkedOutFromTheUsernameAndDate()
        {
            var password = LoginHelper.GenerateFirstTimeLogin("demo");
            Assert.NotEqual(password, LoginHelper.GenerateFirstTimeLogin("demo"));
            Assert.DoesNotContain(DateTime.Today.ToString("yyyyMMdd"), password);
        }
    }
}
