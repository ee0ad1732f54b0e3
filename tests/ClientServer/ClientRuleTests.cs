// The rules of the client's login against the server stand-in: the statuses it reports, the
// version comparison and the session cookie of the login sent on later calls.
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using CalvaVel.Panels;
using LorveVel.Connection;
using MelviLix.Helpers;
using MelviLix.Services.Params;
using MessagingTests;
using Xunit;

namespace ClientServerTests
{
    public class ClientRuleTests
    {
        [Fact]
        public void LoginWhileTheServerLoadsItsConfigurationIsAConnectionError()
        {
            using (var home = new ClientHome())
            {
                home.StartServer().ConfigurationLoading = true;
                var login = new ClientLogin { DeviceName = "Hall" };
                var states = new List<ConnectionStatusFormState>();
                login.SetConnectionStatus += (state, message) => { lock (states) states.Add(state); };
                login.Connect(home.Profile());
                Assert.True(ClientHome.Until(() => { lock (states) return states.Contains(ConnectionStatusFormState.ConnectionError); }));
                Assert.Equal("ConfigurationLoading", login.LoginData.Status);
            }
        }

        [Theory]
        [InlineData("4.12.2", "4.12.1", true)]
        [InlineData("4.13.0", "4.12.9", true)]
        [InlineData("5.0.0", "4.99.99", true)]
        [InlineData("4.12.1", "4.12.1", false)]
        [InlineData("4.11.9", "4.12.1", false)]
        [InlineData("3.99.99", "4.0.0", false)]
        [InlineData("", "4.12.1", false)]
        public void OnlyANewerServerVersionAsksForTheUpdate(string server, string installed, bool newer)
        {
            Assert.Equal(newer, VersionComparer.ServerVersionNewer(server, installed));
        }

        [Fact]
        public void LoginCookieIsSentOnLaterCalls()
        {
            using (var home = new ClientHome())
            {
                home.StartServer();
                var profile = home.Profile();
                profile.GetServerAddress();
                var client = new CalvaVel.WebClient(profile);
                var session = client.Login(new LoginParams { UserName = "User", Password = "Pass", DeviceName = "Hall", OS = "Windows" }).SessionID;

                // The later call goes to a listener that shows what the client sends.
                var listener = new HttpListener();
                profile.CurrentUrl = "http://127.0.0.1:" + StandIn.FreePort() + "/";
                listener.Prefixes.Add(profile.CurrentUrl);
                listener.Start();
                try
                {
                    var request = listener.GetContextAsync();
                    var version = Task.Run(() => client.GetServerVersion());
                    Assert.True(request.Wait(10000));
                    Assert.Equal(session, request.Result.Request.Cookies["NORSAVANSession"]?.Value);
                    request.Result.Response.Close(Encoding.UTF8.GetBytes("\"1.2.3\""), false);
                    Assert.Equal("1.2.3", version.Result);
                }
                finally
                {
                    listener.Close();
                }
            }
        }
    }
}
