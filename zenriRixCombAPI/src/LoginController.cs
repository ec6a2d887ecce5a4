/*
 * Posts a user name, password and third-party code as JSON to the login endpoint under
 * LibData.ServerURL, and turns a 200 answer into a UserLoginResponse. Every other outcome returns
 * null: a refusal, another status, a network fault or unparseable JSON. Callers therefore cannot
 * tell why a login failed.
 */
using zenriRix.CombAPI.LoginModels;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Net;
using System.Text;

namespace zenriRix.CombAPI
{
    /// <summary>
    /// Static wrapper for the login call; failures, refusals included, come back as null.
    /// </summary>
    public static class LoginController
    {
        /// <summary>
        /// Parses the result of the Login Post Request.
        /// </summary>
        /// <returns>UserLoginResponse.</returns>
        public static UserLoginResponse Login(string username, string password, string thirdPartyCode)
        {
            try
            {
                // The base URL is read on every call, so LibData.ServerURL must be set before the
                // first login.
                var httpWebRequest = (HttpWebRequest)WebRequest.Create(string.Format("{0}/thirdpartyrest?login", Helpers.LibData.ServerURL));
                httpWebRequest.ContentType = "application/json";
                httpWebRequest.Method = "POST";

                var loginInfo = new UserLogin()
                {
                    username = username,
                    password = password,
                    thirdPartyCode = thirdPartyCode
                };

                string json = JsonConvert.SerializeObject(loginInfo);
                var encoding = new UTF8Encoding();
                var data = encoding.GetBytes(json);

                // HttpWebRequest needs ContentLength set before the request stream is opened. It
                // is the UTF-8 byte count, not the character count.
                httpWebRequest.ContentLength = data.Length;
                using (var stream = httpWebRequest.GetRequestStream())
                {
                    stream.Write(data, 0, data.Length);
                }

                // A refused login (401) raises WebException here and ends in the catch.
                var httpResponse = (HttpWebResponse)httpWebRequest.GetResponse();

                // A 2xx status other than 200 also ends in null.
                if (httpResponse != null && httpResponse.StatusCode == HttpStatusCode.OK)
                {
                    using (Stream stream = httpResponse.GetResponseStream())
                    using (StreamReader streamReader = new StreamReader(stream))
                    {
                        var responseResult = streamReader.ReadToEnd();
                        httpResponse.Close();
                        return JsonConvert.DeserializeObject<UserLoginResponse>(responseResult);
                    }
                }
                else
                {
                    httpResponse?.Close();
                    return null;
                }
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
