/*
 * Supplies the bridge service settings: the website URL and the product and website names, all
 * read from assembly info, plus a BasicHttpBinding for that URL. GetBinding reads Url on every
 * call, so the security mode always matches the URL returned at that moment.
 */
using System;
using System.Linq;
using System.ServiceModel;
using System.Xml;

namespace MelviLix.Helpers
{
    public static class BridgeUrl
    {
        public static string Url
        {
            get
            {
                return AssemblyInfo.GetAssemblyWebsiteUrl(false);
            }
        }
        public static string Brand = AssemblyInfo.GetAssemblyProduct();
        public static string Website = AssemblyInfo.GetAssemblyWebsiteName();

        public static BasicHttpBinding GetBinding(int timeout = 5)
        {
            XmlDictionaryReaderQuotas qu = new XmlDictionaryReaderQuotas();
            qu.MaxDepth = int.MaxValue;
            qu.MaxArrayLength = int.MaxValue;
            qu.MaxBytesPerRead = int.MaxValue;
            qu.MaxStringContentLength = int.MaxValue;
            qu.MaxNameTableCharCount = int.MaxValue;

            // The timeout is in seconds and applies to both send and receive; the default 5 gives
            // 00:00:05. Reader quotas are unlimited, but received messages are capped at
            // 10,000,000 bytes.
            BasicHttpBinding bind = new BasicHttpBinding() { ReceiveTimeout = new TimeSpan(0, 0, 0, timeout), SendTimeout = new TimeSpan(0, 0, 0, timeout), MaxReceivedMessageSize = 10000000, TransferMode = TransferMode.Buffered, ReaderQuotas = qu };

            if (Url.Contains("https://"))
            {
                bind.Security.Mode = BasicHttpSecurityMode.Transport;
            }

            return bind;
        }
    }
}
