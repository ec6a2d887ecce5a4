/*
 * Lists the people of one unit, fetched by its id with the shared token, and shown in list order
 * so that the selected index picks the matching person. Selecting a person creates their
 * fingerprint form. That form is loaded only if this form is still alive, since it may already
 * have been disposed by then. The Back button returns to the home screen.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraBars.Docking2010;
using DevExpress.XtraEditors;
using zenriRix.CombAPI;
using zenriRix.CombAPI.UnitModels;
using zenriRix.CombAPI.UnitPersonModels;
using zenriRix.MessageTypes;
using zenriRix.SoldeNia.Helpers;

namespace zenriRix.SoldeNia
{
    /// <summary>
    /// The people of one unit. Choosing a person opens their fingerprint screen; Back returns to
    /// the organisations.
    /// </summary>
    public class frmPeople : frmBase
    {
        private List<UnitPersonResponse> people = new List<UnitPersonResponse>();

        public frmPeople(UnitsResponse unit)
        {
            InitializeComponent();
            Heading = "People";
            // For example, unit 12 "North" gives "12 - North: choose a person…".
            Info = string.Format("{0} - {1}: choose a person to capture their fingerprints.", unit.UnitNumber, unit.UnitDescription);

            // A null list is reported as a connection failure, and the list box stays empty.
            people = UnitPersonController.GetUnitPersonsList(unit.UnitID, AppData.Token);
            if (people == null)
            {
                MessageHelper.Show(MessageType.ErrorServerConnectionUnavailable);
                return;
            }
            foreach (var person in people)
                lstPeople.Items.Add(string.Format("{0} {1} ({2})", person.firstName, person.lastname, person.idNumber));
        }

        private void lstPeople_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (lstPeople.SelectedIndex < 0) return;
            // The fingerprint form is built before the disposal check, because building it is what
            // can dispose this form.
            var biometrics = new frmBiometrics(people[lstPeople.SelectedIndex]);
            // Without a device the fingerprint screen may already have gone back to the people.
            if (!IsDisposed) frmMain.LoadForm(biometrics);
        }

        private void windowsUIButtonPanel1_ButtonClick(object sender, ButtonEventArgs e)
        {
            // Lower-casing the caption makes the match case-insensitive, so the designer's "Back"
            // button matches "back".
            if ((e.Button as WindowsUIButton).Caption.ToLower() == "back") frmMain.ShowHomeScreen();
        }

        #region Designer
        private IContainer components = null;
        private PanelControl panelControl1;
        private GroupControl grpPeople;
        private ListBoxControl lstPeople;
        private WindowsUIButtonPanel windowsUIButtonPanel1;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null) components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Puts the people list in a 500-wide group and docks a Back button panel along the bottom,
        /// then wires the list and button handlers.
        /// </summary>
        private void InitializeComponent()
        {
            WindowsUIButtonImageOptions windowsUIButtonImageOptions1 = new WindowsUIButtonImageOptions();
            this.panelControl1 = new PanelControl();
            this.grpPeople = new GroupControl();
            this.lstPeople = new ListBoxControl();
            this.windowsUIButtonPanel1 = new WindowsUIButtonPanel();
            ((ISupportInitialize)this.panelControl1).BeginInit();
            this.panelControl1.SuspendLayout();
            ((ISupportInitialize)this.grpPeople).BeginInit();
            this.grpPeople.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelControl1
            // 
            this.panelControl1.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.panelControl1.Controls.Add(this.grpPeople);
            this.panelControl1.Dock = DockStyle.Fill;
            this.panelControl1.Location = new Point(15, 103);
            this.panelControl1.Name = "panelControl1";
            this.panelControl1.Size = new Size(1034, 404);
            this.panelControl1.TabIndex = 0;
            // 
            // grpPeople
            // 
            this.grpPeople.Controls.Add(this.lstPeople);
            this.grpPeople.Location = new Point(0, 0);
            this.grpPeople.Name = "grpPeople";
            this.grpPeople.Padding = new Padding(10);
            this.grpPeople.Size = new Size(500, 390);
            this.grpPeople.TabIndex = 0;
            this.grpPeople.Text = "People";
            // 
            // lstPeople
            // 
            this.lstPeople.Dock = DockStyle.Fill;
            this.lstPeople.IntegralHeight = false;
            this.lstPeople.Name = "lstPeople";
            this.lstPeople.TabIndex = 0;
            this.lstPeople.SelectedIndexChanged += new EventHandler(this.lstPeople_SelectedIndexChanged);
            // 
            // windowsUIButtonPanel1
            // 
            windowsUIButtonImageOptions1.ImageUri.Uri = "Backward;GrayScaled";
            this.windowsUIButtonPanel1.Buttons.AddRange(new DevExpress.XtraEditors.ButtonPanel.IBaseButton[] {
            new WindowsUIButton("Back", true, windowsUIButtonImageOptions1, ButtonStyle.PushButton, "", -1, true, null, true, false, true, null, -1, false),
            new WindowsUISeparator()});
            this.windowsUIButtonPanel1.Dock = DockStyle.Bottom;
            this.windowsUIButtonPanel1.Location = new Point(15, 507);
            this.windowsUIButtonPanel1.Name = "windowsUIButtonPanel1";
            this.windowsUIButtonPanel1.Size = new Size(1034, 74);
            this.windowsUIButtonPanel1.TabIndex = 1;
            this.windowsUIButtonPanel1.UseButtonBackgroundImages = false;
            this.windowsUIButtonPanel1.ButtonClick += new ButtonEventHandler(this.windowsUIButtonPanel1_ButtonClick);
            // 
            // frmPeople
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(1064, 596);
            this.Controls.Add(this.panelControl1);
            this.Controls.Add(this.windowsUIButtonPanel1);
            this.Name = "frmPeople";
            this.Text = "frmPeople";
            this.Controls.SetChildIndex(this.windowsUIButtonPanel1, 0);
            this.Controls.SetChildIndex(this.panelControl1, 0);
            ((ISupportInitialize)this.panelControl1).EndInit();
            this.panelControl1.ResumeLayout(false);
            ((ISupportInitialize)this.grpPeople).EndInit();
            this.grpPeople.ResumeLayout(false);
            this.grpPeople.PerformLayout();
            this.ResumeLayout(false);
        }
        #endregion
    }
}
