using System;
using System.Net;
using zenriRix.CombAPI.Helpers;

namespace zenriRix.SoldeNia.Helpers {
    internal static class APIHelper {
        /// <summary>
        /// Checks that the web service at LibData.ServerURL answers.
        /// </summary>
        /// <returns><see cref="bool"/>. true when the server answers, even with an error status</returns>
        internal static bool CheckServerConnectivity() {
            try {
                using (WebRequest.Create(string.Format("{0}/thirdpartyrest", LibData.ServerURL)).GetResponse()) {
                    return true;
                }
            } catch (WebException ex) {
                return ex.Response != null;
            } catch (Exception) {
                return false;
            }
        }
    }
}
