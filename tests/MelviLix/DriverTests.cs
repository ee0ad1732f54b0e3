// Device driver bases of MelviLix, each driven by a small driver as a plugin writes one, on 127.0.0.1.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using MelviLix.Drivers;
using MelviLix.Plugin;
using Xunit;

namespace MelviLixTests
{
    /// <summary>Bytes a driver or a peer received, as text.</summary>
    public class Inbox
    {
        readonly StringBuilder mText = new StringBuilder();

        public void Add(byte[] data)
        {
            lock (mText) { mText.Append(Encoding.ASCII.GetString(data)); Monitor.PulseAll(mText); }
        }

        public string WaitFor(int length, int ms = 5000)
        {
            var sw = Stopwatch.StartNew();
            lock (mText)
            {
                while (mText.Length < length && sw.ElapsedMilliseconds < ms) Monitor.Wait(mText, 50);
                return mText.ToString();
            }
        }
    }

    public class DriverTests
    {
        class TcpDevice : NORSAVANTcpClient
        {
            public readonly Inbox Inbox = new Inbox();
            public TcpDevice(int port) : base(new NodeBaseDevice(), "127.0.0.1", port) { }
            public override void OnReceive(byte[] data) => Inbox.Add(data);
        }

        class TcpServerDevice : NORSAVANTcpServer
        {
            public readonly Inbox Inbox = new Inbox();
            public readonly BlockingCollection<Socket> Accepted = new BlockingCollection<Socket>();
            public TcpServerDevice(int port = 0) : base(new NodeBaseDevice(), port) { }
            public override void OnAccept(Socket socket) => Accepted.Add(socket);
            public override void OnReceive(byte[] data, int length, Socket handler) => Inbox.Add(data);
        }

        class UdpDevice : NORSAVANUdpClient
        {
            public readonly Inbox Inbox = new Inbox();
            public IPEndPoint Sender;
            public UdpDevice(int remotePort) : base(new NodeBaseDevice(), "127.0.0.1", remotePort, 0) { }
            public override void OnReceive(byte[] data, int length, IPEndPoint sender) { Sender = sender; Inbox.Add(data); }
        }

        class HttpDevice : NORSAVANHttpClient
        {
            public readonly BlockingCollection<HttpQueueObject> Done = new BlockingCollection<HttpQueueObject>();
            public HttpDevice() : base(new NodeBaseDevice()) { }
            public override void OnSent(QueueItem item) { Done.Add((HttpQueueObject)item); base.OnSent(item); }
        }

        class SerialDevice : NORSAVANSerialClient
        {
            public readonly Inbox Inbox = new Inbox();
            public SerialDevice(string port) : base(new NodeBaseDevice(), port, 9600, 8, Parity.None, StopBits.One, Handshake.None, 0) { }
            public override void OnReceive(SerialPort port)
            {
                var data = new byte[port.BytesToRead];
                port.Read(data, 0, data.Length);
                Inbox.Add(data);
            }
        }

        static QueueItem Item(string text) => new QueueItem(text, Encoding.ASCII.GetBytes(text));

        [Fact]
        public void TcpClientTalksToTcpServer()
        {
            var server = new TcpServerDevice();
            Assert.True(server.Bind());
            var client = new TcpDevice(server.Port);
            try
            {
                client.SendCommand(Item("A"));
                client.Connect();
                client.SendCommand(Item("B"));
                client.SendCommand(Item("C"));
                Assert.Equal("ABC", server.Inbox.WaitFor(3));
                client.Write("D", Encoding.ASCII.GetBytes("D"));
                Assert.Equal("ABCD", server.Inbox.WaitFor(4));
                server.Send(server.Accepted.Take(), Encoding.ASCII.GetBytes("ok"));
                Assert.Equal("ok", client.Inbox.WaitFor(2));
            }
            finally
            {
                client.Disconnect();
                server.Stop();
            }
        }

        [Fact]
        public void FailedConnectIsRetriedAfterTheDelayButNotAfterDisconnect()
        {
            int port = MessagingTests.StandIn.FreePort();
            var retried = new TcpDevice(port);
            var stopped = new TcpDevice(port);
            retried.SendCommand(Item("A"));
            stopped.SendCommand(Item("B"));
            retried.Connect();
            stopped.Connect();
            Thread.Sleep(500);
            stopped.Disconnect();
            stopped.Reconnect("after disconnect");
            var server = new TcpServerDevice(port);
            Assert.True(server.Bind());
            try
            {
                Assert.Equal("A", server.Inbox.WaitFor(1, 8000));
                Thread.Sleep(1500);
                Assert.Equal("A", server.Inbox.WaitFor(1));
                Assert.Equal(1, server.Accepted.Count);
            }
            finally
            {
                retried.Disconnect();
                server.Stop();
            }
        }

