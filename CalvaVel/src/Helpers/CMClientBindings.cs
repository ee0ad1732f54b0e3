using System;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Xml;
using MelviLix.Services;
using CalvaVel.Data;

namespace CalvaVel.Helpers
{
	public static class CMClientBindings
	{
        public static IWebService GetWebProxy(string address, ConnectionProfile profile)
        {
            if (address.Contains("https://"))
            {
                var webFactory = new ChannelFactory<IWebService>(GetWebSslBinding(), address);

                var cookieBehavior = new CookieBehavior("");

                webFactory.Endpoint.Behaviors.Add(new WebHttpBehavior());
                webFactory.Endpoint.Behaviors.Add(cookieBehavior);

                // For HTTPS, the server certificate is checked by a NORSAVANServiceCertValidator
                // built from the profile instead of by the default chain check.
                if (webFactory.Credentials != null)
                {
                    var serviceCertAuthentication = new System.ServiceModel.Security.X509ServiceCertificateAuthentication();
                    serviceCertAuthentication.CertificateValidationMode = System.ServiceModel.Security.X509CertificateValidationMode.Custom;
                    var validator = new NORSAVANServiceCertValidator(profile);
                    serviceCertAuthentication.CustomCertificateValidator = validator;
                    webFactory.Credentials.ServiceCertificate.SslCertificateAuthentication = serviceCertAuthentication;
                }

                return webFactory.CreateChannel();
            }
            else
            {
                var webFactory = new ChannelFactory<IWebService>(GetWebBinding(), address);

                var cookieBehavior = new CookieBehavior("");

                webFactory.Endpoint.Behaviors.Add(new WebHttpBehavior());
                webFactory.Endpoint.Behaviors.Add(cookieBehavior);

                return webFactory.CreateChannel();
            }
        }
        public static System.ServiceModel.Channels.Binding GetWebBinding()
        {
            // Buffered WCF transfer requires MaxBufferSize to equal MaxReceivedMessageSize, hence
            // the matching pair. AllowCookies is off, so cookies are handled only by
            // CookieMessageInspector.
            var binding = new WebHttpBinding()
            {
                MaxBufferSize = 204003200,
                MaxReceivedMessageSize = 204003200L,
				AllowCookies = false
            };

            // Every XML reader quota is raised to int.MaxValue so that large or deeply nested
            // replies are not rejected by the reader.
            var quota = new XmlDictionaryReaderQuotas();
            quota.MaxDepth = int.MaxValue;
            quota.MaxArrayLength = int.MaxValue;
            quota.MaxBytesPerRead = int.MaxValue;
            quota.MaxStringContentLength = int.MaxValue;
            quota.MaxNameTableCharCount = int.MaxValue;
            binding.ReaderQuotas = quota;

            return binding;
        }
        public static System.ServiceModel.Channels.Binding GetWebSslBinding()
        {
            // Same limits as GetWebBinding, but with transport (TLS) security and no client or
            // proxy credentials, so the server is authenticated only through its certificate.
            var binding = new WebHttpBinding()
            {
                MaxBufferSize = 204003200,
                MaxReceivedMessageSize = 204003200L,
				AllowCookies = false,
				Security = {
					Mode = WebHttpSecurityMode.Transport,
					Transport = {
						ClientCredentialType = HttpClientCredentialType.None,
						ProxyCredentialType = HttpProxyCredentialType.None
					}
				}
			};

			var quota = new XmlDictionaryReaderQuotas();
			quota.MaxDepth = int.MaxValue;
            quota.MaxArrayLength = int.MaxValue;
            quota.MaxBytesPerRead = int.MaxValue;
            quota.MaxStringContentLength = int.MaxValue;
            quota.MaxNameTableCharCount = int.MaxValue;
			binding.ReaderQuotas = quota;

            return binding;
        }
    }
}
