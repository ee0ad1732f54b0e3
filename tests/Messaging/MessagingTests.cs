// Messaging: email through SMTP and the cloud bridge, SMS through the GSM modem, push, and a
// user's alert forwarding, each against the stand-ins in stubs/ on 127.0.0.1.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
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

                // Stopped while a mail waits on a server that then drops it: the failure is reported.
                var silent = new TcpListener(IPAddress.Loopback, 0);
                silent.Start();
                home.Messaging.SetSetting("SMTPPort", ((IPEndPoint)silent.LocalEndpoint).Port);
                home.Node.SendEmail("bob@example.org", null, "late");
                using (silent.AcceptSocket())
                    home.Node.Stop();
                silent.Stop();
                Assert.NotNull(home.Message("Could not send the email message to: 'bob@example.org; '."));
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
        public void SmsGoesOutAndIncomingSmsAndCallsAreHandled()
        {
            string port;
            using (var modem = StandIn.Modem(out port))
            using (var home = new MessagingHome())
            {
                home.User.SetSetting("GSMNumber", "+38641123123");
                home.Start("EnableSMS", true, "COMPort", port, "LogSentMessages", true);
                Assert.True(StandIn.Wait(() => home.Node.Connected && home.Node.SignalStrength == 50 && home.Node.SIMPresent, 20));

                home.Node.SendSMS("+38640999999", "Door open");
                Assert.NotNull(home.Message("[SMSMessage] >Door open< [SuccessfullySent] +38640999999."));
                Assert.NotNull(modem.Line("AT+CMGS=\"+38640999999\""));
                Assert.NotNull(modem.Line("TEXT Door open"));

                modem.Send("sms +38641123123 Lights ON");
                Assert.True(StandIn.Wait(() => ((DorroFen.User)home.User.NodeObject).ReceivedSMS == "lights on", 10));
                Assert.NotNull(modem.Line("AT+CMGD=1"));
                // A text with a word that the modem also sends is still the text.
                modem.Send("sms +38641123123 RING ME ERROR");
                Assert.True(StandIn.Wait(() => ((DorroFen.User)home.User.NodeObject).ReceivedSMS == "ring me error", 10));

                modem.Send("call +38641123123");
                Assert.NotNull(home.Message("[IncomingCallReceivedFrom] +38641123123."));
                Assert.NotNull(modem.Line("ATH"));
            }
        }

        [Fact]
        public void AlertIsForwardedToEmailSmsAndPushAsTheUserAsks()
        {
            string port;
            using (var bridge = StandIn.Bridge("[{\"ID\": 7, \"MachineID\": \"M7\", \"AccessID\": \"A7\"}]"))
            using (var modem = StandIn.Modem(out port))
            using (var home = new MessagingHome())
            {
                home.User.SetSetting("EmailAddress", "ann@example.org");
                home.User.SetSetting("GSMNumber", "+38641123123");
                home.Start("EnableSMS", true, "COMPort", port);
                Assert.True(StandIn.Wait(() => home.Node.Connected, 20));
                var user = (DorroFen.User)home.User.NodeObject;
                user.SetClientDevice("127.0.0.1", "phone", "Android", "tokenA");
                user.SetClientDevice("127.0.0.1", "pad", "iOS", "tokenI");

                user.SendAlert(new MelviLix.ValueTypes.CMString("Smoke"));
                Assert.NotNull(bridge.Line("SendEmail | ann@example.org | Alert | Smoke"));
                Assert.NotNull(bridge.Line("SendNotificationAndroid | tokenA | Smoke"));
                Assert.NotNull(bridge.Line("SendNotificationiOS | tokenI | Smoke"));
                Assert.NotNull(modem.Line("TEXT Smoke"));
            }
        }

        [Fact]
        public void LongSmsIsCutInto159CharacterParts()
        {
            string port;
            using (var modem = StandIn.Modem(out port))
            using (var home = new MessagingHome().Start("EnableSMS", true, "COMPort", port))
            {
                Assert.True(StandIn.Wait(() => home.Node.Connected, 20));
                home.Node.SendSMS("+1", new string('a', 159) + new string('b', 159) + new string('c', 82));
                home.Node.SendSMS("+2", new string('d', 159) + "e");
                home.Node.SendSMS("+3", new string('f', 159) + "\r\n");
                Assert.NotNull(modem.Line("TEXT f"));
                Assert.Equal(new[] { "a159", "b159", "c82", "d159", "e1", "f159" },
                    modem.Lines.FindAll(l => l.StartsWith("TEXT ")).ConvertAll(l => l[5] + (l.Length - 5).ToString()));
            }
        }

        [Fact]
        public void IncomingSmsReachesOnlyUsersWithExactlyThatNumber()
        {
            using (var home = new MessagingHome())
            {
                var other = home.User.Parent.AddSubnode("Bob", "DorroFen.User, DorroFen");
                home.User.SetSetting("GSMNumber", "+38641123123");
                other.SetSetting("GSMNumber", "041123123");
                home.Start();
                ((DorroFen.Users)home.User.Parent.NodeObject).OnGSMModemIncomingSMS("+38641123123", "Heat ON");
                Assert.Equal("heat on", ((DorroFen.User)home.User.NodeObject).ReceivedSMS);
                Assert.Equal("", ((DorroFen.User)other.NodeObject).ReceivedSMS);
            }
        }

        [Fact]
        public void SignalStrengthIsScaledToPercentAndNoSignalMarksItLost()
        {
            using (var home = new MessagingHome().Start())
            {
                var modem = new DorroFen.Drivers.GSMModemDriver(home.Node);
                modem.ProcessCommand("+CSQ: 15,99\r\n");
                Assert.Equal(50, home.Node.SignalStrength);
                modem.ProcessCommand("+CSQ: 20,99\r\n");
                Assert.Equal(67, home.Node.SignalStrength);
                modem.ProcessCommand("+CSQ: 99,99\r\n");
                Assert.Equal(new object[] { 0, true }, new object[] { home.Node.SignalStrength, home.Node.SignalLost });
                Assert.NotNull(home.Message("[GSMSignalLost]", 0));
                modem.ProcessCommand("+CSQ: 24,99\r\n");
                Assert.Equal(new object[] { 80, false }, new object[] { home.Node.SignalStrength, home.Node.SignalLost });
                Assert.NotNull(home.Message("[GSMSignalOK]", 0));
            }
        }

        [Fact]
        public void ModemThatStopsAnsweringFailsTheSmsAndIsReconnected()
        {
            string port;
            using (var modem = StandIn.Modem(out port))
            using (var home = new MessagingHome().Start("EnableSMS", true, "COMPort", port))
            {
                Assert.True(StandIn.Wait(() => home.Node.Connected && home.Node.SignalStrength == 50, 20));
                modem.Send("mute 1");
                home.Node.SendSMS("+1", "lost");
                Assert.NotNull(home.Message("[CannotSendSMS]>lost< [To] +1.", 10));
                Assert.True(StandIn.Wait(() => !home.Node.Connected, 5));
                modem.Send("mute 0");
                Assert.True(StandIn.Wait(() => home.Node.Connected, 30));
                Assert.Equal(2, modem.Lines.FindAll(l => l == "ATZ").Count);
            }
        }

        [Fact]
        public void MissingSimIsReportedAndClearedWhenTheModemHasOne()
        {
            string port;
            using (var modem = StandIn.Modem(out port))
            using (var home = new MessagingHome())
            {
                modem.Send("sim 0");
                home.Start("EnableSMS", true, "COMPort", port);
                Assert.NotNull(home.Message("[SIMCard]", 20));
                Assert.False(home.Node.SIMPresent);
                modem.Send("sim 1");
                Assert.True(StandIn.Wait(() => home.Node.Connected && home.Node.SIMPresent, 20));
            }
        }
    }
}
