using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;
using zenriRix.CombAPI;
using zenriRix.CombAPI.BiometricModels;
using zenriRix.CombAPI.Helpers;

namespace Security.Tests
{
    /// <summary>
    /// The web service client (zenriRixCombAPI) against the web service stand-in on 127.0.0.1.
    /// </summary>
    public class ApiTests : IClassFixture<WebServiceFixture>
    {
        private readonly WebServiceFixture server;

        public ApiTests(WebServiceFixture server)
        {
            this.server = server;
            // Set again for every test because ABodyWithNoListGivesNull points the static
            // LibData.ServerURL at its own short-lived server, and xUnit fixes no order between
            // tests.
            LibData.ServerURL = server.Url;
        }

        [Fact]
        public void LoginIsAcceptedOrRefused()
        {
            var login = LoginController.Login("demo", "demo123", "SoldeNia");
            Assert.NotNull(login);
            Assert.False(string.IsNullOrEmpty(login.Token));
            Assert.StartsWith("$2", login.UserSalt);

            Assert.Null(LoginController.Login("demo", "wrong", "SoldeNia"));
        }

        [Fact]
        public void ListsComeThroughTheirControllers()
        {
            var login = LoginController.Login("demo", "demo123", "SoldeNia");

            var organisations = OrganisationController.GetOrganisationsList(login.Token, login.UserID);
            Assert.NotEmpty(organisations);
            var units = UnitController.GetUnitsList(organisations[0].OrgId, login.Token);
            Assert.NotEmpty(units);
            var people = UnitPersonController.GetUnitPersonsList(units[0].UnitID, login.Token);
            Assert.NotEmpty(people);
            Assert.All(people, p => Assert.False(string.IsNullOrEmpty(p.lastname)));

            // A refused token comes back as null, not as an empty list.
            Assert.Null(OrganisationController.GetOrganisationsList("not-a-token", login.UserID));
            Assert.Null(UnitController.GetUnitsList(organisations[0].OrgId, "not-a-token"));
            Assert.Null(UnitPersonController.GetUnitPersonsList(units[0].UnitID, "not-a-token"));
        }

        [Fact]
        public void ABodyWithNoListGivesNull()
        {
            using (var noList = new RecordingServer("{\"error\":\"none\"}"))
            {
                LibData.ServerURL = noList.Url;
                // The fixed body has an "error" key and no "data" array, and RecordingServer never
                // checks the token or the ids.
                Assert.Null(OrganisationController.GetOrganisationsList("t", 1));
                Assert.Null(UnitController.GetUnitsList(1, "t"));
                Assert.Null(UnitPersonController.GetUnitPersonsList(1, "t"));
            }
        }

        [Fact]
        public void UploadKeepsTheTemplateWithThePerson()
        {
            // The JSONPath "$..unitPersonId" searches at any depth, so the test takes whichever
            // person comes first in the copied data and needs no fixed id.
            var person = (int)JObject.Parse(File.ReadAllText(server.DataFile)).SelectTokens("$..unitPersonId").First();

            Assert.True(UpdBioData.UploadBiometrics(person, "QUJD", ""));
            Assert.Contains("QUJD", File.ReadAllText(server.DataFile));

            Assert.False(UpdBioData.UploadBiometrics(987654, "QUJD", ""));
        }
    }
}
