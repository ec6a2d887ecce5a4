using System.Drawing;
using zenriRix.CombAPI.UnitModels;

namespace zenriRix.SoldeNia
{
    /// <summary>
    /// What the program keeps while it runs: its colours, the logged-in user and the chosen unit.
    /// </summary>
    internal static class AppData
    {
        internal static readonly Color AppMain = Color.FromArgb(40, 40, 40);
        internal static readonly Color appTransparent = Color.FromArgb(0, 40, 40, 40);

        internal static string Token = "";
        internal static int UserID;
        internal static string CurrentUser = "";
        internal static string CurrentCompany = "";
        internal static string CurrentRole = "";
        internal static UnitsResponse currentUnit;
    }
}
