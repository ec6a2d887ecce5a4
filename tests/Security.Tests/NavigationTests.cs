/*
 * Walks the screens hosted in frmMain after a login made straight through LoginController,
 * checking each step against the fixture's data: two organisations, the units of the second, the
 * people of its first unit, and the way back. Every screen change is read from the first control
 * of frmMain's content panel.
 */
using DevExpress.XtraBars.Docking2010;
using DevExpress.XtraEditors;
using Xunit;
using zenriRix.CombAPI;
using zenriRix.CombAPI.Helpers;
using zenriRix.SoldeNia;

namespace Security.Tests
{
    /// <summary>
    /// After login: organisations, their units, a unit's people, and back (frmOrganisations,
    /// frmPeople hosted in frmMain).
    /// </summary>
    public class NavigationTests : IClassFixture<WebServiceFixture>
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test logs in again and stores the
        /// token and user id that the screens need.
        /// </summary>
        public NavigationTests(WebServiceFixture server)
        {
            LibData.ServerURL = server.Url;
            var login = LoginController.Login("demo", "demo123", "SoldeNia");
            AppData.Token = login.Token;
            AppData.UserID = login.UserID;
        }

        [Fact]
        public void ChoosingAUnitListsItsPeopleAndBackReturnsToTheOrganisations()
        {
            using (var main = new frmMain())
            {
                var content = Ui.Field<PanelControl>(main, "pnlContent");
                frmMain.ShowHomeScreen();
                var organisations = (frmOrganisations)content.Controls[0];
                Assert.Equal(2, Ui.Field<ListBoxControl>(organisations, "lstOrganisations").Items.Count);

                Ui.Field<ListBoxControl>(organisations, "lstOrganisations").SelectedIndex = 1;
                var units = Ui.Field<ListBoxControl>(organisations, "lstUnits");
                Assert.Equal("RF-101 - Riverside Mall", units.Items[0]);

                // Choosing a unit sets AppData.currentUnit and replaces the content panel's screen
                // with frmPeople.
                units.SelectedIndex = 0;
                Assert.Equal(21, AppData.currentUnit.UnitID);
                var people = Assert.IsType<frmPeople>(content.Controls[0]);
                Assert.Equal(2, Ui.Field<ListBoxControl>(people, "lstPeople").Items.Count);

                var back = Ui.Field<WindowsUIButtonPanel>(people, "windowsUIButtonPanel1");
                Ui.Click(back.Controls[0]);
                Assert.IsType<frmOrganisations>(content.Controls[0]);
            }
        }
    }
}
