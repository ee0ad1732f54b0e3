using System;
using System.IO;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using CalvaVel.Data;
using CalvaVel.Helpers;
using MelviLix.Services.Params;
using MelviLix.Services.Result;
using Newtonsoft.Json;

namespace CalvaVel
{
	/// <summary>
	/// Calls the controller's IWebService routes with plain HTTP requests and JSON bodies
	/// (Newtonsoft), at the address the profile resolved (CurrentUrl). Like CookieMessageInspector,
	/// it keeps the latest Set-Cookie of a reply and sends it as Cookie on later requests.
	/// </summary>
	public class WebClient
	{
		private string mCookie = "";

		public ConnectionProfile Profile { get; private set; }

		public WebClient(ConnectionProfile profile)
		{
			Profile = profile;
		}

		/// <summary>
		/// Version of the client installer the controller offers (GetCMClientInstallerVersion).
		/// </summary>
		public string GetServerVersion()
		{
			return Call<string>("GET", "GetCMClientInstallerVersion", null);
		}

		public LoginResult Login(LoginParams loginParams)
		{
			return Call<LoginResult>("POST", "Login", loginParams);
		}

		/// <summary>
		/// Opens the download of an installer file (Install/{path}); the caller closes the stream.
		/// </summary>
		public Stream Install(string path)
		{
			return Send("GET", "Install/" + Uri.EscapeDataString(path), null).GetResponseStream();
		}

		/// <summary>
		/// The controller's access ID as a JSON stream (GetAccessID); the caller closes the stream.
		/// </summary>
		public Stream GetAccessID()
		{
			return Send("GET", "GetAccessID", null).GetResponseStream();
		}

		private T Call<T>(string method, string route, object body)
		{
			using (var response = Send(method, route, body))
			using (var reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
				return JsonConvert.DeserializeObject<T>(reader.ReadToEnd());
		}

		private HttpWebResponse Send(string method, string route, object body)
		{
			var request = (HttpWebRequest)WebRequest.Create(Profile.CurrentUrl + route);
			request.Method = method;
			request.Accept = "application/json";
			request.ServerCertificateValidationCallback = (sender, certificate, chain, errors) => ValidCertificate(certificate);
			if (!string.IsNullOrEmpty(mCookie))
				request.Headers[HttpRequestHeader.Cookie] = mCookie;
			if (body != null)
			{
				var bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(body));
				request.ContentType = "application/json";
				using (var stream = request.GetRequestStream())
					stream.Write(bytes, 0, bytes.Length);
			}

			var response = (HttpWebResponse)request.GetResponse();
			var cookie = response.Headers[HttpResponseHeader.SetCookie];
			if (!string.IsNullOrEmpty(cookie))
				mCookie = cookie;
			return response;
		}

		private bool ValidCertificate(X509Certificate certificate)
		{
			try
			{
				new NORSAVANServiceCertValidator(Profile).Validate(new X509Certificate2(certificate));
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}
	}
}
