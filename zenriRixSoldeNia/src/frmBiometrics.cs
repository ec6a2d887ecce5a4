/*
 * Runs a fingerprint enrolment screen. The constructor checks for a reader and subscribes to its
 * capture event. Each capture is scored, shown in the last-scan panel and possibly kept in one of
 * two slots. The slot progress bars hold the stored scores, and m_RegMin1 and m_RegMin2 hold the
 * matching minutiae. Save checks that both slots are filled and that the two buffers match, then
 * uploads a template built from them. Closing the form, or re-initialising it, detaches and
 * releases the device.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraBars.Docking2010;
using zenriRix.CombAPI.BiometricModels;
using zenriRix.CombAPI.UnitPersonModels;
using zenriRix.SoldeNia.Helpers;
using zenriRix.SoldeNia.Properties;
using static meldaRen.SecuCapture;
using zenriRix.MessageTypes;

namespace zenriRix.SoldeNia
{
    /// <summary>
    /// A screen that keeps the two best fingerprint scans by print quality, checks that they match,
    /// then uploads a template built from them.
    /// </summary>
    public class frmBiometrics : frmBase
    {
        #region VARIABLES

        /// <summary>
        /// Replaced by the constructor argument, and its unitPersonId is the key passed to the
        /// upload.
        /// </summary>
        UnitPersonResponse person = new UnitPersonResponse();
        /// <summary>
        /// Null until InitBiometrics runs and null again after DisposeBiometrics. Only
        /// btnCalibrate_Click checks for null. The other users run inside try blocks, so a null
        /// device ends in their catch.
        /// </summary>
        private SecuDevice bioDevice;
        /// <summary>
        /// The stored minutiae for slots 1 and 2. Every copy into them uses the fixed length of
        /// 400.
        /// </summary>
        private readonly byte[] m_RegMin1 = new byte[400];
        private readonly byte[] m_RegMin2 = new byte[400];

        #endregion

        #region CONSTRUCTORS

        /// <summary>
        /// Sets up the controls, then turns off the card reader's RF, then runs PerformInit. All of
        /// this happens in the constructor, so the device prompt and the wait form appear before
        /// the form is shown.
        /// </summary>
        public frmBiometrics(UnitPersonResponse UnitPerson)
        {
            InitializeComponent();
            person = UnitPerson;
            Heading = "Fingerprints";
            Info = "Please place your finger on the fingerprint sensor to capture biometric data.";

            ralveRo2_lib.ralveRo2 cardReader = new ralveRo2_lib.ralveRo2();
            cardReader.RFoff();

            PerformInit();
        }

        #endregion

        #region USERDEFINED

        /// <summary>
        /// Resets the direct children of any of the three groups. grpQualityMain holds no
        /// PictureEdit, so for it only the bars and labels reset. If target is null, for example
        /// when a sender's parent is not a GroupControl, the first access throws and the catch
        /// hides it.
        /// </summary>
        private void ClearPrint(GroupControl target)
        {
            try
            {
                // Zeroing the bars also zeroes the slot's stored score. Nulling the picture raises
                // ImageChanged, which puts the overlay back.
                for (int i = 0; i < target.Controls.Count; i++)
                {
                    // pbPrintMain sits in panelControl1, not in grpQualityMain, so clearing that
                    // group leaves the main scan in place.
                    if (target.Controls[i] is ProgressBarControl)
                    {
                        (target.Controls[i] as ProgressBarControl).Position = 0;
                    }
                    else if (target.Controls[i] is LabelControl)
                    {
                        // Print labels always contain "Print" ("Print Quality - N/A" or "Print
                        // Quality: n%"), and image labels never do. The matching N/A text is
                        // chosen by that.
                        target.Controls[i].Text = target.Controls[i].Text.Contains("Print") ? "Print Quality - N/A" : "Image Quality - N/A";
                    }
                    else if (target.Controls[i] is PictureEdit)
                    {
                        (target.Controls[i] as PictureEdit).Image = null;
                    }
                }
            }
            catch (Exception e) { }
        }

        /// <summary>
        /// Converts the raw scan to a bitmap, scales it to the control's size and swaps it into
        /// Image or BackgroundImage. A raw array shorter than width times height throws in the
        /// loop, and the catch leaves the target unchanged.
        /// </summary>
        private void DrawImage(FingerPrint fPrint, PictureEdit target, bool setAsBackgroundImage)
        {
            // Created before the try, so a zero or negative scan size throws to the caller instead
            // of to this method's catch.
            Bitmap bmp = new Bitmap(fPrint.ImageWidth, fPrint.ImageHeight);
            Bitmap bitmapToSet = new Bitmap(target.Width, target.Height); //creates an image of the picture edit's size for the scanned fingerprint to be drawn onto
            try
            {
                {
                    for (int i = 0; i < bmp.Width; i++)
                    {
                        for (int j = 0; j < bmp.Height; j++)
                        {
                            // The raw image is one gray byte per pixel, row by row. Example: with
                            // width 260, pixel (5, 2) is byte 2 * 260 + 5 = 525.
                            int gray = fPrint.RawImage[j * fPrint.ImageWidth + i];
                            bmp.SetPixel(i, j, Color.FromArgb(gray, gray, gray));
                        }
                    }
                } //draws the raw grayscale pixels of the scan onto a bitmap of the scanned size

                // Stretches to the full control size without keeping the aspect ratio. For
                // example, a 260 by 300 scan drawn into the 86 by 112 slot pictures is scaled
                // differently in each direction.
                using (Graphics graph = Graphics.FromImage(bitmapToSet))
                {
                    graph.DrawImage(bmp, 0, 0, target.Width, target.Height);
                } //scales the scanned print to the size of the picture edit

                // The previous image is disposed only after the new one is assigned, so the
                // control never holds a disposed image.
                Image replaced = setAsBackgroundImage ? target.BackgroundImage : target.Image;
                if (setAsBackgroundImage)
                    target.BackgroundImage = bitmapToSet;
                else
                    target.Image = bitmapToSet;
                if (replaced != null)
                    replaced.Dispose();

                target.Refresh(); //refresh the image edit so the new image is rendered
            }
            catch (Exception e) { }
            finally
            {
                bmp.Dispose();
            }
        }

        /// <summary>
        /// A nonzero return code from InitDevice is shown through getSecuErrorString, and the
        /// capture handler is attached only on success. After a failed init, bioDevice is still set
        /// but no captures reach the form.
        /// </summary>
        private void InitBiometrics()
        {
            try
            {
                int nRetVal = 0;

                bioDevice = SecuDevice.AutoGetDevice();
                nRetVal = bioDevice.InitDevice();
                if (nRetVal != 0)
                    MessageBox.Show(getSecuErrorString(nRetVal));
                else
                    bioDevice.PrintCapturedEvent += new SecuDevice.PrintCapturedDelegate(bioDevice_PrintCapturedEvent);
            }
            catch (Exception e) { MessageBox.Show(e.Message); }
        }

        /// <summary>
        /// Every capture updates the last-scan panel. It is kept in a slot only if it improves on
        /// the weaker stored print.
        /// </summary>
        private void bioDevice_PrintCapturedEvent(FingerPrint fPrint)
        {
            try
            {
                // Clamps to 0..100, the range the progress bars and percentage labels show.
                fPrint.ImageScore = fPrint.ImageScore > 100 ? 100 : fPrint.ImageScore < 0 ? 0 : fPrint.ImageScore;

                int minCt = BiometricsHelper.GetMinutiaeMetrics(fPrint.Minutiae);
                minCt = (minCt - 10) * 2; //fudge to make the print quality reading more rational as the hardware tolerates very poor quality print (ie blur, graffiti)
                // Example: a minutiae count of 35 gives (35 - 10) * 2 = 50. Counts of 10 or less
                // give 0, and 60 or more give 100.
                fPrint.MinutiaeScore = minCt > 100 ? 100 : minCt < 0 ? 0 : minCt;


                // The scan is drawn as the background because the main picture's Image holds the
                // scan-again overlay, which must stay on top.
                DrawImage(fPrint, pbPrintMain, true);

                pbcImage.Position = fPrint.ImageScore;
                lblImage.Text = string.Format("Image Quality: {0}%", fPrint.ImageScore);
                pbcPrint.Position = fPrint.MinutiaeScore;
                lblPrint.Text = string.Format("Print Quality: {0}%", fPrint.MinutiaeScore);

                // Each new capture replaces whichever slot has the lower print score, and only if
                // it beats that score. The progress bar positions double as the stored scores, so
                // resetting a bar to 0 frees that slot.
                if (fPrint.MinutiaeScore > pbcPrint1.Position || fPrint.MinutiaeScore > pbcPrint2.Position) //only update the preview pictureedits if the newly captured print is an improvement on what's already been captured
                {
                    // Ties go to slot 1, so when both slots are empty the first print lands in
                    // slot 1.
                    if (pbcPrint1.Position <= pbcPrint2.Position)
                    {
                        // Assigning to Image raises pbPrint1_ImageChanged, which re-checks the
                        // overlay on the main preview.
                        DrawImage(fPrint, pbPrint1, false);

                        pbcImage1.Position = fPrint.ImageScore;
                        lblImage1.Text = string.Format("Image Quality: {0}%", fPrint.ImageScore);
                        pbcPrint1.Position = fPrint.MinutiaeScore;
                        lblPrint1.Text = string.Format("Print Quality: {0}%", fPrint.MinutiaeScore);

                        // Matching and the template use these buffers, not the pictures. Exactly
                        // 400 bytes are copied, the buffer size.
                        Array.Copy(fPrint.Minutiae, m_RegMin1, 400);
                    }
                    else
                    {
                        // Assigning to Image raises pbPrint2_ImageChanged, which re-checks the
                        // overlay in the same way as slot 1.
                        DrawImage(fPrint, pbPrint2, false);

                        pbcImage2.Position = fPrint.ImageScore;
                        lblImage2.Text = string.Format("Image Quality: {0}%", fPrint.ImageScore);
                        pbcPrint2.Position = fPrint.MinutiaeScore;
                        lblPrint2.Text = string.Format("Print Quality: {0}%", fPrint.MinutiaeScore);

                        Array.Copy(fPrint.Minutiae, m_RegMin2, 400);
                    }
                }
            }
            catch (Exception e) { }
        }

        /// <summary>
        /// Shared by the overlay logic and the save check, so what counts as a filled slot is
        /// decided here alone.
        /// </summary>
        private bool BothImagesCaptured(PictureEdit target1, PictureEdit target2)
        {
            try
            {
                // Only Image counts as captured. The slots' designer placeholders sit in
                // BackgroundImage, and slot prints are drawn into Image.
                return target1.Image != null && target2.Image != null;
            }
            catch (Exception e)
            {
                return false;
            }
        }

        /// <summary>
        /// Only Image is set, so the last scan drawn into pbPrintMain's BackgroundImage stays
        /// visible with or without the overlay.
        /// </summary>
        private void SetScanAgainOverlay(PictureEdit target, PictureEdit scan1, PictureEdit scan2)
        {
            try
            {
                // The overlay on the main preview clears only once both slots hold a print.
                if (BothImagesCaptured(scan1, scan2))
                    target.Image = null;
                else
                    target.Image = Resources.Overlay_Scan;
            }
            catch (Exception e) { }
        }

        /// <summary>
        /// Called from FormClosing and from btnInit_Click. If bioDevice is already null, the first
        /// line throws and the catch returns with nothing changed. The device is closed before it
        /// is disposed, and the field is cleared last.
        /// </summary>
        private void DisposeBiometrics()
        {
            try
            {
                // The handler is detached before closing, so no capture reaches this form once the
                // device is gone.
                bioDevice.PrintCapturedEvent -= new SecuDevice.PrintCapturedDelegate(bioDevice_PrintCapturedEvent);
                bioDevice.CloseDevice();
                bioDevice.Dispose();
                bioDevice = null;
            }
            catch (Exception e) { }
        }

        /// <summary>
        /// A null list, an empty list or a thrown exception all count as no device.
        /// </summary>
        private bool DeviceConnected()
        {
            try
            {
                List<SecuDevice> devices = SecuDevice.getDeviceList();
                return devices != null && devices.Count > 0;
            }
            catch (Exception e)
            {
                return false;
            }
        }

        /// <summary>
        /// Each OK on the prompt adds a recursive call, and each level's finally calls
        /// CloseWaitForm. CloseWaitForm therefore also runs on the not-found path, where
        /// ShowWaitForm was not called.
        /// </summary>
        private void PerformInit()
        {
            try
            {
                if (!DeviceConnected())
                {
                    string promptMsg = string.Format("{0}\n\n{1}\n{2}\n\n{3}\n\n{4}",
                                                       "We're not detecting any connected biometric devices.",
                                                       "If you haven't plugged your device in yet, please do so now.",
                                                       "If your device is plugged in, please plug it out and plug it back in.",
                                                       "If you're still having trouble you might need to confirm that your drivers are properly installed.",
                                                       "Click Okay to continue or Cancel to return to the wizard.");

                    // OK repeats the whole device check, so the prompt returns until a device
                    // appears or the user cancels. Cancel goes back to the people list.
                    if (DialogResult.OK == MessageBox.Show(promptMsg, "Device not found", MessageBoxButtons.OKCancel, MessageBoxIcon.Information))
                    {
                        PerformInit();
                    }
                    else
                    {
                        // Loads the people list for the current unit. The constructor then carries
                        // on, and this form is not closed here.
                        frmMain.LoadForm(new frmPeople(AppData.currentUnit));
                    }
                }
                else
                {
                    // The wait form is open while InitBiometrics runs, so an error box from
                    // InitBiometrics appears while it is still showing.
                    frmMain.applicationInstance.ShowWaitForm("Initialising biometrics", "Please wait while we initialise your biometric device.");
                    InitBiometrics();
                }
            }
            catch (Exception e)
            {
            }
            finally
            {
                // The wait form is closed on every path out, including after a failed
                // initialisation.
                frmMain.applicationInstance.CloseWaitForm();
            }
        }

        private int GetAverage(int firstNumber, int secondNumber)
        {
            try
            {
                // Integer division truncates: 3 and 4 give 3.
                return (firstNumber + secondNumber) / 2;
            }
            catch (Exception e) { return 0; }
        }

        /// <summary>
        /// Returns true only when both slot pictures hold an image and MatchTemplate accepts the
        /// two buffers at the value 5 passed here. A cleared slot has a null picture, so stale
        /// minutiae left in its buffer cannot pass this check.
        /// </summary>
        private bool RequirementsForSavingMet()
        {
            try
            {
                if (BothImagesCaptured(pbPrint1, pbPrint2))
                {
                    // Both slots must be filled before this runs, and then the two stored minutiae
                    // must match. Otherwise the user sees an error and nothing is saved.
                    if (bioDevice.MatchTemplate(m_RegMin1, m_RegMin2, 5))
                        return true;
                    else
                        MessageHelper.Show(MessageType.ErrorPrintsDontMatch); //prints need to match
                }
                else
                    MessageHelper.Show(MessageType.ErrorBuildingTemplate);
                // Reached after either error message. The caller then stays on this form without
                // uploading.
                return false;
            }
            catch (Exception e) { return false; }
        }

        /// <summary>
        /// Returns the upload result, with an empty string as the last argument. Any exception,
        /// including one from BuildPrintTemplate, gives false, and HandleButtonClick reports that
        /// as ErrorSavingBiometrics. The wait form is closed before that message shows.
        /// </summary>
        private bool SaveBiometrics()
        {
            try
            {
                frmMain.applicationInstance.ShowWaitForm("Uploading, please wait...", "We're uploading biometric data for this person. It might take a moment.");
                // The template is built from both slots' minutiae and sent as Base64.
                return UpdBioData.UploadBiometrics(person.unitPersonId, Convert.ToBase64String(BuildPrintTemplate(m_RegMin1, m_RegMin2)), "");
            }
            catch (Exception e) { return false; }
            finally
            {
                frmMain.applicationInstance.CloseWaitForm();
            }
        }

        /// <summary>
        /// A button that is not a WindowsUIButton gives null from the cast. The Caption access then
        /// throws, and the catch ignores the click.
        /// </summary>
        private void HandleButtonClick(object sender, ButtonEventArgs e)
        {
            try
            {
                // Routing is by the lowercased caption, so it depends on the designer captions
                // staying "Cancel" and "Save".
                switch ((e.Button as WindowsUIButton).Caption.ToLower())
                {
                    // Loads the people list, then closes this form. Closing raises FormClosing,
                    // which releases the device.
                    case "cancel":
                        frmMain.LoadForm(new frmPeople(AppData.currentUnit));
                        this.Close();
                        break;
                    case "save":
                        // The match check comes first and the upload second. The form closes only
                        // after a successful upload, so on any failure the user stays here with
                        // both slots intact.
                        if (RequirementsForSavingMet())
                        {
                            if (SaveBiometrics())
                            {
                                MessageHelper.Show(MessageType.SuccessBiometricsSaved);
                                frmMain.LoadForm(new frmPeople(AppData.currentUnit));
                                this.Close();
                            }
                            else
                                MessageHelper.Show(MessageType.ErrorSavingBiometrics);
                        }
                        break;
                }
            }
            catch (Exception ex) { }
        }

        #endregion

        #region EVENTS

        private void pbPrint1_Click(object sender, EventArgs e)
        {
            // Clicking a slot's picture clears its whole group, score included, so that slot is
            // filled by the next capture.
            Control parentGroup = (sender as PictureEdit).Parent;
            ClearPrint(parentGroup as GroupControl);
        }

        /// <summary>
        /// Same as pbPrint1_Click. Here the parent is grpPrint2.
        /// </summary>
        private void pbPrint2_Click(object sender, EventArgs e)
        {
            Control parentGroup = (sender as PictureEdit).Parent;
            ClearPrint(parentGroup as GroupControl);
        }

        /// <summary>
        /// Both slot handlers call the same check with both slots, so the overlay reflects the pair
        /// whichever slot changed.
        /// </summary>
        private void pbPrint1_ImageChanged(object sender, EventArgs e)
        {
            SetScanAgainOverlay(pbPrintMain, pbPrint1, pbPrint2);
        }

        private void pbPrint2_ImageChanged(object sender, EventArgs e)
        {
            SetScanAgainOverlay(pbPrintMain, pbPrint1, pbPrint2);
        }

        /// <summary>
        /// Every close path, including Cancel and a successful Save, releases the device here.
        /// </summary>
        private void frmBiometrics_FormClosing(object sender, FormClosingEventArgs e)
        {
            DisposeBiometrics();
        }

        private void btnCalibrate_Click(object sender, EventArgs e)
        {
            // Calibration is skipped while no device has been set up.
            if (bioDevice != null)
                bioDevice.CalibrateDevice();
        }

        private void btnInit_Click(object sender, EventArgs e)
        {
            try
            {
                // Clearing first resets every stored score to 0, so the next captures refill slot
                // 1 and then slot 2.
                ClearPrint(grpPrint1);
                ClearPrint(grpPrint2);
                ClearPrint(grpQualityMain);
                // Replaces the last scan drawn into the background with the designer's empty print
                // image.
                pbPrintMain.BackgroundImage = Resources.bg_print_large;


                // Sets the overlay directly after clearing, without depending on ImageChanged
                // firing for the slot pictures.
                SetScanAgainOverlay(pbPrintMain, pbPrint1, pbPrint2);
                // The old device and its handler are released before PerformInit attaches a
                // handler to a fresh device.
                DisposeBiometrics();
                PerformInit();
            }
            catch (Exception ex) { }
        }

        private void frmBiometrics_Load(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Forwards the bottom panel's Cancel and Save clicks to HandleButtonClick.
        /// </summary>
        private void windowsUIButtonPanel1_ButtonClick(object sender, ButtonEventArgs e)
        {
            HandleButtonClick(sender, e);
        }

        #endregion

        #region DESIGNER

        /// <summary>
        /// Holds only the designer's container components. The fingerprint device is released
        /// through FormClosing, not through this container.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private PanelControl panelControl1;
        private GroupControl grpPrint2;
        private PictureEdit pbPrint2;
        private LabelControl lblPrint2;
        private ProgressBarControl pbcImage2;
        private LabelControl lblImage2;
        private ProgressBarControl pbcPrint2;
        private GroupControl grpPrint1;
        private PictureEdit pbPrint1;
        private LabelControl lblPrint1;
        private ProgressBarControl pbcImage1;
        private LabelControl lblImage1;
        private ProgressBarControl pbcPrint1;
        private GroupControl grpQualityMain;
        private LabelControl lblPrint;
        private ProgressBarControl pbcImage;
        private LabelControl lblImage;
        private ProgressBarControl pbcPrint;
        private PictureEdit pbPrintMain;
        private SimpleButton btnCalibrate;
        private PictureEdit peInstructions;
        private SimpleButton btnInit;
        private WindowsUIButtonPanel windowsUIButtonPanel1;

        /// <summary>
        /// Disposes the designer container only. bioDevice is not touched here.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout. pbPrintMain starts with Overlay_Scan as its value and bg_print_large
        /// behind it. The slot pictures start with only a background placeholder, so both count as
        /// empty. The last-scan controls are disabled. The panel's two button captions, "Cancel"
        /// and "Save", are the strings HandleButtonClick switches on in lowercase. The slot
        /// pictures' Click and ImageChanged events, both device buttons, the button panel and
        /// FormClosing are wired here.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmBiometrics));
            WindowsUIButtonImageOptions windowsUIButtonImageOptions1 = new WindowsUIButtonImageOptions();
            WindowsUIButtonImageOptions windowsUIButtonImageOptions2 = new WindowsUIButtonImageOptions();
            this.panelControl1 = new PanelControl();
            this.grpPrint2 = new GroupControl();
            this.pbPrint2 = new PictureEdit();
            this.lblPrint2 = new LabelControl();
            this.pbcImage2 = new ProgressBarControl();
            this.lblImage2 = new LabelControl();
            this.pbcPrint2 = new ProgressBarControl();
            this.grpPrint1 = new GroupControl();
            this.pbPrint1 = new PictureEdit();
            this.lblPrint1 = new LabelControl();
            this.pbcImage1 = new ProgressBarControl();
            this.lblImage1 = new LabelControl();
            this.pbcPrint1 = new ProgressBarControl();
            this.grpQualityMain = new GroupControl();
            this.lblPrint = new LabelControl();
            this.pbcImage = new ProgressBarControl();
            this.lblImage = new LabelControl();
            this.pbcPrint = new ProgressBarControl();
            this.pbPrintMain = new PictureEdit();
            this.btnCalibrate = new SimpleButton();
            this.peInstructions = new PictureEdit();
            this.btnInit = new SimpleButton();
            this.windowsUIButtonPanel1 = new WindowsUIButtonPanel();
            ((System.ComponentModel.ISupportInitialize)(this.panelControl1)).BeginInit();
            this.panelControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.grpPrint2)).BeginInit();
            this.grpPrint2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbPrint2.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbcImage2.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbcPrint2.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.grpPrint1)).BeginInit();
            this.grpPrint1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbPrint1.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbcImage1.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbcPrint1.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.grpQualityMain)).BeginInit();
            this.grpQualityMain.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbcImage.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbcPrint.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbPrintMain.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.peInstructions.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // panelControl1
            // 
            this.panelControl1.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.panelControl1.Controls.Add(this.grpPrint2);
            this.panelControl1.Controls.Add(this.grpPrint1);
            this.panelControl1.Controls.Add(this.grpQualityMain);
            this.panelControl1.Controls.Add(this.pbPrintMain);
            this.panelControl1.Controls.Add(this.btnCalibrate);
            this.panelControl1.Controls.Add(this.peInstructions);
            this.panelControl1.Controls.Add(this.btnInit);
            this.panelControl1.Dock = DockStyle.Fill;
            this.panelControl1.Location = new Point(15, 103);
            this.panelControl1.Name = "panelControl1";
            this.panelControl1.Size = new Size(1034, 404);
            this.panelControl1.TabIndex = 0;
            // 
            // grpPrint2
            // 
            this.grpPrint2.Controls.Add(this.pbPrint2);
            this.grpPrint2.Controls.Add(this.lblPrint2);
            this.grpPrint2.Controls.Add(this.pbcImage2);
            this.grpPrint2.Controls.Add(this.lblImage2);
            this.grpPrint2.Controls.Add(this.pbcPrint2);
            this.grpPrint2.Location = new Point(784, 144);
            this.grpPrint2.Name = "grpPrint2";
            this.grpPrint2.Padding = new Padding(20);
            this.grpPrint2.Size = new Size(214, 255);
            this.grpPrint2.TabIndex = 77;
            this.grpPrint2.Text = "Biometric analysis - image 2";
            // 
            // pbPrint2
            // 
            this.pbPrint2.BackgroundImage = ((Image)(resources.GetObject("pbPrint2.BackgroundImage")));
            this.pbPrint2.Cursor = Cursors.Default;
            this.pbPrint2.Location = new Point(64, 34);
            this.pbPrint2.Name = "pbPrint2";
            this.pbPrint2.Properties.Appearance.BackColor = Color.Transparent;
            this.pbPrint2.Properties.Appearance.Options.UseBackColor = true;
            this.pbPrint2.Properties.NullText = "Scan fingerprint";
            this.pbPrint2.Properties.ShowMenu = false;
            this.pbPrint2.Size = new Size(86, 112);
            this.pbPrint2.TabIndex = 13;
            this.pbPrint2.ImageChanged += new EventHandler(this.pbPrint2_ImageChanged);
            this.pbPrint2.Click += new EventHandler(this.pbPrint2_Click);
            // 
            // lblPrint2
            // 
            this.lblPrint2.Location = new Point(25, 162);
            this.lblPrint2.Name = "lblPrint2";
            this.lblPrint2.Size = new Size(87, 13);
            this.lblPrint2.TabIndex = 1;
            this.lblPrint2.Text = "Print Quality - N/A";
            // 
            // pbcImage2
            // 
            this.pbcImage2.Location = new Point(25, 224);
            this.pbcImage2.Name = "pbcImage2";
            this.pbcImage2.Properties.LookAndFeel.SkinMaskColor2 = Color.FromArgb(128, 186, 39);
            this.pbcImage2.Properties.LookAndFeel.SkinName = "Office 2010 Black";
            this.pbcImage2.Properties.LookAndFeel.UseDefaultLookAndFeel = false;
            this.pbcImage2.Size = new Size(170, 18);
            this.pbcImage2.TabIndex = 6;
            // 
            // lblImage2
            // 
            this.lblImage2.Location = new Point(25, 205);
            this.lblImage2.Name = "lblImage2";
            this.lblImage2.Size = new Size(95, 13);
            this.lblImage2.TabIndex = 2;
            this.lblImage2.Text = "Image Quality - N/A";
            // 
            // pbcPrint2
            // 
            this.pbcPrint2.Location = new Point(25, 181);
            this.pbcPrint2.Name = "pbcPrint2";
            this.pbcPrint2.Properties.EndColor = SystemColors.GrayText;
            this.pbcPrint2.Properties.LookAndFeel.SkinMaskColor2 = Color.FromArgb(128, 186, 39);
            this.pbcPrint2.Properties.LookAndFeel.SkinName = "Office 2010 Black";
            this.pbcPrint2.Properties.LookAndFeel.UseDefaultLookAndFeel = false;
            this.pbcPrint2.Size = new Size(170, 18);
            this.pbcPrint2.TabIndex = 5;
            // 
            // grpPrint1
            // 
            this.grpPrint1.Controls.Add(this.pbPrint1);
            this.grpPrint1.Controls.Add(this.lblPrint1);
            this.grpPrint1.Controls.Add(this.pbcImage1);
            this.grpPrint1.Controls.Add(this.lblImage1);
            this.grpPrint1.Controls.Add(this.pbcPrint1);
            this.grpPrint1.Location = new Point(564, 144);
            this.grpPrint1.Margin = new Padding(3, 3, 3, 20);
            this.grpPrint1.Name = "grpPrint1";
            this.grpPrint1.Padding = new Padding(20);
            this.grpPrint1.Size = new Size(214, 255);
            this.grpPrint1.TabIndex = 76;
            this.grpPrint1.Text = "Biometric analysis - image 1";
            // 
            // pbPrint1
            // 
            this.pbPrint1.BackgroundImage = ((Image)(resources.GetObject("pbPrint1.BackgroundImage")));
            this.pbPrint1.Cursor = Cursors.Default;
            this.pbPrint1.Location = new Point(64, 34);
            this.pbPrint1.Name = "pbPrint1";
            this.pbPrint1.Properties.Appearance.BackColor = Color.Transparent;
            this.pbPrint1.Properties.Appearance.Options.UseBackColor = true;
            this.pbPrint1.Properties.NullText = "Scan fingerprint";
            this.pbPrint1.Properties.ShowMenu = false;
            this.pbPrint1.Size = new Size(86, 112);
            this.pbPrint1.TabIndex = 12;
            this.pbPrint1.ImageChanged += new EventHandler(this.pbPrint1_ImageChanged);
            this.pbPrint1.Click += new EventHandler(this.pbPrint1_Click);
            // 
            // lblPrint1
            // 
            this.lblPrint1.Location = new Point(25, 162);
            this.lblPrint1.Name = "lblPrint1";
            this.lblPrint1.Size = new Size(87, 13);
            this.lblPrint1.TabIndex = 1;
            this.lblPrint1.Text = "Print Quality - N/A";
            // 
            // pbcImage1
            // 
            this.pbcImage1.Location = new Point(25, 224);
            this.pbcImage1.Name = "pbcImage1";
            this.pbcImage1.Properties.LookAndFeel.SkinMaskColor2 = Color.FromArgb(128, 186, 39);
            this.pbcImage1.Properties.LookAndFeel.SkinName = "Office 2010 Black";
            this.pbcImage1.Properties.LookAndFeel.UseDefaultLookAndFeel = false;
            this.pbcImage1.Size = new Size(170, 18);
            this.pbcImage1.TabIndex = 6;
            // 
            // lblImage1
            // 
            this.lblImage1.Location = new Point(25, 205);
            this.lblImage1.Name = "lblImage1";
            this.lblImage1.Size = new Size(95, 13);
            this.lblImage1.TabIndex = 2;
            this.lblImage1.Text = "Image Quality - N/A";
            // 
            // pbcPrint1
            // 
            this.pbcPrint1.Location = new Point(25, 181);
            this.pbcPrint1.Name = "pbcPrint1";
            this.pbcPrint1.Properties.EndColor = SystemColors.GrayText;
            this.pbcPrint1.Properties.LookAndFeel.SkinMaskColor2 = Color.FromArgb(128, 186, 39);
            this.pbcPrint1.Properties.LookAndFeel.SkinName = "Office 2010 Black";
            this.pbcPrint1.Properties.LookAndFeel.UseDefaultLookAndFeel = false;
            this.pbcPrint1.Size = new Size(170, 18);
            this.pbcPrint1.TabIndex = 5;
            // 
            // grpQualityMain
            // 
            this.grpQualityMain.Controls.Add(this.lblPrint);
            this.grpQualityMain.Controls.Add(this.pbcImage);
            this.grpQualityMain.Controls.Add(this.lblImage);
            this.grpQualityMain.Controls.Add(this.pbcPrint);
            this.grpQualityMain.Location = new Point(564, 17);
            this.grpQualityMain.Name = "grpQualityMain";
            this.grpQualityMain.Padding = new Padding(20, 0, 20, 0);
            this.grpQualityMain.Size = new Size(434, 124);
            this.grpQualityMain.TabIndex = 75;
            this.grpQualityMain.Text = "Biometric analysis - last scan";
            // 
            // lblPrint
            // 
            this.lblPrint.Enabled = false;
            this.lblPrint.Location = new Point(25, 29);
            this.lblPrint.Name = "lblPrint";
            this.lblPrint.Size = new Size(87, 13);
            this.lblPrint.TabIndex = 1;
            this.lblPrint.Text = "Print Quality - N/A";
            // 
            // pbcImage
            // 
            this.pbcImage.Enabled = false;
            this.pbcImage.Location = new Point(25, 91);
            this.pbcImage.Name = "pbcImage";
            this.pbcImage.Properties.LookAndFeel.SkinMaskColor2 = Color.FromArgb(128, 186, 39);
            this.pbcImage.Properties.LookAndFeel.SkinName = "Office 2010 Black";
            this.pbcImage.Properties.LookAndFeel.UseDefaultLookAndFeel = false;
            this.pbcImage.Size = new Size(390, 18);
            this.pbcImage.TabIndex = 6;
            // 
            // lblImage
            // 
            this.lblImage.Enabled = false;
            this.lblImage.Location = new Point(25, 72);
            this.lblImage.Name = "lblImage";
            this.lblImage.Size = new Size(95, 13);
            this.lblImage.TabIndex = 2;
            this.lblImage.Text = "Image Quality - N/A";
            // 
            // pbcPrint
            // 
            this.pbcPrint.Enabled = false;
            this.pbcPrint.Location = new Point(25, 48);
            this.pbcPrint.Name = "pbcPrint";
            this.pbcPrint.Properties.EndColor = SystemColors.GrayText;
            this.pbcPrint.Properties.LookAndFeel.SkinMaskColor2 = Color.FromArgb(128, 186, 39);
            this.pbcPrint.Properties.LookAndFeel.SkinName = "Office 2010 Black";
            this.pbcPrint.Properties.LookAndFeel.UseDefaultLookAndFeel = false;
            this.pbcPrint.Size = new Size(390, 18);
            this.pbcPrint.TabIndex = 5;
            // 
            // pbPrintMain
            // 
            this.pbPrintMain.BackgroundImage = Resources.bg_print_large;
            this.pbPrintMain.Cursor = Cursors.Default;
            this.pbPrintMain.EditValue = Resources.Overlay_Scan;
            this.pbPrintMain.Location = new Point(275, 17);
            this.pbPrintMain.MaximumSize = new Size(258, 336);
            this.pbPrintMain.Name = "pbPrintMain";
            this.pbPrintMain.Properties.Appearance.BackColor = Color.Transparent;
            this.pbPrintMain.Properties.Appearance.Options.UseBackColor = true;
            this.pbPrintMain.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Simple;
            this.pbPrintMain.Properties.NullText = " ";
            this.pbPrintMain.Properties.ShowMenu = false;
            this.pbPrintMain.Size = new Size(258, 336);
            this.pbPrintMain.TabIndex = 74;
            // 
            // btnCalibrate
            // 
            this.btnCalibrate.Location = new Point(408, 372);
            this.btnCalibrate.Name = "btnCalibrate";
            this.btnCalibrate.Size = new Size(125, 27);
            this.btnCalibrate.TabIndex = 73;
            this.btnCalibrate.Text = "&Calibrate device";
            this.btnCalibrate.Click += new EventHandler(this.btnCalibrate_Click);
            // 
            // peInstructions
            // 
            this.peInstructions.Cursor = Cursors.Default;
            this.peInstructions.EditValue = Resources.fingers_right_index;
            this.peInstructions.Location = new Point(34, 14);
            this.peInstructions.Name = "peInstructions";
            this.peInstructions.Properties.Appearance.BackColor = Color.Transparent;
            this.peInstructions.Properties.Appearance.Options.UseBackColor = true;
            this.peInstructions.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.peInstructions.Properties.PictureAlignment = ContentAlignment.BottomCenter;
            this.peInstructions.Properties.ShowCameraMenuItem = DevExpress.XtraEditors.Controls.CameraMenuItemVisibility.Auto;
            this.peInstructions.Properties.ShowMenu = false;
            this.peInstructions.Size = new Size(215, 388);
            this.peInstructions.TabIndex = 71;
            // 
            // btnInit
            // 
            this.btnInit.Location = new Point(275, 372);
            this.btnInit.Name = "btnInit";
            this.btnInit.Size = new Size(125, 27);
            this.btnInit.TabIndex = 72;
            this.btnInit.Text = "&Re-initialise device";
            this.btnInit.Click += new EventHandler(this.btnInit_Click);
            // 
            // windowsUIButtonPanel1
            // 
            this.windowsUIButtonPanel1.AppearanceButton.Hovered.ForeColor = Color.FromArgb(255, 198, 11);
            this.windowsUIButtonPanel1.AppearanceButton.Hovered.Options.UseForeColor = true;
            this.windowsUIButtonPanel1.AppearanceButton.Pressed.ForeColor = Color.FromArgb(255, 198, 11);
            this.windowsUIButtonPanel1.AppearanceButton.Pressed.Options.UseForeColor = true;
            windowsUIButtonImageOptions1.ImageUri.Uri = "Cancel;GrayScaled";
            windowsUIButtonImageOptions2.ImageUri.Uri = "Save;GrayScaled";
            this.windowsUIButtonPanel1.Buttons.AddRange(new DevExpress.XtraEditors.ButtonPanel.IBaseButton[] {
            new WindowsUIButton("Cancel", true, windowsUIButtonImageOptions1, ButtonStyle.PushButton, "", -1, true, null, true, false, true, null, -1, false),
            new WindowsUISeparator(),
            new WindowsUIButton("Save", true, windowsUIButtonImageOptions2, ButtonStyle.PushButton, "", -1, true, null, true, false, true, null, -1, false),
            new WindowsUISeparator()});
            this.windowsUIButtonPanel1.Dock = DockStyle.Bottom;
            this.windowsUIButtonPanel1.Location = new Point(15, 507);
            this.windowsUIButtonPanel1.Name = "windowsUIButtonPanel1";
            this.windowsUIButtonPanel1.Size = new Size(1034, 74);
            this.windowsUIButtonPanel1.TabIndex = 4;
            this.windowsUIButtonPanel1.Text = "windowsUIButtonPanel1";
            this.windowsUIButtonPanel1.UseButtonBackgroundImages = false;
            this.windowsUIButtonPanel1.ButtonClick += new ButtonEventHandler(this.windowsUIButtonPanel1_ButtonClick);
            // 
            // frmBiometrics
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(1064, 596);
            this.Controls.Add(this.panelControl1);
            this.Controls.Add(this.windowsUIButtonPanel1);
            this.Name = "frmBiometrics";
            this.Text = "frmBiometrics";
            this.FormClosing += new FormClosingEventHandler(this.frmBiometrics_FormClosing);
            this.Load += new EventHandler(this.frmBiometrics_Load);
            this.Controls.SetChildIndex(this.windowsUIButtonPanel1, 0);
            this.Controls.SetChildIndex(this.panelControl1, 0);
            ((System.ComponentModel.ISupportInitialize)(this.panelControl1)).EndInit();
            this.panelControl1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.grpPrint2)).EndInit();
            this.grpPrint2.ResumeLayout(false);
            this.grpPrint2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbPrint2.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbcImage2.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbcPrint2.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.grpPrint1)).EndInit();
            this.grpPrint1.ResumeLayout(false);
            this.grpPrint1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbPrint1.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbcImage1.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbcPrint1.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.grpQualityMain)).EndInit();
            this.grpQualityMain.ResumeLayout(false);
            this.grpQualityMain.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbcImage.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbcPrint.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbPrintMain.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.peInstructions.Properties)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
