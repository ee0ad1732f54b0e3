using System.Net;

namespace MelviLix.Drivers
{
    /// <summary>
    /// An HTTP request for NORSAVANHttpClient. The response fields are filled in before OnSent.
    /// </summary>
    public class HttpQueueObject : QueueItem
    {
        public HttpWebRequest Request { get; set; }
        public string Method { get; set; }
        public int Timeout { get; set; }
        public byte[] DataToPost { get; set; }
        public HttpStatusCode StatusCode { get; set; }
        public WebHeaderCollection ResponseHeaders { get; set; }
        public byte[] ResponseBytes { get; set; }
        public string ResponseContent { get; set; }

        /// <param name="name">Name written to the debug log.</param>
        /// <param name="url">Request address.</param>
        /// <param name="method">GET, POST or PUT.</param>
        /// <param name="dataToPost">Body of a POST or PUT.</param>
        /// <param name="timeout">Milliseconds to wait for the response.</param>
        public HttpQueueObject(string name, string url, string method = "GET", byte[] dataToPost = null, int timeout = 5000)
            : base(name, dataToPost ?? new byte[0])
        {
            Method = method;
            Timeout = timeout;
            DataToPost = Data;
            Request = (HttpWebRequest) WebRequest.Create(url);
            Request.Method = method;
            Request.Timeout = timeout;
        }
    }
}
