// Stand-in for DevExpress WinForms controls (a thin layer over Windows Forms): the wait form
// manager.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraWaitForm;

namespace DevExpress.XtraSplashScreen
{
    /// <summary>
    /// Shows a wait form on the calling (UI) thread, modeless. While the parent form is visible
    /// the wait form is owned by it and centred on it, else centred on the screen. The form is
    /// repainted after each change, so it shows even while the caller keeps the thread busy.
    /// </summary>
    public class SplashScreenManager : Component
    {
        private readonly Form parentForm;
        private readonly Type waitFormType;
        private WaitForm waitForm;

        /// <summary>
        /// waitFormType must be a WaitForm subclass with a parameterless constructor. The two
        /// flags are accepted and ignored.
        /// </summary>
        public SplashScreenManager(Form parentForm, Type waitFormType, bool option1, bool option2)
        {
            this.parentForm = parentForm;
            this.waitFormType = waitFormType;
        }

        /// <summary>
        /// Accepted and not used: the wait form closes at once, since under Mono a form closed
        /// later, while a modal dialog is open, stays on screen.
        /// </summary>
        public int ClosingDelay { get; set; }

        public bool IsSplashFormVisible => waitForm != null && !waitForm.IsDisposed && waitForm.Visible;

        /// <summary>
        /// Creates and shows the wait form. Does nothing if it is already shown.
        /// </summary>
        public void ShowWaitForm()
        {
            if (IsSplashFormVisible)
                return;
            WaitForm form = (WaitForm)Activator.CreateInstance(waitFormType);
            if (parentForm != null && !parentForm.IsDisposed && parentForm.Visible && parentForm.TopLevel)
            {
                form.StartPosition = FormStartPosition.Manual;
                form.Location = new Point(
                    parentForm.Left + (parentForm.Width - form.Width) / 2,
                    parentForm.Top + (parentForm.Height - form.Height) / 2);
                form.Show(parentForm);
            }
            else
            {
                form.StartPosition = FormStartPosition.CenterScreen;
                form.Show();
            }
            waitForm = form;
            form.Refresh();
        }

        public void SetWaitFormCaption(string caption)
        {
            if (waitForm == null || waitForm.IsDisposed)
                return;
            waitForm.SetCaption(caption);
            waitForm.Refresh();
        }

        public void SetWaitFormDescription(string description)
        {
            if (waitForm == null || waitForm.IsDisposed)
                return;
            waitForm.SetDescription(description);
            waitForm.Refresh();
        }

        /// <summary>
        /// Closes the wait form at once.
        /// </summary>
        public void CloseWaitForm()
        {
            WaitForm form = waitForm;
            waitForm = null;
            if (form != null && !form.IsDisposed)
                form.Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                CloseWaitForm();
            base.Dispose(disposing);
        }
    }
}