        [Fact]
        public void UdpClientSendsAndReceivesDatagrams()
        {
            using (var peer = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                var device = new UdpDevice(((IPEndPoint)peer.Client.LocalEndPoint).Port);
                peer.Client.ReceiveTimeout = 5000;
                IPEndPoint from = null;
                try
                {
                    device.SendCommand(Item("A"));
                    device.Connect();
                    Assert.Equal("A", Encoding.ASCII.GetString(peer.Receive(ref from)));
                    device.Write("B", Encoding.ASCII.GetBytes("B"));
                    Assert.Equal("B", Encoding.ASCII.GetString(peer.Receive(ref from)));
                    peer.Send(Encoding.ASCII.GetBytes("ok"), 2, new IPEndPoint(IPAddress.Loopback, from.Port));
                    Assert.Equal("ok", device.Inbox.WaitFor(2));
                    Assert.Equal(peer.Client.LocalEndPoint, device.Sender);
                }
                finally
                {
                    device.Disconnect();
                }
            }
        }

        [Fact]
        public void HttpClientGetPostAndNotFound()
        {
            var url = "http://127.0.0.1:" + MessagingTests.StandIn.FreePort() + "/";
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add(url);
                listener.Start();
                Task.Run(() =>
                {
                    for (int i = 0; i < 3; i++)
                    {
                        var ctx = listener.GetContext();
                        var text = ctx.Request.HttpMethod + " " + ctx.Request.Url.PathAndQuery + " " + new StreamReader(ctx.Request.InputStream).ReadToEnd();
                        ctx.Response.StatusCode = ctx.Request.Url.AbsolutePath == "/missing" ? 404 : 200;
                        var body = Encoding.ASCII.GetBytes(text);
                        ctx.Response.OutputStream.Write(body, 0, body.Length);
                        ctx.Response.Close();
                    }
                });
                var device = new HttpDevice();
                device.Connect();
                device.SendRequest(new HttpQueueObject("get", url + "state?x=1"));
                device.SendRequest(new HttpQueueObject("post", url + "set", "POST", Encoding.ASCII.GetBytes("on")));
                device.SendRequest(new HttpQueueObject("missing", url + "missing"));
                var done = Enumerable.Range(0, 3).Select(i => device.Done.TryTake(out var q, 5000) ? q.StatusCode + " " + q.ResponseContent : "timeout").ToList();
                Assert.Equal(new[] { "OK GET /state?x=1 ", "OK POST /set on", "NotFound " }, done);
                device.Disconnect();
            }
        }

        [Fact]
        public void SerialClientTalksOverAPseudoTerminal()
        {
            var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "melvilix-" + Guid.NewGuid().ToString("N"))).FullName;
            Process socat = null;
            try
            {
                // Mono opens the pseudo-terminal only with stubs/ptyserial loaded (LD_PRELOAD, set by tests/run.sh).
                socat = Process.Start(new ProcessStartInfo("socat", "pty,raw,echo=0,link=" + dir + "/ttyA pty,raw,echo=0,link=" + dir + "/ttyB") { UseShellExecute = false });
                for (int i = 0; i < 50 && !File.Exists(dir + "/ttyB"); i++) Thread.Sleep(100);
                var device = new SerialDevice(dir + "/ttyA");
                // Two streams: Mono's read-write FileStream sends what it read back out with the next write.
                using (var peer = new FileStream(dir + "/ttyB", FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                using (var peerOut = new FileStream(dir + "/ttyB", FileMode.Open, FileAccess.Write, FileShare.ReadWrite))
                {
                    device.SendCommand(Item("AT"));
                    device.Connect();
                    var read = new byte[2];
                    var reading = Task.Run(() => peer.Read(read, 0, 2));
                    Assert.True(reading.Wait(5000));
                    Assert.Equal("AT", Encoding.ASCII.GetString(read, 0, reading.Result));
                    peerOut.Write(Encoding.ASCII.GetBytes("OK"), 0, 2);
                    peerOut.Flush();
                    Assert.Equal("OK", device.Inbox.WaitFor(2));
                    device.Disconnect();
                }
            }
            finally
            {
                if (socat != null) { socat.Kill(); socat.WaitForExit(); }
                Directory.Delete(dir, true);
            }
        }
    }
}
