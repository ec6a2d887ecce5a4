/*
 * Login dialog: Log in sends the trimmed user name and the password through LoginController. On
 * success it copies the returned token, user, company and role into AppData and closes with OK. A
 * refusal shows the invalid-login message and leaves the dialog open. Enter presses Log in, and
 * Escape closes with Cancel.
 */
using System;
using System.ComponentModel;
using System.Configuration;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using Newtonsoft.Json;
using zenriRix.CombAPI;
using zenriRix.CombAPI.LoginModels;
using zenriRix.MessageTypes;
using zenriRix.SoldeNia.Helpers;

namespace zenriRix.SoldeNia
{
    /// <summary>
    /// Logs the user in to the web service. The password goes out as its bcrypt hash once this
    /// machine holds the user's salt from an earlier login, else as typed.
    /// </summary>
    public class frmLogin : XtraForm
    {
        public frmLogin()
        {
            InitializeComponent();
        }

        private UserLoginResponse Login(string username, string password)
        {
            // Empty input returns null without any request, so the caller treats it as a refused
            // login.
            if (username.Length == 0 || password.Length == 0) return null;

            // LastOrDefault takes the latest stored entry for this user name. With no store at all
            // the result is null, and the password goes out as typed.
            var stored = LocalStorageHelper.DecryptAndReadLocalLoginCredentials()?.LastOrDefault(c => c.Username == username);
            var login = LoginController.Login(username, stored != null ? LoginHelper.HashPassword(password, stored.Salt) : password, ConfigurationManager.AppSettings["ThirdPartyCode"]);

            // The salt is kept after the first accepted login, so later logins send the hash.
            if (login != null && stored == null && !string.IsNullOrEmpty(login.UserSalt))
                LocalStorageHelper.EncryptAndWriteData(JsonConvert.SerializeObject(new LocalLoginStore() { Username = username, Salt = login.UserSalt }));
            return login;
        }

        private void btnLogin_Click(object sender, EventArgs e)
        {
            try
            {
                var login = Login(txtUsername.Text.Trim(), txtPassword.Text);
                // DialogResult is left at None here, so the dialog stays open for another try.
                if (login == null)
                {
                    MessageHelper.Show(MessageType.UserErrorInvalidLogin);
                    return;
                }
                AppData.Token = login.Token;
                AppData.UserID = login.UserID;
                AppData.CurrentUser = login.CurrentUser;
                AppData.CurrentCompany = login.OrgName;
                AppData.CurrentRole = login.UserRole;
                // Setting DialogResult to OK is what closes the modal dialog, and this happens
                // only after AppData holds the new session.
                DialogResult = DialogResult.OK;
            }
            catch (Exception ex)
            {
                // Exceptions, such as those from reading or writing the local store, are shown and
                // do not close the dialog.
                MessageHelper.Show(ex);
            }
        }

        #region Designer
        private IContainer components = null;
        private LabelControl lblUsername;
        private LabelControl lblPassword;
        private TextEdit txtUsername;
        private TextEdit txtPassword;
        private SimpleButton btnLogin;
        private SimpleButton btnCancel;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null) components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.lblUsername = new LabelControl();
            this.lblPassword = new LabelControl();
            this.txtUsername = new TextEdit();
            this.txtPassword = new TextEdit();
            this.btnLogin = new SimpleButton();
            this.btnCancel = new SimpleButton();
            this.SuspendLayout();
            // 
            // lblUsername
            // 
            this.lblUsername.Location = new Point(20, 23);
            this.lblUsername.Name = "lblUsername";
            this.lblUsername.Size = new Size(80, 13);
            this.lblUsername.TabIndex = 0;
            this.lblUsername.Text = "Username:";
            // 
            // txtUsername
            // 
            this.txtUsername.Location = new Point(105, 20);
            this.txtUsername.Name = "txtUsername";
            this.txtUsername.Size = new Size(200, 20);
            this.txtUsername.TabIndex = 1;
            // 
            // lblPassword
            // 
            this.lblPassword.Location = new Point(20, 53);
            this.lblPassword.Name = "lblPassword";
            this.lblPassword.Size = new Size(80, 13);
            this.lblPassword.TabIndex = 2;
            this.lblPassword.Text = "Password:";
            // 
            // txtPassword
            // 
            this.txtPassword.Location = new Point(105, 50);
            this.txtPassword.Name = "txtPassword";
            this.txtPassword.Properties.PasswordChar = '*';
            this.txtPassword.Size = new Size(200, 20);
            this.txtPassword.TabIndex = 3;
            // 
            // btnLogin
            // 
            this.btnLogin.Location = new Point(130, 88);
            this.btnLogin.Name = "btnLogin";
            this.btnLogin.Size = new Size(85, 27);
            this.btnLogin.TabIndex = 4;
            this.btnLogin.Text = "&Log in";
            this.btnLogin.Click += new EventHandler(this.btnLogin_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new Point(220, 88);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(85, 27);
            this.btnCancel.TabIndex = 5;
            this.btnCancel.Text = "&Cancel";
            // 
            // frmLogin
            // 
            this.AcceptButton = this.btnLogin;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(325, 135);
            this.Controls.Add(this.lblUsername);
            this.Controls.Add(this.txtUsername);
            this.Controls.Add(this.lblPassword);
            this.Controls.Add(this.txtPassword);
            this.Controls.Add(this.btnLogin);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmLogin";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Log in";
            this.ResumeLayout(false);
        }
        #endregion
    }
}
