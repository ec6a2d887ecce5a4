// Stand-in for DevExpress WinForms controls (a thin layer over Windows Forms): the wait form
// base.
using System.Windows.Forms;

namespace DevExpress.XtraWaitForm
{
    /// <summary>
    /// Base of a wait form shown by SplashScreenManager. Subclasses override SetCaption and
    /// SetDescription to show the texts.
    /// </summary>
    public class WaitForm : Form
    {
        public WaitForm()
        {
            ShowInTaskbar = false;
        }

        /// <summary>
        /// Sets the form's title text.
        /// </summary>
        public virtual void SetCaption(string caption)
        {
            Text = caption;
        }

        /// <summary>
        /// Does nothing here.
        /// </summary>
        public virtual void SetDescription(string description)
        {
        }
    }
}
