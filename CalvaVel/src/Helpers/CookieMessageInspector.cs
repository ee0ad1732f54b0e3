/*
 * Keeps an HTTP session cookie across calls on one channel. Each reply's Set-Cookie header
 * replaces the stored value, and each outgoing request gets that value as its Cookie header unless
 * it already has one.
 */
using System.Net;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Dispatcher;

namespace CalvaVel.Helpers
{
    public class CookieMessageInspector : IClientMessageInspector
    {
        string cookie;
        public CookieMessageInspector(string cookie)
        {
            this.cookie = cookie;
        }

        public void AfterReceiveReply(ref Message reply, object correlationState)
        {
            var httpResponse = reply.Properties[HttpResponseMessageProperty.Name] as HttpResponseMessageProperty;
            if (httpResponse != null)
            {
                // The whole header value is stored and sent back unchanged. A reply without
                // Set-Cookie keeps the previous cookie.
                string cookie = httpResponse.Headers[HttpResponseHeader.SetCookie];
                if (!string.IsNullOrEmpty(cookie))
                {
                    this.cookie = cookie;
                }
            }
        }

        public object BeforeSendRequest(ref Message request, IClientChannel channel)
        {
            if (request.Properties.ContainsKey(HttpRequestMessageProperty.Name))
            {
                object ob;
                request.Properties.TryGetValue(HttpRequestMessageProperty.Name, out ob);
                var httpRequest = ob as HttpRequestMessageProperty;
                if (string.IsNullOrEmpty(httpRequest.Headers["Cookie"]))
                {
                    httpRequest.Headers["Cookie"] = cookie;
                }
            }
            else
            {
                // A request with no HTTP property yet gets one created, so the cookie is added
                // even while it is still the empty starting value.
                var httpRequest = new HttpRequestMessageProperty();
                httpRequest.Headers.Add("Cookie", cookie);
                request.Properties.Add(HttpRequestMessageProperty.Name, httpRequest);
            }
            return null;
        }
    }
}
