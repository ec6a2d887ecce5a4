/*
 * Fetches the units of an organisation from the server's unitlist endpoint. GetUnitsList posts the
 * organisation id and token as JSON, reads the reply as text, keeps only its JSON array and
 * deserialises that into UnitsResponse items. Both an exception and a status other than OK give
 * null.
 */
using zenriRix.CombAPI.UnitModels;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

namespace zenriRix.CombAPI
{
    public static class UnitController
    {
        /// <summary>
        /// Parses the get result from the Unit Get Request.
        /// </summary>
        /// <returns>List<Unit>.</returns>
        public static List<UnitsResponse> GetUnitsList(int orgID, string token)
        {
            try
            {
                var httpWebRequest = (HttpWebRequest)WebRequest.Create(string.Format("{0}/thirdpartyrest?unitlist", Helpers.LibData.ServerURL));
                httpWebRequest.ContentType = "application/json";
                httpWebRequest.Method = "POST";

                // The JSON keys follow these property names, organisationId and token.
                var unitInfo = new Units()
                {
                    organisationId = orgID,
                    token = token
                };

                string json = JsonConvert.SerializeObject(unitInfo);
                var encoding = new UTF8Encoding();
                var data = encoding.GetBytes(json);

                httpWebRequest.ContentLength = data.Length;
                using (var stream = httpWebRequest.GetRequestStream())
                {
                    stream.Write(data, 0, data.Length);
                }

                // Error statuses surface as a WebException from GetResponse and are caught below.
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

                        int arrayStart = responseResult.IndexOf('[');
                        // Keeps the text from the first '['; with none, the index is -1 and
                        // Substring throws into the catch.
                        string SubStr = responseResult.Substring(arrayStart);
                        int arrayEnd = SubStr.LastIndexOf(']');

                        // Drops the one character right after the last ']', for example the
                        // closing '}' in {"units":[...]}; a reply that ends in ']' makes Remove
                        // throw.
                        return JsonConvert.DeserializeObject<List<UnitsResponse>>(SubStr.Remove(arrayEnd + 1, 1));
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
