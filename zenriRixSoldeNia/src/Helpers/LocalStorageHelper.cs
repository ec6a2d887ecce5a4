using zenriRix.CombAPI.LoginModels;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace zenriRix.SoldeNia.Helpers {
    /// <summary>
    /// Class LocalStorageHelper .. provides a framework for Storing encrypted data using DPAPI built in to windows
    /// </summary>
    internal static class LocalStorageHelper {
        /// <summary>
        /// The zenririx folder .. windows app data (roaming) location AppData\Roaming\zenriRix Systems
        /// </summary>
        private static string zenriRixFolder = string.Format("{0}\\zenriRix Systems", Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData));

        /// <summary>
        /// The local data file to store
        /// </summary>
        private static string localDataFile = string.Format("{0}\\zenriRix.SoldeNia.dat", zenriRixFolder);

        /// <summary>
        /// DPAPI entropy
        /// </summary>
        private static byte[] entropy = { 0, 1, 2, 3, 4, 5, 6 };

        #region METHODS
        /// <summary>
        /// Encrypts the and write data.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <returns><see cref="bool"/>. returns true after successfully writing data else false</returns>
        internal static bool EncryptAndWriteData(string data) {
            try {
                // Each call appends one line, so the file holds one encrypted record per line and
                // earlier records are kept. Any failure returns false rather than throwing.
                Directory.CreateDirectory(zenriRixFolder); // effectly creates the directory provided it doesn't exist already.. surely its by design no FileIO.OpenOrCreate();
                // CurrentUser scope means only the same Windows user can decrypt, and Unprotect
                // must get the same entropy. Base64 keeps the ciphertext free of line breaks,
                // which the one-record-per-line reader depends on.
                string encryptedData = Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(data), entropy, DataProtectionScope.CurrentUser));
                // The second argument opens the file in append mode, which creates it if missing.
                using (StreamWriter sw = new StreamWriter(localDataFile, true)) {
                    sw.WriteLine(encryptedData);
                }
                return true;
            } catch (Exception) {
                return false;
            }
        }


        /// <summary>
        /// Decrypts the and read data.
        /// </summary>
        /// <param name="dataFilePath">The data file path.</param>
        /// <returns>List&lt;System.String&gt;.</returns>
        internal static List<string> DecryptAndReadData(string dataFilePath) {
            try {
                List<string> data = new List<string>();
                string line = "";
                using (TextReader tr = new StreamReader(dataFilePath)) {
                    // Reading stops at the first empty line, so records after a blank line are not
                    // returned.
                    while ((line = tr.ReadLine()) != null && !string.IsNullOrEmpty(line)) {
                        // A line that can't be decoded or decrypted is skipped, and the others are kept.
                        try {
                            data.Add(Encoding.UTF8.GetString(ProtectedData.Unprotect(Convert.FromBase64String(line), entropy, DataProtectionScope.CurrentUser)));
                        } catch (FormatException) {
                        } catch (CryptographicException) {
                        }
                    }
                }
                return data;
            } catch (Exception) {
                // Null means the file could not be read, for example when it does not exist. An
                // empty list means the file was read but no line decrypted.
                return null;
            }
        }

        /// <summary>
        /// uses Encrypted And Read Data using the default value i.e LocalDataFile
        /// </summary>
        /// <returns>List&lt;System.String&gt;.</returns>
        internal static List<string> DecryptAndReadData() {
            try {
                return DecryptAndReadData(localDataFile);
            } catch (Exception) {
                return null;
            }
        }

        /// <summary>
        /// Returns null when there are no records or when any record fails to deserialize. A record
        /// is dropped only if its decrypted text is empty.
        /// </summary>
        internal static List<LocalLoginStore> DecryptAndReadLocalLoginCredentials() {
            try {
                List<LocalLoginStore> llCreds = new List<LocalLoginStore>();
                List<string> data = DecryptAndReadData();
                if (data != null && data.Count > 0) {
                    foreach (var item in data) {
                        if(!string.IsNullOrEmpty(item)) 
                            llCreds.Add(JsonConvert.DeserializeObject<LocalLoginStore>(item));
                    }
                    return llCreds; 
                }
                return null;
            } catch (Exception) {
                return null;
            }
        }
        #endregion
    }
}
