using System;
using System.Security.Cryptography;
using DevOne.Security.Cryptography.BCrypt;

namespace zenriRix.SoldeNia.Helpers {
    internal static class LoginHelper {
        #region AUTHENTICATION

        /// <summary>
        /// Generates the first time temporal password.
        /// </summary>
        /// <param name="username">The username.</param>
        /// <returns>System.String.</returns>
        internal static string GenerateFirstTimeLogin(string username) {
            try {
                byte[] random = new byte[12];
                using (RandomNumberGenerator rng = RandomNumberGenerator.Create()) {
                    rng.GetBytes(random);
                }
                // 12 random bytes encode to exactly 16 Base64 characters with no padding, giving
                // "username_" + 16 characters + "@temp". The characters may include '+' and '/'.
                return string.Format("{0}_{1}@temp", username, Convert.ToBase64String(random));
            } catch (Exception) {
                // An empty string signals failure to the caller.
                return "";
            }
        }


        /// <summary>
        /// Hash the user password
        /// </summary>
        /// <param name="password">The password.</param>
        /// <param name="salt">The salt.</param>
        /// <returns>String.</returns>
        internal static string HashPassword(string password, string salt) {
            try {
                // Any exception from the library, such as a malformed salt, returns an empty
                // string instead of a hash.
                return BCryptHelper.HashPassword(password, salt);
            } catch (Exception) {
                return "";
            }
        }
        #endregion

    }
}
