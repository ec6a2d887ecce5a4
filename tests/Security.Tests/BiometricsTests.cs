using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraBars.Docking2010;
using DevExpress.XtraEditors;
using Newtonsoft.Json.Linq;
using Xunit;
using zenriRix.CombAPI;
using zenriRix.CombAPI.UnitModels;
using zenriRix.CombAPI.UnitPersonModels;
using zenriRix.SoldeNia;
using zenriRix.SoldeNia.Helpers;

namespace Security.Tests
{
    /// <summary>
    /// The fingerprint screen (frmBiometrics) over the sensor stand-in: each print dropped
    /// into the sensor folder arrives through the device's window message.
    /// </summary>
    public class BiometricsTests : IClassFixture<WebServiceFixture>, IDisposable
    {
        private readonly WebServiceFixture server;
        /// <summary>
        /// xUnit builds a new instance for each test, so every test starts with its own empty
        /// sensor folder.
        /// </summary>
        private readonly string sensor = Scratch.NewFolder();
        private readonly frmMain main;
        private readonly frmBiometrics form;
        private readonly UnitPersonResponse person;
        private int dropped;

        public BiometricsTests(WebServiceFixture server)
        {
            this.server = server;
            Environment.SetEnvironmentVariable("SECUGEN_SENSOR_DIR", sensor);
            Environment.SetEnvironmentVariable("WINSCARD_READERS", "ACS ACR1252 5127 PICC");

            var login = LoginController.Login("demo", "demo123", "SoldeNia");
            AppData.Token = login.Token;
            var organisation = OrganisationController.GetOrganisationsList(login.Token, login.UserID)[0];
            AppData.currentUnit = UnitController.GetUnitsList(organisation.OrgId, login.Token)[0];
            person = UnitPersonController.GetUnitPersonsList(AppData.currentUnit.UnitID, login.Token)[0];

            // The main window is created first because the save test checks that its content panel
            // switches to the people list.
            main = new frmMain();
            form = new frmBiometrics(person);
            form.Show();
            // Clears Dialogs and starts the closer before anything else runs, so a dialog raised
            // while the screen starts up gets answered.
            Ui.AnswerDialogs();
        }

        public void Dispose()
        {
            // Closing the screen closes its device, as leaving the screen does in the program.
            if (!form.IsDisposed) form.Close();
            main.Dispose();
            Environment.SetEnvironmentVariable("SECUGEN_SENSOR_DIR", null);
            Environment.SetEnvironmentVariable("WINSCARD_READERS", null);
        }

        private T Control<T>(string name) => Ui.Field<T>(form, name);

        /// <summary>
        /// The slots' quality bars are named pbcPrint1 and pbcPrint2, and an empty slot shows 0.
        /// </summary>
        private int Score(int slot) => Control<ProgressBarControl>("pbcPrint" + slot).Position;

        /// <summary>
        /// Places a finger on the sensor and waits until the last-scan panel shows it.
        /// </summary>
        private void Drop(string sample)
        {
            var lastScan = Control<PictureEdit>("pbPrintMain");
            var before = lastScan.BackgroundImage;
            // The per-instance counter names the files 001, 002 and so on, keeping the sample's
            // extension, so each drop is a new file that sorts after the ones before.
            File.Copy(sample, Path.Combine(sensor, string.Format("{0:D3}{1}", ++dropped, Path.GetExtension(sample))));
            // A print that leaves BackgroundImage unchanged fails the test when Ui.Until's
            // 20-second default runs out.
            Ui.Until(() => lastScan.BackgroundImage != before);
        }

        private void Save()
        {
            // Looks the Save button up by its text among the panel's child Button controls; Single
            // throws if there is none or more than one.
            Ui.Click(Control<WindowsUIButtonPanel>("windowsUIButtonPanel1").Controls.OfType<Button>().Single(b => b.Text == "Save"));
        }

        [Fact]
        public void CaptureFillsTheWeakerSlotOnlyWhenItBeatsIt()
        {
            Drop(Scratch.SamplePrint("finger_a1.png"));
            Assert.True(Score(1) > 0);
            Assert.Equal(0, Score(2));
            // The score is derived as (metric − 10) × 2 from slot 1's stored minutiae; for
            // example, a metric of 40 gives a bar position of 60.
            Assert.Equal((BiometricsHelper.GetMinutiaeMetrics(Control<byte[]>("m_RegMin1")) - 10) * 2, Score(1));

            var blank = Path.Combine(Scratch.NewFolder(), "blank.pgm");
            // A binary PGM header (P5, 260 wide, 300 high, maximum 255) followed by 78,000 pixels
            // all set to 200: a flat image with no ridges, which must score 0% and enter neither
            // slot.
            File.WriteAllBytes(blank, System.Text.Encoding.ASCII.GetBytes("P5 260 300 255\n").Concat(Enumerable.Repeat((byte)200, 260 * 300)).ToArray());
            int first = Score(1);
            Drop(blank);
            Assert.Equal("Print Quality: 0%", Control<LabelControl>("lblPrint").Text);
            Assert.Equal(first, Score(1));
            Assert.Equal(0, Score(2));

            Drop(Scratch.SamplePrint("finger_a2.png"));
            Assert.Equal(first, Score(1));
            Assert.True(Score(2) > 0);
            Assert.NotNull(Control<PictureEdit>("pbPrint2").Image);
        }

        [Fact]
        public void ClickingASlotFreesIt()
        {
            Drop(Scratch.SamplePrint("finger_a1.png"));
            Ui.Click(Control<PictureEdit>("pbPrint1"));
            Assert.Equal(0, Score(1));
            Assert.Null(Control<PictureEdit>("pbPrint1").Image);
            Assert.Equal("Print Quality - N/A", Control<LabelControl>("lblPrint1").Text);
        }

        [Fact]
        public void SaveNeedsTwoMatchingPrintsThenUploadsThem()
        {
            Drop(Scratch.SamplePrint("finger_a1.png"));
            Save();
            // With one slot filled, Save asks for another print instead of uploading.
            Assert.Equal(new[] { "We need another fingerprint." }, Ui.Dialogs);

            Drop(Scratch.SamplePrint("finger_b1.png"));
            // Restarted to empty Dialogs, so the next assertion sees only the caption raised by
            // the following Save.
            Ui.AnswerDialogs();
            Save();
            Assert.Equal(new[] { "Those fingerprints don't seem to match." }, Ui.Dialogs);

            // The other finger's print is cleared and the second scan of the first finger fills its slot.
            Ui.Click(Control<PictureEdit>("pbPrint2"));
            Drop(Scratch.SamplePrint("finger_a2.png"));
            Ui.AnswerDialogs();
            Save();
            Assert.Equal(new[] { "That's it, fingerprints saved!" }, Ui.Dialogs);
            // After a successful save the main window's content panel holds the people list, and
            // no wait form is left on screen.
            Assert.IsType<frmPeople>(Ui.Field<PanelControl>(main, "pnlContent").Controls[0]);
            Assert.DoesNotContain(Application.OpenForms.OfType<WaitForm1>(), f => f.Visible);

            var stored = JObject.Parse(File.ReadAllText(server.DataFile))["people"].Single(p => (int)p["unitPersonId"] == person.unitPersonId);
            // The template is stored base64-encoded, and the test expects it to decode to 800
            // bytes.
            Assert.Equal(800, Convert.FromBase64String((string)stored["finger1"]).Length);
        }
    }
}
