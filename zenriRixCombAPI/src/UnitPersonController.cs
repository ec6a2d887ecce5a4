/*
 * Fetches the people assigned to one unit from the server's unitpersonlist endpoint.
 * GetUnitPersonsList posts the unit id and token as JSON, reads the reply into a string, extracts
 * the JSON array and deserialises it into UnitPersonResponse items. Any exception or non-OK status
 * leads to null, so callers have to check for it.
 */
using zenriRix.CombAPI.UnitPersonModels;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

namespace zenriRix.CombAPI
{
    public static class UnitPersonController
    {
        /// <summary>
        /// Parses the get result from the UnitPerson Get Request.
        /// </summary>
        /// <returns>List<UnitPerson>.</returns>
        public static List<UnitPersonResponse> GetUnitPersonsList(int unitID, string token)
        {
            try
            {
                var httpWebRequest = (HttpWebRequest)WebRequest.Create(string.Format("{0}/thirdpartyrest?unitpersonlist", Helpers.LibData.ServerURL));
                httpWebRequest.ContentType = "application/json";
                httpWebRequest.Method = "POST";

                // Serialised by Json.NET with the property names unitId and token as keys.
                var unitPersonInfo = new UnitPerson()
                {
                    unitId = unitID,
                    token = token
                };

                string json = JsonConvert.SerializeObject(unitPersonInfo);
                var encoding = new UTF8Encoding();
                var data = encoding.GetBytes(json);

                httpWebRequest.ContentLength = data.Length;
                using (var stream = httpWebRequest.GetRequestStream())
                {
                    stream.Write(data, 0, data.Length);
                }

                // GetResponse throws a WebException for error statuses, which the catch turns into
                // null.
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

                        // A reply with no '[' makes this -1, and Substring(-1) throws into the
                        // catch.
                        int arrayStart = responseResult.IndexOf('[');
                        string SubStr = responseResult.Substring(arrayStart);
                        int arrayEnd = SubStr.LastIndexOf(']');

                        // Cuts the one character after the last ']': for SubStr [{...}]} the ']'
                        // is at index 6, so Remove(7, 1) gives [{...}].
                        return JsonConvert.DeserializeObject<List<UnitPersonResponse>>(SubStr.Remove(arrayEnd + 1, 1));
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
