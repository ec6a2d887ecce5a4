/*
 * Base form for screens shown inside frmMain. It is borderless, with 15-pixel padding and a header
 * panel docked at the top that holds a large heading and a grey line of information. Heading and
 * Info read and write those two labels' text directly, so derived screens set them rather than
 * touching the labels.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace zenriRix.SoldeNia
{
    /// <summary>
    /// Base of the screens hosted in frmMain: a header with a heading and a line of information
    /// above the screen's own controls.
    /// </summary>
    public class frmBase : XtraForm
    {
        public frmBase()
        {
            InitializeComponent();
        }

        public string Heading
        {
            get => lblHeading.Text;
            set => lblHeading.Text = value;
        }

        public string Info
        {
            get => lblInfo.Text;
            set => lblInfo.Text = value;
        }

        #region Designer
        private IContainer components = null;
        private PanelControl pnlHeader;
        private LabelControl lblHeading;
        private LabelControl lblInfo;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null) components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.pnlHeader = new PanelControl();
            this.lblHeading = new LabelControl();
            this.lblInfo = new LabelControl();
            ((ISupportInitialize)this.pnlHeader).BeginInit();
            this.pnlHeader.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlHeader
            // 
            this.pnlHeader.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.pnlHeader.Controls.Add(this.lblInfo);
            this.pnlHeader.Controls.Add(this.lblHeading);
            this.pnlHeader.Dock = DockStyle.Top;
            this.pnlHeader.Location = new Point(15, 15);
            this.pnlHeader.Name = "pnlHeader";
            this.pnlHeader.Size = new Size(1034, 88);
            this.pnlHeader.TabIndex = 0;
            // 
            // lblHeading
            // 
            this.lblHeading.Appearance.Font = new Font("Tahoma", 20F);
            this.lblHeading.Appearance.Options.UseFont = true;
            this.lblHeading.AutoSize = true;
            this.lblHeading.Location = new Point(0, 8);
            this.lblHeading.Name = "lblHeading";
            this.lblHeading.TabIndex = 0;
            // 
            // lblInfo
            // 
            this.lblInfo.Appearance.ForeColor = SystemColors.GrayText;
            this.lblInfo.Appearance.Options.UseForeColor = true;
            this.lblInfo.AutoSize = true;
            this.lblInfo.Location = new Point(2, 56);
            this.lblInfo.Name = "lblInfo";
            this.lblInfo.TabIndex = 1;
            // 
            // frmBase
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(1064, 596);
            this.Controls.Add(this.pnlHeader);
            this.FormBorderStyle = FormBorderStyle.None;
            this.Name = "frmBase";
            this.Padding = new Padding(15);
            this.Text = "frmBase";
            ((ISupportInitialize)this.pnlHeader).EndInit();
            this.pnlHeader.ResumeLayout(false);
            this.pnlHeader.PerformLayout();
            this.ResumeLayout(false);
        }
        #endregion
    }
}
