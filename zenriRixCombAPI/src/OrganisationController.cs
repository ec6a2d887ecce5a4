/*
 * Fetches a user's organisations from the server's orglist endpoint. GetOrganisationsList posts
 * the token and user id as JSON, reads the whole reply as text, cuts out its JSON array and
 * deserialises that into OrganisationsResponse items. Every failure returns null instead of
 * throwing, whether it is an exception or a status other than OK.
 */
using zenriRix.CombAPI.OrganisationModels;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

namespace zenriRix.CombAPI
{
    public static class OrganisationController
    {
        /// <summary>
        /// Parses the get result from the Organisations Get Request.
        /// </summary>
        /// <returns>List<Organisations>.</returns>
        public static List<OrganisationsResponse> GetOrganisationsList(string token, int userid)
        {
            try
            {
                var httpWebRequest = (HttpWebRequest)WebRequest.Create(string.Format("{0}/thirdpartyrest?orglist", Helpers.LibData.ServerURL));
                httpWebRequest.ContentType = "application/json";
                httpWebRequest.Method = "POST";

                // Json.NET names the JSON keys after these properties, so the body carries token
                // and userId.
                var orgInfo = new Organisations()
                {
                    token = token,
                    userId = userid
                };

                string json = JsonConvert.SerializeObject(orgInfo);
                var encoding = new UTF8Encoding();
                var data = encoding.GetBytes(json);

                httpWebRequest.ContentLength = data.Length;
                using (var stream = httpWebRequest.GetRequestStream())
                {
                    stream.Write(data, 0, data.Length);
                }

                // Error statuses raise a WebException here and end in the catch.
                var httpResponse = (HttpWebResponse)httpWebRequest.GetResponse();

                if (httpResponse != null && httpResponse.StatusCode == HttpStatusCode.OK)
                {

                    using (Stream stream = httpResponse.GetResponseStream())
                    using (StreamReader streamReader = new StreamReader(stream))
                    {
                        var responseResult = streamReader.ReadToEnd();
                        streamReader.Close();
                        stream.Close();
                        httpResponse.Close();

                        // Without a '[' the index is -1, so Substring throws and null is returned.
                        int arrayStart = responseResult.IndexOf('[');
                        string SubStr = responseResult.Substring(arrayStart);
                        int arrayEnd = SubStr.LastIndexOf(']');

                        // Removes the single character after the last ']', so [{...}]} becomes
                        // [{...}]; if ']' ends the text, Remove throws and null is returned.
                        return JsonConvert.DeserializeObject<List<OrganisationsResponse>>(SubStr.Remove(arrayEnd + 1, 1));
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
