using System.Drawing;
using System.Resources;

namespace zenriRix.SoldeNia.Properties
{
    /// <summary>
    /// Strongly typed access to the images of Resources.resx.
    /// </summary>
    internal class Resources
    {
        private static ResourceManager resourceMan;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null) resourceMan = new ResourceManager("zenriRix.SoldeNia.Properties.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }

        internal static Bitmap Status_internet_online => (Bitmap)ResourceManager.GetObject("Status_internet_online");
        internal static Bitmap Status_internet_offline => (Bitmap)ResourceManager.GetObject("Status_internet_offline");
        internal static Bitmap Status_server_online => (Bitmap)ResourceManager.GetObject("Status_server_online");
        internal static Bitmap Status_server_offline => (Bitmap)ResourceManager.GetObject("Status_server_offline");
        internal static Bitmap logo_comb => (Bitmap)ResourceManager.GetObject("logo_comb");
        internal static Bitmap Overlay_Scan => (Bitmap)ResourceManager.GetObject("Overlay_Scan");
        internal static Bitmap bg_print_large => (Bitmap)ResourceManager.GetObject("bg_print_large");
        internal static Bitmap fingers_right_index => (Bitmap)ResourceManager.GetObject("fingers_right_index");
    }
}
