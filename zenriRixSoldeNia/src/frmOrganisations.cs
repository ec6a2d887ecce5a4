/*
 * Shows the signed-in user's organisations and, for the chosen one, its units, then opens the
 * people screen for a chosen unit. The constructor fetches the organisations once, using the
 * shared token and user id. Selecting an organisation fetches its units, and selecting a unit
 * records it in AppData and loads the people form. Both lists are filled in the same order as
 * their backing lists, so a list box index is also an index into the matching field.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using zenriRix.CombAPI;
using zenriRix.CombAPI.OrganisationModels;
using zenriRix.CombAPI.UnitModels;
using zenriRix.MessageTypes;
using zenriRix.SoldeNia.Helpers;

namespace zenriRix.SoldeNia
{
    /// <summary>
    /// The home screen after login: the user's organisations, and the units of the chosen one.
    /// Choosing a unit opens its people.
    /// </summary>
    public class frmOrganisations : frmBase
    {
        private List<OrganisationsResponse> organisations = new List<OrganisationsResponse>();
        private List<UnitsResponse> units = new List<UnitsResponse>();

        public frmOrganisations()
        {
            InitializeComponent();
            Heading = "Organisations";
            Info = "Choose an organisation, then the unit whose people you want to enrol.";

            // A null result is treated as a failed connection: the error is shown and the
            // organisation list stays empty.
            organisations = OrganisationController.GetOrganisationsList(AppData.Token, AppData.UserID);
            if (organisations == null)
            {
                MessageHelper.Show(MessageType.ErrorServerConnectionUnavailable);
                return;
            }
            foreach (var organisation in organisations)
                lstOrganisations.Items.Add(organisation.OrgDescription);
        }

        private void lstOrganisations_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // The old units are cleared before the new fetch, so that an empty selection or a
                // failed fetch leaves no units from the previous organisation on screen.
                lstUnits.Items.Clear();
                // An index of -1 means nothing is selected.
                if (lstOrganisations.SelectedIndex < 0) return;

                units = UnitController.GetUnitsList(organisations[lstOrganisations.SelectedIndex].OrgId, AppData.Token);
                if (units == null)
                {
                    MessageHelper.Show(MessageType.ErrorServerConnectionUnavailable);
                    return;
                }
                foreach (var unit in units)
                    lstUnits.Items.Add(string.Format("{0} - {1}", unit.UnitNumber, unit.UnitDescription));
            }
            catch (Exception ex)
            {
                // Any exception from the fetch is shown to the user rather than leaving the event
                // handler.
                MessageHelper.Show(ex);
            }
        }

        private void lstUnits_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The -1 guard also covers the list being cleared when another organisation is chosen.
            if (lstUnits.SelectedIndex < 0) return;
            // The unit is stored in shared state before the people form is created.
            AppData.currentUnit = units[lstUnits.SelectedIndex];
            frmMain.LoadForm(new frmPeople(AppData.currentUnit));
        }

        #region Designer
        private IContainer components = null;
        private PanelControl panelControl1;
        private GroupControl grpOrganisations;
        private ListBoxControl lstOrganisations;
        private GroupControl grpUnits;
        private ListBoxControl lstUnits;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null) components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Places the organisation and unit groups side by side, at x 0 and x 420, each filled by
        /// its list, and wires both selection handlers.
        /// </summary>
        private void InitializeComponent()
        {
            this.panelControl1 = new PanelControl();
            this.grpOrganisations = new GroupControl();
            this.lstOrganisations = new ListBoxControl();
            this.grpUnits = new GroupControl();
            this.lstUnits = new ListBoxControl();
            ((ISupportInitialize)this.panelControl1).BeginInit();
            this.panelControl1.SuspendLayout();
            ((ISupportInitialize)this.grpOrganisations).BeginInit();
            this.grpOrganisations.SuspendLayout();
            ((ISupportInitialize)this.grpUnits).BeginInit();
            this.grpUnits.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelControl1
            // 
            this.panelControl1.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.panelControl1.Controls.Add(this.grpUnits);
            this.panelControl1.Controls.Add(this.grpOrganisations);
            this.panelControl1.Dock = DockStyle.Fill;
            this.panelControl1.Location = new Point(15, 103);
            this.panelControl1.Name = "panelControl1";
            this.panelControl1.Size = new Size(1034, 478);
            this.panelControl1.TabIndex = 0;
            // 
            // grpOrganisations
            // 
            this.grpOrganisations.Controls.Add(this.lstOrganisations);
            this.grpOrganisations.Location = new Point(0, 0);
            this.grpOrganisations.Name = "grpOrganisations";
            this.grpOrganisations.Padding = new Padding(10);
            this.grpOrganisations.Size = new Size(400, 460);
            this.grpOrganisations.TabIndex = 0;
            this.grpOrganisations.Text = "Organisations";
            // 
            // lstOrganisations
            // 
            this.lstOrganisations.Dock = DockStyle.Fill;
            this.lstOrganisations.IntegralHeight = false;
            this.lstOrganisations.Name = "lstOrganisations";
            this.lstOrganisations.TabIndex = 0;
            this.lstOrganisations.SelectedIndexChanged += new EventHandler(this.lstOrganisations_SelectedIndexChanged);
            // 
            // grpUnits
            // 
            this.grpUnits.Controls.Add(this.lstUnits);
            this.grpUnits.Location = new Point(420, 0);
            this.grpUnits.Name = "grpUnits";
            this.grpUnits.Padding = new Padding(10);
            this.grpUnits.Size = new Size(400, 460);
            this.grpUnits.TabIndex = 1;
            this.grpUnits.Text = "Units";
            // 
            // lstUnits
            // 
            this.lstUnits.Dock = DockStyle.Fill;
            this.lstUnits.IntegralHeight = false;
            this.lstUnits.Name = "lstUnits";
            this.lstUnits.TabIndex = 0;
            this.lstUnits.SelectedIndexChanged += new EventHandler(this.lstUnits_SelectedIndexChanged);
            // 
            // frmOrganisations
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(1064, 596);
            this.Controls.Add(this.panelControl1);
            this.Name = "frmOrganisations";
            this.Text = "frmOrganisations";
            this.Controls.SetChildIndex(this.panelControl1, 0);
            ((ISupportInitialize)this.panelControl1).EndInit();
            this.panelControl1.ResumeLayout(false);
            ((ISupportInitialize)this.grpOrganisations).EndInit();
            this.grpOrganisations.ResumeLayout(false);
            this.grpOrganisations.PerformLayout();
            ((ISupportInitialize)this.grpUnits).EndInit();
            this.grpUnits.ResumeLayout(false);
            this.grpUnits.PerformLayout();
            this.ResumeLayout(false);
        }
        #endregion
    }
}
