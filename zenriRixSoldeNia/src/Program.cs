/*
 * Starts the desktop client: loads the ServerURL app setting into LibData before any form can call
 * the service, then runs frmMain.
 */
using System;
using System.Configuration;
using System.Windows.Forms;
using zenriRix.CombAPI.Helpers;

namespace zenriRix.SoldeNia
{
    internal static class Program
    {
        [STAThread]
        private static void Main()
        {
            LibData.ServerURL = ConfigurationManager.AppSettings["ServerURL"];
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new frmMain());
        }
    }
}
