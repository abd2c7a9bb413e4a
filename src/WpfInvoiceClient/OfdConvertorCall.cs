/*
 * Sends a fill request to the server and reads back its result. The request is serialized to JSON
 * and posted as the form field input. The UTF-8 reply is deserialized into the output shape.
 */
using LibOfdCreatorParam;
using Newtonsoft.Json;
using System.Collections.Specialized;
using System.Net;
using System.Text;

namespace WpfInvoiceClient
{
    class OfdConvertorCall
    {
        /// <summary>
        /// Must be set before ConvertorCall, which posts to it.
        /// </summary>
        public string HttpServerUrl { get; internal set; }

        internal void ConvertorCall(WebClientInputParam inputParam, out WebClientOutputParam ofdOutputParam)
        {
            string senderBuffer = JsonConvert.SerializeObject(inputParam);

            NameValueCollection nameValueCollection = new NameValueCollection();
            nameValueCollection.Add("input", senderBuffer);

            using (WebClient webClient = new WebClient())
            {
                // UploadValues throws on network or HTTP errors; ofdOutputParam is then never
                // assigned and the exception reaches the caller.
                byte[] responseArray = webClient.UploadValues(HttpServerUrl, "POST", nameValueCollection);
                string responseStr = Encoding.UTF8.GetString(responseArray);
                ofdOutputParam = JsonConvert.DeserializeObject<WebClientOutputParam>(responseStr);
            }
        }
    }
}
