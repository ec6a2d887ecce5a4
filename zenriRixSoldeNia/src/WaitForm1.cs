/*
 * A DevExpress wait form with a caption label and a description label. SetCaption and
 * SetDescription pass each text to the base wait form and also show it in the matching label.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraWaitForm;

namespace zenriRix.SoldeNia
{
    /// <summary>
    /// The wait form that frmMain's SplashScreenManager shows while data loads or the sensor starts.
    /// </summary>
    public class WaitForm1 : WaitForm
    {
        public WaitForm1()
        {
            InitializeComponent();
        }

        public override void SetCaption(string caption)
        {
            base.SetCaption(caption);
            lblCaption.Text = caption;
        }

        public override void SetDescription(string description)
        {
            base.SetDescription(description);
            lblDescription.Text = description;
        }

        #region Designer
        private IContainer components = null;
        private LabelControl lblCaption;
        private LabelControl lblDescription;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null) components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// The description label does not autosize, so it keeps its fixed 320 by 40 area whatever
        /// the text length.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblCaption = new LabelControl();
            this.lblDescription = new LabelControl();
            this.SuspendLayout();
            // 
            // lblCaption
            // 
            this.lblCaption.Appearance.Font = new Font("Tahoma", 12F);
            this.lblCaption.Appearance.Options.UseFont = true;
            this.lblCaption.Location = new Point(15, 15);
            this.lblCaption.Name = "lblCaption";
            this.lblCaption.Size = new Size(320, 22);
            this.lblCaption.TabIndex = 0;
            this.lblCaption.Text = "Please wait";
            // 
            // lblDescription
            // 
            this.lblDescription.AutoSize = false;
            this.lblDescription.Location = new Point(15, 45);
            this.lblDescription.Name = "lblDescription";
            this.lblDescription.Size = new Size(320, 40);
            this.lblDescription.TabIndex = 1;
            this.lblDescription.Text = "Loading...";
            // 
            // WaitForm1
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(350, 100);
            this.Controls.Add(this.lblCaption);
            this.Controls.Add(this.lblDescription);
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.Name = "WaitForm1";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Please wait";
            this.ResumeLayout(false);
        }
        #endregion
    }
}
