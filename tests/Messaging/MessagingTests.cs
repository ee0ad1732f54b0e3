// Messaging (004): email through SMTP and the cloud bridge, SMS through the GSM modem, push, and a
// user's alert forwarding, each against the stand-ins in stubs/ on 127.0.0.1.
using System;
using System.IO;
using Xunit;

namespace MessagingTests
{
    public class MessagingTests
    {
        [Fact]
        public void EmailGoesToTheSmtpServerAndAWrongServerIsReported()
        {
            int port = StandIn.FreePort();
            string box = Path.Combine(Path.GetTempPath(), "smtp-" + Guid.NewGuid().ToString("N"));
            using (new StandIn("SMTPSink/smtpsink.py", port.ToString(), box))
            using (var home = new MessagingHome().Start("EnableEmail", true, "SMTPServer", "127.0.0.1", "SMTPPort", port, "UseTLS", false,
                "MailFrom", "home@example.org", "DisplayName", "Home", "LogSentMessages", true))
            {
                home.Node.SendEmail("ann@example.org", "Hall", "Temp <b>21</b>");
                Assert.NotNull(home.Message("[EmailMessage] >Temp <b>21</b>< [SuccessfullySent] ann@example.org; ."));
                string mail = File.ReadAllText(Path.Combine(box, "1.eml"));
                Assert.Contains("X-Envelope-To: ann@example.org", mail);
                Assert.Contains("Subject: Hall", mail);
                Assert.Contains("text/html", mail);

                home.Messaging.SetSetting("SMTPPort", StandIn.FreePort());
                home.Node.SendEmail("ann@example.org", null, "plain");
                Assert.NotNull(home.Message("The connection to the SMTP server 127.0.0.1 failed"));
            }
            Directory.Delete(box, true);
        }
    
        [Fact]
        public void EmailWithoutSmtpGoesToTheBridgeWhichRefusesTheUnregisteredController()
        {
            using (StandIn.Bridge("[]"))
            using (var home = new MessagingHome().Start("EnableEmail", false, "LogSentMessages", true))
            {
                home.Node.SendEmail("ann@example.org", "Hall", "Door open");
                Assert.NotNull(home.Message(">Door open< to ann@example.org; . Controller 7 (M7) is not registered."));
            }
        }

        [Fact]
        public void PushReachesTheBridgeWithTheLicenceAndARefusalIsLogged()
        {
            using (var bridge = StandIn.Bridge("[{\"ID\": 7, \"MachineID\": \"M7\", \"AccessID\": \"A7\"}]"))
            using (var home = new MessagingHome().Start("LogSentMessages", true))
            {
                home.Node.SendAndroidPush("tokenA", "Window open");
                Assert.NotNull(bridge.Line("SendNotificationAndroid | tokenA | Window open"));
                Assert.NotNull(home.Message("Android push notification >Window open< [SuccessfullySent] tokenA; ."));

                home.License.MachineID = "M8";
                home.Node.SendIOSPush("tokenI", "Window open");
                Assert.NotNull(home.Message("Error sending iOS Push  >Window open< to tokenI; . Controller 7 (M8) is not registered."));
                Assert.Null(bridge.Line("SendNotificationiOS", 0));
            }
        }
    
        [Fact]
        public void SmsGoesOutInPartsAndIncomingSmsAndCallsAreHandled()
        {
            string port = Path.Combine(Path.GetTempPath(), "ttyGSM-" + Guid.NewGuid().ToString("N"));
            using (var modem = new StandIn("GSMModem/gsmmodem.py", port))
            using (var home = new MessagingHome())
            {
                home.User.SetSetting("GSMNumber", "+38641123123");
                home.Start("EnableSMS", true, "COMPort", port, "LogSentMessages", true);
                Assert.True(StandIn.Wait(() => home.Node.Connected, 20));
                Assert.True(StandIn.Wait(() => home.Node.SignalStrength == 50, 10));

                string text = new string('a', 159) + new string('b', 159) + "cc";
                home.Node.SendSMS("+38640999999", text);
                Assert.NotNull(home.Message("[SMSMessage] >cc< [SuccessfullySent] +38640999999."));
                Assert.Equal(new[] { "TEXT " + new string('a', 159), "TEXT " + new string('b', 159), "TEXT cc" }, modem.Lines.FindAll(l => l.StartsWith("TEXT ")));

                modem.Send("sms +38641123123 Lights ON");
                Assert.True(StandIn.Wait(() => ((DorroFen.User)home.User.NodeObject).ReceivedSMS == "lights on", 10));
                Assert.NotNull(modem.Line("AT+CMGD=1"));

                modem.Send("call +38641123123");
                Assert.NotNull(home.Message("[IncomingCallReceivedFrom] +38641123123."));
                Assert.NotNull(modem.Line("ATH"));
            }
        }
    }
}
