// Helpers of the client-server tests: the client as Program.Main starts it (ClientForm, shown, with its app
// data in a new temp folder through XDG_CONFIG_HOME) and the server stand-in (NORSAVANServer) in this
// process on a free 127.0.0.1 port.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using CalvaVel.Data;
using LorveVel;
using MelviLix.Helpers;
using MelviLix.Helpers.Serialization;
using MessagingTests;
using NORSAVANServer;

namespace ClientServerTests
{
    internal class ClientHome : IDisposable
    {
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "client-" + Guid.NewGuid().ToString("N"));
        public readonly int Port = StandIn.FreePort();
        readonly SynchronizationContext mContext = SynchronizationContext.Current;
        public Server Server;
        public ClientForm Form;

        public ClientHome()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Dir, "config"));
        }

        public string Url => "http://127.0.0.1:" + Port + "/";

        /// <summary>The server stand-in on Port (user "User", password "Pass"), by default of the client's own version.</summary>
        public Server StartServer(string version = null, string accessID = null)
        {
            Server = new Server { Version = version ?? AssemblyInfo.GetInstalledVersion(), AccessID = accessID };
            Server.Start(Port, Path.Combine(Dir, "server"));
            return Server;
        }

        /// <summary>A manual profile of the stand-in as the command line's -profile: carries it.</summary>
        public string ProfileArg(string password = "Pass") =>
            "-profile:" + Convert.ToBase64String(Encoding.UTF8.GetBytes(NorsavanSerializer.Serialize(Profile(password))));

        public ConnectionProfile Profile(string password = "Pass") =>
            new ConnectionProfile(true) { Name = "Home", ServerUrl = Url, Password = password };

        /// <summary>The client as Program.Main starts it, shown.</summary>
        public ClientForm Start(params string[] args)
        {
            Form = new ClientForm(args);
            Form.Show();
            Application.DoEvents();
            return Form;
        }

        /// <summary>Waits, handling the UI's messages, until the condition holds.</summary>
        public static bool Until(Func<bool> condition, int seconds = 20)
        {
            for (var end = DateTime.Now.AddSeconds(seconds); DateTime.Now < end; Thread.Sleep(20))
            {
                Application.DoEvents();
                if (condition()) return true;
            }
            return false;
        }

        /// <summary>Runs open, which shows a modal dialog; answer gets the dialog until it returns true.</summary>
        public static void Dialog(Action open, Func<Form, bool> answer)
        {
            var seen = Application.OpenForms.Cast<Form>().ToList();
            bool answered = false, closed = false;
            // Posted to the UI thread by a polling thread: under Mono a Timer can stop ticking in a
            // modal loop after an earlier dialog.
            var pump = new Control();
            pump.CreateControl();
            var poll = new Thread(() =>
            {
                for (; !closed; Thread.Sleep(100))
                    pump.BeginInvoke(new MethodInvoker(() =>
                    {
                        var dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => !seen.Contains(f) && f.Visible);
                        if (dialog != null && !answered && !closed) answered = answer(dialog);
                    }));
            }) { IsBackground = true };
            poll.Start();
            open();
            closed = true;
            poll.Join();
            Application.DoEvents();
            pump.Dispose();
            if (!answered) throw new Exception("No dialog was answered.");
        }

        /// <summary>A private field of the screens, as the user sees the control.</summary>
        public static T Get<T>(object owner, string field)
        {
            for (var type = owner.GetType(); type != null; type = type.BaseType)
            {
                var info = type.GetField(field, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
                if (info != null) return (T)info.GetValue(owner);
            }
            throw new MissingFieldException(owner.GetType().Name, field);
        }

        /// <summary>Clicks a control (a field of owner) as the user would.</summary>
        public static void Click(object owner, string field) => Raise(Get<Control>(owner, field), "OnClick");

        public static void Raise(Control control, string method = "OnClick") =>
            typeof(Control).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(EventArgs) }, null).Invoke(control, new object[] { EventArgs.Empty });

        public void Dispose()
        {
            // The login and install threads end first (their last status goes to the screens), then the
            // client is disposed, not closed: closing it exits the application.
            foreach (var connection in Form == null ? new string[0] : new[] { "mConnection", "mInstallConnection" })
            {
                var thread = Get<Thread>(Get<object>(Form.ConnectionPanel, connection), "mConnectionThread");
                Until(() => thread == null || !thread.IsAlive);
            }
            Form?.ConnectionPanel.Dispose();
            Form?.Dispose();
            Server?.Stop();
            // The test's own context again: xunit's continuations must not go to the UI's.
            SynchronizationContext.SetSynchronizationContext(mContext);
        }
    }
}
