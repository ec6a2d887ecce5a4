/*
 * Runs the main shell window that appears after a successful login and hosts one child form at a
 * time in a content panel. Static navigation helpers reach that panel through applicationInstance,
 * closing or hiding whatever is hosted before they dock the next form. Two background workers
 * track connectivity: one checks the internet once a minute forever, and each good result starts a
 * one-shot server check. Their results reach the status images through property setters that
 * marshal onto the UI thread with InvokeEx. A splash manager supplies the wait form shown while
 * the first screen loads.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraSplashScreen;
using zenriRix.SoldeNia.Helpers;
using zenriRix.SoldeNia.Properties;

namespace zenriRix.SoldeNia
{
    /// <summary>
    /// Failures in painting, the wait form, navigation and the connectivity checks are caught and
    /// dropped, so the UI keeps its previous state instead of showing an error.
    /// </summary>
    public class frmMain : XtraForm
    {
        /// <summary>
        /// The getter returns the cached field, not the label text, so it reads the same from any
        /// thread.
        /// </summary>
        public string CurrentUser
        {
            get => currentUser;
            set
            {
                currentUser = value;
                // Setters may be called from worker threads, so the label is updated through
                // InvokeEx.
                this.InvokeEx(f => f.lblCurrentUser.Text = currentUser);
            }
        }
        /// <summary>
        /// Follows the same pattern as CurrentUser, writing to lblCompany.
        /// </summary>
        public string CurrentCompany
        {
            get => currentCompany;
            set
            {
                currentCompany = value;
                this.InvokeEx(f => f.lblCompany.Text = currentCompany);
            }
        }
        public string CurrentRole
        {
            get => currentRole;
            set
            {
                currentRole = value;
                this.InvokeEx(f => f.lblRole.Text = currentRole);
            }
        }

        #region Server and connectivity indicators
        /// <summary>
        /// The internet worker sets this once a minute, even when the value has not changed, so the
        /// image is reassigned on every check.
        /// </summary>
        public bool InternetConnectionOkay
        {
            get => internetConnectionOkay;
            set
            {
                try
                {
                    internetConnectionOkay = value;
                    if (internetConnectionOkay)
                    {
                        this.InvokeEx(f => f.peStatusInternet.Image = Resources.Status_internet_online);
                        // A good internet check starts one server check. IsBusy stops
                        // RunWorkerAsync from being called on a running worker, which would throw.
                        // The server state therefore refreshes only after a good internet check,
                        // so at most once a minute.
                        if (!bwCheckServerConnection.IsBusy) bwCheckServerConnection.RunWorkerAsync();
                    }
                    else
                    {
                        this.InvokeEx(f => f.peStatusInternet.Image = Resources.Status_internet_offline);
                    }
                }
                catch (Exception)
                {
                }
            }
        }
        /// <summary>
        /// Only the server worker sets this, and that worker starts only after a good internet
        /// check. While the internet is offline the server image therefore keeps its last state.
        /// </summary>
        public bool ServerConnectionOkay
        {
            get => serverConnectionOkay;
            set
            {
                try
                {
                    serverConnectionOkay = value;
                    if (serverConnectionOkay) this.InvokeEx(f => f.peStatusServer.Image = Resources.Status_server_online);
                    else this.InvokeEx(f => f.peStatusServer.Image = Resources.Status_server_offline);
                }
                catch (Exception)
                {
                }
            }
        }
        /// <summary>
        /// The internet worker loops without end, while the server worker does one check per
        /// RunWorkerAsync call.
        /// </summary>
        private readonly BackgroundWorker bwCheckInternetConnection = new BackgroundWorker();
        private readonly BackgroundWorker bwCheckServerConnection = new BackgroundWorker();
        /// <summary>
        /// Both start false, which matches the offline images assigned in InitializeComponent.
        /// </summary>
        private bool internetConnectionOkay;
        private bool serverConnectionOkay;
        #endregion
        #region User and org metadata
        /// <summary>
        /// These stay empty until login, and the labels show the designer text "N/A" until the
        /// setters run.
        /// </summary>
        private string currentUser = "";
        private string currentCompany = "";
        private string currentRole = "";
        #endregion
        public frmMain()
        {
            InitializeComponent();
            // The static navigation helpers reach the panel only through this field, so they act
            // on the latest frmMain created.
            applicationInstance = this;
            
        }

        #region UIUX
        internal void PaintGradient(object sender, PaintEventArgs e)
        {
            try
            {
                var control = (Control)sender;
                control.BackColor = Color.White;
                // The two colours given here are replaced by InterpolationColors below, so only
                // the angle and the rectangle take effect.
                var linGrBrush = new System.Drawing.Drawing2D.LinearGradientBrush(control.ClientRectangle, AppData.AppMain, Color.White, 180f);
                // The ColorBlend arrays are replaced here. Colors and Positions must have equal
                // length, starting at 0 and ending at 1. Both edges get AppMain, and 0.3 to 0.6 of
                // the width gets appTransparent.
                var colBlend = new System.Drawing.Drawing2D.ColorBlend(3)
                {
                    Colors = new[] { AppData.AppMain, AppData.appTransparent, AppData.appTransparent, AppData.AppMain },
                    Positions = new[] { 0f, 0.3f, 0.6f, 1.0f }
                };
                linGrBrush.InterpolationColors = colBlend;
                e.Graphics.FillRectangle(linGrBrush, control.ClientRectangle);
                linGrBrush.Dispose();
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Pairs with CloseWaitForm, and the visibility check makes a second call while the form is
        /// open do nothing.
        /// </summary>
        internal void ShowWaitForm(string title, string description)
        {
            try
            {
                // The caption and description are set only when a new wait form is shown. A wait
                // form that is already open keeps its old text.
                if (splashPool.IsSplashFormVisible == false)
                {
                    splashPool.ShowWaitForm();
                    splashPool.SetWaitFormCaption(title);
                    splashPool.SetWaitFormDescription(description);
                }
            }
            catch (Exception)
            {
            }
        }
        internal void CloseWaitForm()
        {
            try
            {
                // The designer sets ClosingDelay to 500 ms, so the wait form lingers briefly after
                // this call.
                if (splashPool.IsSplashFormVisible == true) splashPool.CloseWaitForm();
            }
            catch (Exception)
            {
            }
        }
        #endregion
        #region Connectivity methods
        /// <summary>
        /// Blocks the calling thread for the whole request, so it is only called from the internet
        /// worker. It returns true once the response stream opens and disposes the stream without
        /// reading it.
        /// </summary>
        public static bool CheckInternetConnection()
        {
            try
            {
                using (var client = new WebClient())
                {
                    // Any failure, such as DNS, timeout or HTTP error, is reported as offline.
                    using (client.OpenRead("http://www.google.com"))
                    {
                        return true;
                    }
                }
            }
            catch
            {
                return false;
            }
        }
        #endregion
        #region Navigation methods

        private static void CloseAllOpenForms()
        {
            try
            {
                var n = 0;
                // This is the live collection, so Count drops as each hosted form closes.
                var controls = applicationInstance.pnlContent.Controls;
                var i = 0;
                // At most five passes run, whatever the panel holds. Closing a hosted form removes
                // it from the panel, so index i stays put and the next form moves into it. frmHome
                // is kept hidden rather than closed, and i moves to 1 so later passes read past
                // it.
                for (var j = 0; n < controls.Count && j < 5; j++)
                {
                    // A non-form control at index i is skipped without moving i, so it uses up
                    // passes until the limit of five.
                    if (!(controls[i] is Form form)) continue;
                    // Trace for the panel [frmA, frmHome]: pass 0 closes frmA and frmHome moves to
                    // 0. Pass 1 hides frmHome and sets i=1 and n=1. Pass 2 stops because n equals
                    // Count (1).
                    if (form is frmHome)
                    {
                        // When frmHome is the only control left, it is returned early and stays
                        // visible.
                        if (controls.Count == 1) return;
                        form.Visible = false;
                        i = 1;
                        n++;
                    }
                    else form.Close();
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Every child form is loaded this way. When the early return is taken, the passed instance
        /// is neither added nor shown.
        /// </summary>
        internal static void LoadForm(Form form)
        {
            try
            {
                CloseAllOpenForms();
                // Adds nothing when the first remaining control, such as a hidden frmHome, already
                // has the requested form's type.
                if (applicationInstance.pnlContent.Controls.Count > 0 && applicationInstance.pnlContent.Controls[0].GetType() == form.GetType()) return;
                // A top-level Form cannot be added as a child control, so this must precede the
                // Add.
                form.TopLevel = false;
                applicationInstance.pnlContent.Controls.Add(form);
                form.Dock = DockStyle.Fill;
                // BringToFront moves the form to index 0 of the panel's controls, which is the
                // index CloseAllOpenForms and the type check above read first.
                form.BringToFront();
                form.Show();
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Loads a fresh frmOrganisations, the same screen shown right after login.
        /// </summary>
        internal static void ShowHomeScreen()
        {
            LoadForm(new frmOrganisations());
        }
        #endregion

        /// <summary>
        /// The designer wires this to peLogo.Paint.
        /// </summary>
        private void peLogo_Paint(object sender, PaintEventArgs e)
        {
            PaintGradient(sender, e);
        }
        private void frmMain_Load(object sender, EventArgs e)
        {
            // The main window stays hidden until login succeeds. A cancelled or failed login exits
            // the application.
            Visible = false;
            var frmLogin = new frmLogin();
            // ShowDialog blocks here until the login form closes, and AppData is read only after
            // it returns OK.
            if (frmLogin.ShowDialog() == DialogResult.OK)
            {
                CurrentUser = AppData.CurrentUser;
                CurrentCompany = AppData.CurrentCompany;
                CurrentRole = AppData.CurrentRole;
                lblVersion.Text = $"v{Application.ProductVersion}";
                // Assigns the same instance the constructor already stored.
                applicationInstance = this;
                // Handlers are attached here, so neither worker can run before login. Load runs
                // once, so they are attached once.
                bwCheckServerConnection.DoWork += bwCheckServerConnection_DoWork;
                bwCheckInternetConnection.DoWork += bwCheckInternetConnection_DoWork;
                if (!bwCheckInternetConnection.IsBusy) bwCheckInternetConnection.RunWorkerAsync();
                // LoadForm runs synchronously on the UI thread, so the wait form covers its whole
                // duration.
                ShowWaitForm("Fetching organisations...", "Please wait a moment while we load the data you're looking for.");
                LoadForm(new frmOrganisations());
                CloseWaitForm();
                Visible = true;
            }
            else
            {
                Application.Exit();
            }

        }
        /// <summary>
        /// Runs on a worker thread, and each assignment to InternetConnectionOkay marshals its
        /// image change through InvokeEx.
        /// </summary>
        private void bwCheckInternetConnection_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                while (true)
                {
                    InternetConnectionOkay = CheckInternetConnection();
                    // 60000 ms gives one internet check per minute. The loop never exits, so this
                    // worker never completes.
                    Thread.Sleep(60000);
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Runs once per start. If APIHelper throws, ServerConnectionOkay keeps its previous value.
        /// </summary>
        private void bwCheckServerConnection_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                ServerConnectionOkay = APIHelper.CheckServerConnectivity();
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Set by the constructor and again after login, then read by every static navigation
        /// helper.
        /// </summary>
        internal static frmMain applicationInstance;

        #region Designer
        private IContainer components = null;
        private PictureEdit peLogo;
        private PanelControl pnlNav;
        private LabelControl lblRole;
        private LabelControl labelControl4;
        private LabelControl lblCompany;
        private LabelControl lblCurrentUser;
        private LabelControl labelControl2;
        private LabelControl labelControl1;
        private LabelControl labelControl5;
        private LabelControl lblVersion;
        private PictureEdit peStatusServer;
        private PictureEdit peStatusInternet;
        private SplashScreenManager splashPool;
        private PanelControl pnlContent;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null) components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Controls are added as pnlContent, pnlNav, then peLogo. Docking is laid out in reverse of
        /// that order, so the logo takes the top, the nav panel the left, and the content panel
        /// fills what remains.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new ComponentResourceManager(typeof(frmMain));
            this.pnlNav = new PanelControl();
            this.lblRole = new LabelControl();
            this.labelControl4 = new LabelControl();
            this.lblCompany = new LabelControl();
            this.lblCurrentUser = new LabelControl();
            this.labelControl2 = new LabelControl();
            this.labelControl1 = new LabelControl();
            this.labelControl5 = new LabelControl();
            this.lblVersion = new LabelControl();
            this.peStatusServer = new PictureEdit();
            this.peStatusInternet = new PictureEdit();
            this.peLogo = new PictureEdit();
            this.splashPool = new SplashScreenManager(this, typeof(WaitForm1), true, true);
            this.pnlContent = new PanelControl();
            ((ISupportInitialize)this.pnlNav).BeginInit();
            this.pnlNav.SuspendLayout();
            ((ISupportInitialize)this.peStatusServer.Properties).BeginInit();
            ((ISupportInitialize)this.peStatusInternet.Properties).BeginInit();
            ((ISupportInitialize)this.peLogo.Properties).BeginInit();
            ((ISupportInitialize)this.pnlContent).BeginInit();
            this.SuspendLayout();
            // 
            // pnlNav
            // 
            this.pnlNav.Appearance.BackColor = SystemColors.ControlDarkDark;
            this.pnlNav.Appearance.Options.UseBackColor = true;
            this.pnlNav.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.pnlNav.Controls.Add(this.lblRole);
            this.pnlNav.Controls.Add(this.labelControl4);
            this.pnlNav.Controls.Add(this.lblCompany);
            this.pnlNav.Controls.Add(this.lblCurrentUser);
            this.pnlNav.Controls.Add(this.labelControl2);
            this.pnlNav.Controls.Add(this.labelControl1);
            this.pnlNav.Controls.Add(this.labelControl5);
            this.pnlNav.Controls.Add(this.lblVersion);
            this.pnlNav.Controls.Add(this.peStatusServer);
            this.pnlNav.Controls.Add(this.peStatusInternet);
            this.pnlNav.Dock = DockStyle.Left;
            this.pnlNav.Location = new Point(0, 100);
            this.pnlNav.Name = "pnlNav";
            this.pnlNav.Padding = new Padding(5);
            this.pnlNav.Size = new Size(231, 581);
            this.pnlNav.TabIndex = 8;
            // 
            // lblRole
            // 
            this.lblRole.Appearance.ForeColor = Color.White;
            this.lblRole.Appearance.Options.UseForeColor = true;
            this.lblRole.Location = new Point(80, 513);
            this.lblRole.Name = "lblRole";
            this.lblRole.Size = new Size(18, 13);
            this.lblRole.TabIndex = 9;
            this.lblRole.Text = "N/A";
            // 
            // labelControl4
            // 
            this.labelControl4.Appearance.ForeColor = Color.White;
            this.labelControl4.Appearance.Options.UseForeColor = true;
            this.labelControl4.Location = new Point(27, 513);
            this.labelControl4.Name = "labelControl4";
            this.labelControl4.Size = new Size(47, 13);
            this.labelControl4.TabIndex = 10;
            this.labelControl4.Text = "User role:";
            // 
            // lblCompany
            // 
            this.lblCompany.Appearance.ForeColor = Color.White;
            this.lblCompany.Appearance.Options.UseForeColor = true;
            this.lblCompany.Location = new Point(80, 532);
            this.lblCompany.Name = "lblCompany";
            this.lblCompany.Size = new Size(18, 13);
            this.lblCompany.TabIndex = 8;
            this.lblCompany.Text = "N/A";
            // 
            // lblCurrentUser
            // 
            this.lblCurrentUser.Appearance.ForeColor = Color.White;
            this.lblCurrentUser.Appearance.Options.UseForeColor = true;
            this.lblCurrentUser.Location = new Point(80, 494);
            this.lblCurrentUser.Name = "lblCurrentUser";
            this.lblCurrentUser.Size = new Size(18, 13);
            this.lblCurrentUser.TabIndex = 7;
            this.lblCurrentUser.Text = "N/A";
            // 
            // labelControl2
            // 
            this.labelControl2.Appearance.ForeColor = Color.White;
            this.labelControl2.Appearance.Options.UseForeColor = true;
            this.labelControl2.Location = new Point(25, 532);
            this.labelControl2.Name = "labelControl2";
            this.labelControl2.Size = new Size(49, 13);
            this.labelControl2.TabIndex = 8;
            this.labelControl2.Text = "Company:";
            // 
            // labelControl1
            // 
            this.labelControl1.Appearance.ForeColor = Color.White;
            this.labelControl1.Appearance.Options.UseForeColor = true;
            this.labelControl1.Location = new Point(9, 494);
            this.labelControl1.Name = "labelControl1";
            this.labelControl1.Size = new Size(65, 13);
            this.labelControl1.TabIndex = 7;
            this.labelControl1.Text = "Current user:";
            // 
            // labelControl5
            // 
            this.labelControl5.Appearance.ForeColor = Color.White;
            this.labelControl5.Appearance.Options.UseForeColor = true;
            this.labelControl5.Location = new Point(35, 551);
            this.labelControl5.Name = "labelControl5";
            this.labelControl5.Size = new Size(39, 13);
            this.labelControl5.TabIndex = 1;
            this.labelControl5.Text = "Version:";
            // 
            // lblVersion
            // 
            this.lblVersion.Appearance.ForeColor = Color.White;
            this.lblVersion.Appearance.Options.UseForeColor = true;
            this.lblVersion.Location = new Point(80, 551);
            this.lblVersion.Name = "lblVersion";
            this.lblVersion.Size = new Size(18, 13);
            this.lblVersion.TabIndex = 1;
            this.lblVersion.Text = "N/A";
            // 
            // peStatusServer
            // 
            this.peStatusServer.Cursor = Cursors.Default;
            this.peStatusServer.EditValue = Resources.Status_server_offline;
            this.peStatusServer.Location = new Point(12, 69);
            this.peStatusServer.Name = "peStatusServer";
            this.peStatusServer.Properties.Appearance.BackColor = Color.Transparent;
            this.peStatusServer.Properties.Appearance.Options.UseBackColor = true;
            this.peStatusServer.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.peStatusServer.Properties.ShowCameraMenuItem = DevExpress.XtraEditors.Controls.CameraMenuItemVisibility.Auto;
            this.peStatusServer.Properties.ShowMenu = false;
            this.peStatusServer.Size = new Size(213, 50);
            this.peStatusServer.TabIndex = 0;
            // 
            // peStatusInternet
            // 
            this.peStatusInternet.Cursor = Cursors.Default;
            this.peStatusInternet.EditValue = Resources.Status_internet_offline;
            this.peStatusInternet.Location = new Point(12, 13);
            this.peStatusInternet.Name = "peStatusInternet";
            this.peStatusInternet.Properties.Appearance.BackColor = Color.Transparent;
            this.peStatusInternet.Properties.Appearance.Options.UseBackColor = true;
            this.peStatusInternet.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.peStatusInternet.Properties.ShowCameraMenuItem = DevExpress.XtraEditors.Controls.CameraMenuItemVisibility.Auto;
            this.peStatusInternet.Properties.ShowMenu = false;
            this.peStatusInternet.Size = new Size(213, 50);
            this.peStatusInternet.TabIndex = 0;
            // 
            // peLogo
            // 
            this.peLogo.Cursor = Cursors.Default;
            this.peLogo.Dock = DockStyle.Top;
            this.peLogo.EditValue = Resources.logo_comb;
            this.peLogo.Location = new Point(0, 0);
            this.peLogo.Name = "peLogo";
            this.peLogo.Properties.ShowCameraMenuItem = DevExpress.XtraEditors.Controls.CameraMenuItemVisibility.Auto;
            this.peLogo.Properties.ShowMenu = false;
            this.peLogo.Size = new Size(1264, 100);
            this.peLogo.TabIndex = 0;
            this.peLogo.Paint += new PaintEventHandler(this.peLogo_Paint);
            // 
            // splashPool
            // 
            this.splashPool.ClosingDelay = 500;
            // 
            // pnlContent
            // 
            this.pnlContent.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.pnlContent.Dock = DockStyle.Fill;
            this.pnlContent.Location = new Point(231, 100);
            this.pnlContent.Name = "pnlContent";
            this.pnlContent.Size = new Size(1033, 581);
            this.pnlContent.TabIndex = 9;
            // 
            // frmMain
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(1264, 681);
            this.Controls.Add(this.pnlContent);
            this.Controls.Add(this.pnlNav);
            this.Controls.Add(this.peLogo);
            this.Icon = (Icon)resources.GetObject("$this.Icon");
            this.Name = "frmMain";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Fabrikam Telecom - biometric enrollment app";
            this.Load += new EventHandler(this.frmMain_Load);
            ((ISupportInitialize)this.pnlNav).EndInit();
            this.pnlNav.ResumeLayout(false);
            this.pnlNav.PerformLayout();
            ((ISupportInitialize)this.peStatusServer.Properties).EndInit();
            ((ISupportInitialize)this.peStatusInternet.Properties).EndInit();
            ((ISupportInitialize)this.peLogo.Properties).EndInit();
            ((ISupportInitialize)this.pnlContent).EndInit();
            this.ResumeLayout(false);
        }
        #endregion
    }

    /// <summary>
    /// Holds InvokeEx, which every property setter in frmMain uses so workers can update controls.
    /// </summary>
    public static class ISynchronizeInvokeExtensions
    {
        /// <summary>
        /// Runs the action directly on the owning thread, otherwise synchronously through Invoke.
        /// Any exception, including one thrown by the action, is swallowed.
        /// </summary>
        public static void InvokeEx<T>(this T @this, Action<T> action) where T : ISynchronizeInvoke
        {
            try
            {
                // Invoke waits for the UI thread to run the action, so a worker that calls a
                // setter pauses until the control is updated. The instance is passed as the
                // action's argument so the lambda receives it typed as T.
                if (@this.InvokeRequired) @this.Invoke(action, new object[] { @this });
                else action(@this);
            }
            catch (Exception)
            {
            }
        }
    }
}
