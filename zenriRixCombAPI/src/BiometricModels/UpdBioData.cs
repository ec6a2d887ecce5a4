/*
 * Posts one person's two finger values as JSON to the server's updbiodata endpoint and reports the
 * outcome as a bool. The class doubles as the request body: UploadBiometrics fills a new instance,
 * and Json.NET serialises its three public properties, so their names become the JSON keys. Any
 * exception is caught and turns into false, including the WebException that GetResponse raises for
 * error statuses.
 */
using System.Net;
using System;
using System.IO;
using System.Text;

using Newtonsoft.Json;

namespace zenriRix.CombAPI.BiometricModels
{
    public class UpdBioData
    {
        public static bool UploadBiometrics(int personID, string finger1, string finger2)
        {
            try
            {
                var httpWebRequest = (HttpWebRequest)WebRequest.Create($"{Helpers.LibData.ServerURL}/thirdpartyrest?updbiodata");
                httpWebRequest.ContentType = "application/json";
                httpWebRequest.Method = "POST";

                var biometricInfo = new UpdBioData()
                {
                    unitPersonId = personID,
                    finger1 = finger1,
                    finger2 = finger2
                };
                string json = JsonConvert.SerializeObject(biometricInfo);
                var encoding = new UTF8Encoding();
                var data = encoding.GetBytes(json);

                // Uses the UTF-8 byte count rather than the string length, and must be set before
                // the request stream is opened.
                httpWebRequest.ContentLength = data.Length;
                using (var stream = httpWebRequest.GetRequestStream())
                {
                    stream.Write(data, 0, data.Length);
                }

                var httpResponse = (HttpWebResponse)httpWebRequest.GetResponse();

                bool result = false;

                // Another 2xx status leaves result false. The response is closed either way.
                if (httpResponse != null && httpResponse.StatusCode == HttpStatusCode.OK)
                {
                    result = true;
                }
                httpResponse?.Close();
                return result;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public int unitPersonId { get; set; }
        public string finger1 { get; set; }
        public string finger2 { get; set; }
    }
}
