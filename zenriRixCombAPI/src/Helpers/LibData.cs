/*
 * Holds the base server address that all request URLs start with; empty until set.
 */
namespace zenriRix.CombAPI.Helpers
{
    public static class LibData
    {
        public static string ServerURL = "";
    }
}
