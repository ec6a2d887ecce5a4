/*
 * Dialog that shows one MessageType. The window title depends only on whether it is a success
 * message, and the heading and text come from the message. The error-code line stays blank when
 * the message has no code.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using zenriRix.MessageTypes;

namespace zenriRix.SoldeNia
{
    /// <summary>
    /// Shows one catalogue message: its heading, its text, and its error code when it has one.
    /// </summary>
    public class frmMessageBox : XtraForm
    {
        public frmMessageBox(MessageType msgType)
        {
            InitializeComponent();
            Text = msgType.FeedbackType == FeedbackType.SuccessMessage ? "Done" : "Something needs your attention";
            lblHeading.Text = msgType.MessageHeading;
            lblText.Text = msgType.MessageText;
            lblErrorCode.Text = string.IsNullOrEmpty(msgType.ErrorCode) ? "" : string.Format("Error code: {0}", msgType.ErrorCode);
        }

        #region Designer
        private IContainer components = null;
        private LabelControl lblHeading;
        private LabelControl lblText;
        private LabelControl lblErrorCode;
        private SimpleButton btnOK;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null) components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// OK is both the accept and the cancel button, so Enter, Escape and the button all close
        /// the dialog with OK.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblHeading = new LabelControl();
            this.lblText = new LabelControl();
            this.lblErrorCode = new LabelControl();
            this.btnOK = new SimpleButton();
            this.SuspendLayout();
            // 
            // lblHeading
            // 
            this.lblHeading.Appearance.Font = new Font("Tahoma", 12F, FontStyle.Bold);
            this.lblHeading.Appearance.Options.UseFont = true;
            this.lblHeading.AutoSize = false;
            this.lblHeading.Location = new Point(20, 20);
            this.lblHeading.Name = "lblHeading";
            this.lblHeading.Size = new Size(440, 24);
            this.lblHeading.TabIndex = 0;
            // 
            // lblText
            // 
            this.lblText.AutoSize = false;
            this.lblText.Location = new Point(20, 54);
            this.lblText.Name = "lblText";
            this.lblText.Size = new Size(440, 150);
            this.lblText.TabIndex = 1;
            // 
            // lblErrorCode
            // 
            this.lblErrorCode.Appearance.ForeColor = SystemColors.GrayText;
            this.lblErrorCode.Appearance.Options.UseForeColor = true;
            this.lblErrorCode.Location = new Point(20, 218);
            this.lblErrorCode.Name = "lblErrorCode";
            this.lblErrorCode.Size = new Size(300, 16);
            this.lblErrorCode.TabIndex = 2;
            // 
            // btnOK
            // 
            this.btnOK.DialogResult = DialogResult.OK;
            this.btnOK.Location = new Point(375, 212);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new Size(85, 27);
            this.btnOK.TabIndex = 3;
            this.btnOK.Text = "&OK";
            // 
            // frmMessageBox
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.btnOK;
            this.ClientSize = new Size(480, 255);
            this.Controls.Add(this.lblHeading);
            this.Controls.Add(this.lblText);
            this.Controls.Add(this.lblErrorCode);
            this.Controls.Add(this.btnOK);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmMessageBox";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.ResumeLayout(false);
        }
        #endregion
    }
}
