// Plain stand-in for the home-automation server (NORSAVANServer), which is not in the repository.
// It does what the server does for the plugins and no more: IServer for the nodes, the Building
// tree loaded or made, started and saved, and the client's IWebService routes on 127.0.0.1.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization;
using System.Text;
using System.Threading;
using DorroFen;
using DorroFen.ClientDevices;
using MelviLix.Data;
using MelviLix.Helpers;
using MelviLix.Interfaces;
using MelviLix.Log;
using MelviLix.Log.Common;
using MelviLix.Log.Data;
using MelviLix.NameSpace;
using MelviLix.Network;
using MelviLix.Services;
using MelviLix.Services.Params;
using MelviLix.Services.Result;
using Newtonsoft.Json;

namespace NORSAVANServer
{
    /// <summary>
    /// The server stand-in. Start(port, dataPath) loads the plugins beside this assembly, loads or
    /// makes the Building, starts it and listens on 127.0.0.1; Stop() stops and saves it.
    /// </summary>
    public class Server : IServer
    {
        #region Fields

        private const string SessionCookie = "NORSAVANSession";

        [ThreadStatic]
        private static string mCurrentDevice;

        private readonly License2 mLicense = new License2();
        private readonly ConcurrentDictionary<string, LoginResult> mSessions = new ConcurrentDictionary<string, LoginResult>();
        private readonly ConcurrentDictionary<string, string> mSessionDevices = new ConcurrentDictionary<string, string>();
        private readonly Dictionary<string, Func<HttpListenerContext, string, object>> mRoutes;
        private NetworkSettings mNetworkSettings;
        private HttpListener mListener;
        private UdpClient mDiscovery;
        private Timer mSaveTimer;
        private DateTime mLastCheckTime = DateTime.Now;
        private string mDataPath;

        #endregion

        public Server()
        {
            // Key: method and first path segment; the handler gets the rest of the path.
            mRoutes = new Dictionary<string, Func<HttpListenerContext, string, object>>
            {
                { "GET ", (c, a) => Page(c) },
                { "GET GetInstallerVersion", (c, a) => Version },
                { "GET GetCMClientInstallerVersion", (c, a) => Version },
                { "GET GetAccessID", (c, a) => JSSer.SerializeStreamJ(mLicense.AccessID) },
                { "GET Install", (c, a) => File.OpenRead(System.IO.Path.Combine(ServerPath, System.IO.Path.GetFileName(a))) },
                { "GET Logout", (c, a) => Logout(c) },
                { "POST Login", (c, a) => Login(c, Read<LoginParams>(c)) },
                { "POST Voice", (c, a) => VoiceRoutes.Answer(Configuration, c, a) },
                { "POST CallFunction", (c, a) => Web(() => CallFunction(Read<CallFunctionParams>(c))) },
                { "POST SetValue", (c, a) => Web(() => SetValue(Read<SetValueParams>(c))) },
                { "POST GetValue", (c, a) => GetValue(Read<GetValueParams>(c)) }
            };
        }

        #region Properties

        /// <summary>
        /// The version the version routes and LoginResult report.
        /// </summary>
        public string Version { get; set; } = "1.0.0.0";

        /// <summary>
        /// The access ID of the licence held, which GetAccessID answers; the licence stays unregistered.
        /// </summary>
        public string AccessID
        {
            get { return mLicense.AccessID; }
            set { mLicense.AccessID = value; }
        }

        /// <summary>
        /// While set, Login answers "ConfigurationLoading", as the server does while it loads its
        /// configuration; RestartConfiguration sets it for its run.
        /// </summary>
        public bool ConfigurationLoading { get; set; }

        public string BuildingPath => System.IO.Path.Combine(mDataPath, "Building.norsavan");

        public string ServerPath => System.IO.Path.GetDirectoryName(typeof(Server).Assembly.Location);

        public NamespaceBrowser NameSpaceBrowser { get; set; }

        public NodeHost Configuration { get; set; }

        public SQLiteServerLog ServerLog { get; set; }

        public License2 License => mLicense;

        /// <summary>
        /// Made without its constructor, which probes the network: the stand-in's address is 127.0.0.1.
        /// </summary>
        public NetworkSettings NetworkSettings
        {
            get
            {
                if (mNetworkSettings == null)
                {
                    mNetworkSettings = (NetworkSettings)FormatterServices.GetUninitializedObject(typeof(NetworkSettings));
                    mNetworkSettings.Adapter = new NetworkAdapterSettings();
                    mNetworkSettings.LocalIP = IPAddress.Loopback;
                }
                return mNetworkSettings;
            }
            set { mNetworkSettings = value; }
        }

        #endregion

        #region Start and stop

        public void Start(int port, string dataPath)
        {
            mDataPath = dataPath;
            Directory.CreateDirectory(dataPath);

            ServerLog = new SQLiteServerLog();
            ServerLog.CreateLogDatabase(dataPath, "Data Source=" + System.IO.Path.Combine(dataPath, "Log.db") + ";Version=3;", this);

            NameSpaceBrowser = new NamespaceBrowser();
            NameSpaceBrowser.LoadPluginsServer(ServerPath);

            if (File.Exists(BuildingPath))
                Configuration = ConfigurationHelper.LoadFrom(this, BuildingPath, false);
            if (Configuration == null)
                Configuration = NewBuilding();

            Configuration.Init(this, dataPath);
            Configuration.Init();
            Configuration.Start();
            // As the server does: the media library mirrors its folders and the template tree is filled, once the nodes run.
            ((DorroFen.Media)Configuration.Nodes[0].Nodes.Find(x => x.NodeObject is DorroFen.Media).NodeObject).InitMedia(false);
            ((DorroFen.Templates)Configuration.TemplatesHost.NodeObject).InitTemplates();

            mSaveTimer = new Timer(x => { CheckDateTime(); Configuration.SaveChangedValues(); }, null, 60000, 60000);

            mListener = new HttpListener();
            mListener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            mListener.Start();
            new Thread(Listen) { IsBackground = true }.Start();

            mDiscovery = new UdpClient(new IPEndPoint(IPAddress.Loopback, ServerDiscoveryCommon.REQUESTPORT));
            new Thread(AnswerDiscovery) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            mListener.Stop();
            mListener.Close();
            mDiscovery.Close();
            mSaveTimer.Dispose();

            Configuration.Abort();
            Configuration.Stop();
            Configuration.SaveChangedValues();
            ReliableSerialization.Save(this, Configuration, BuildingPath);
            ServerLog.CloseDatabase();
        }

        /// <summary>
        /// The layout NodeHost expects by index: [0] General, [1] Devices, [2] Tasks, [3] Themes.
        /// </summary>
        public static NodeHost NewBuilding()
        {
            NodeHost building = new NodeHost("Building", "DorroFen.Building, DorroFen");
            NodeHost general = Add(building, "General", "General");
            Add(Add(general, "Users", "Users"), "User", "User");
            Add(general, "Messaging", "Messaging");
            Add(general, "Translations", "Translations");
            Add(general, "Templates", "Templates");
            Add(general, "Files", "Media");
            Add(general, "Time", "Time");
            Add(general, "Sun", "Sun");
            Add(general, "Web", "Sources");
            Add(general, "API", "API");
            Add(building, "Devices", "Devices");
            Add(building, "Tasks", "Tasks");
            Add(building, "Themes", "Themes");
            return building;
        }

        private static NodeHost Add(NodeHost parent, string name, string type)
        {
            NodeHost node = new NodeHost(name, "DorroFen." + type + ", DorroFen");
            parent.Nodes.Add(node);
            return node;
        }

        #endregion

        #region IServer

        public void LogDeviceMessage(MessageType type, string assembly, string device, string message, Exception ex)
        {
            DevicesLog log = new DevicesLog(type, assembly, device, ex == null ? message : message + " " + ex.Message);
            Console.WriteLine(type + " " + device + ": " + log.Message);
            ServerLog?.LogMessage(log);
            try
            {
                (Configuration?.NodeObject as Building)?.OnServerMessageSend(assembly, log);
            }
            catch (Exception)
            {
            }
        }

        public void LogUserMessage(UserLogSourceType type, string user, string message)
        {
            ServerLog.LogMessage(new UsersLog(type, user, message));
        }

        public void LogConfigMessage(AdminLogSourceType type, string user, string message)
        {
            ServerLog.LogMessage(new AdminLog(type, user, message));
        }

        public void RestartConfiguration()
        {
            ConfigurationLoading = true;
            Configuration.Abort();
            Configuration.Stop();
            Configuration.Init(this, mDataPath);
            Configuration.Init();
            Configuration.Start();
            ConfigurationLoading = false;
        }

        /// <summary>
        /// The stand-in has no update source: none are available.
        /// </summary>
        public UpdateData GetUpdates()
        {
            return new UpdateData { AvailablePlugins = new PluginData[0], AvailableInstallers = new InstallerData[0] };
        }

        public UpdateData RefreshUpdates()
        {
            return GetUpdates();
        }

        public void UpdateSystem()
        {
        }

        public void InstallBeta()
        {
        }

        public License2 GetLicense()
        {
            return mLicense;
        }

        public License2 RefreshLicense()
        {
            return mLicense;
        }

        /// <summary>
        /// A clock set back since the last check moves the stored times back with it.
        /// </summary>
        public void CheckDateTime()
        {
            DateTime now = DateTime.Now;
            if (now < mLastCheckTime)
            {
                ServerLog.ClockSentBackInTime(now);
                mLicense.ClockSentBackInTime(now);
                Configuration.ClockSentBackInTime(now);
            }
            mLastCheckTime = now;
        }

        /// <summary>
        /// The client device of the session the current request came with (its node name).
        /// </summary>
        public string GetCurrentDeviceName()
        {
            return mCurrentDevice;
        }

        #endregion

        #region LAN discovery

        /// <summary>
        /// Answers ServerDiscoveryCommon requests (on 127.0.0.1 only) with RESPONSEIDENTIFIER and
        /// the Building's name, sent to the asker's RESPONSEPORT.
        /// </summary>
        private void AnswerDiscovery()
        {
            try
            {
                while (true)
                {
                    IPEndPoint from = new IPEndPoint(IPAddress.Any, 0);
                    byte[] request = mDiscovery.Receive(ref from);
                    if (request.Length < 4 || ServerDiscoveryCommon.ReadIntFromByteArray(request, 0) != ServerDiscoveryCommon.REQUESTIDENTIFIER)
                        continue;
                    byte[] name = ServerDiscoveryCommon.ObjectToByteArray(Configuration.Name);
                    byte[] answer = new byte[4 + name.Length];
                    ServerDiscoveryCommon.WriteIntToByteArray(answer, 0, ServerDiscoveryCommon.RESPONSEIDENTIFIER);
                    name.CopyTo(answer, 4);
                    mDiscovery.Send(answer, answer.Length, new IPEndPoint(from.Address, ServerDiscoveryCommon.RESPONSEPORT));
                }
            }
            catch (Exception)
            {
            }
        }

        #endregion

        #region Web routes

        private void Listen()
        {
            while (mListener.IsListening)
            {
                try
                {
                    HttpListenerContext context = mListener.GetContext();
                    ThreadPool.QueueUserWorkItem(x => Answer(context));
                }
                catch (Exception)
                {
                }
            }
        }

        private void Answer(HttpListenerContext context)
        {
            HttpListenerResponse response = context.Response;
            try
            {
                string path = context.Request.Url.AbsolutePath.TrimStart('/');
                int slash = path.IndexOf('/');
                string name = slash < 0 ? path : path.Substring(0, slash);
                Func<HttpListenerContext, string, object> route;
                if (!mRoutes.TryGetValue(context.Request.HttpMethod + " " + name, out route))
                {
                    response.StatusCode = 404;
                    return;
                }

                LoginResult session;
                Cookie cookie = context.Request.Cookies[SessionCookie];
                mCurrentDevice = cookie != null && mSessions.TryGetValue(cookie.Value, out session) ? session.DeviceName : null;

                object result = route(context, slash < 0 ? "" : Uri.UnescapeDataString(path.Substring(slash + 1)));
                if (result is Stream)
                {
                    if (response.ContentType == null)
                        response.ContentType = "application/octet-stream";
                    using (Stream stream = (Stream)result)
                        stream.CopyTo(response.OutputStream);
                }
                else if (result != null)
                {
                    byte[] bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(result, new AddressAsText()));
                    response.ContentType = "application/json; charset=utf-8";
                    response.OutputStream.Write(bytes, 0, bytes.Length);
                }
            }
            catch (Exception ex)
            {
                response.StatusCode = ex is FileNotFoundException ? 404 : 500;
                Console.WriteLine(context.Request.Url.AbsolutePath + ": " + ex.Message);
            }
            finally
            {
                response.Close();
            }
        }

        private static T Read<T>(HttpListenerContext context)
        {
            using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                return JsonConvert.DeserializeObject<T>(reader.ReadToEnd());
        }

        /// <summary>
        /// Writes an IPAddress (as in a function's NetworkSettings) as its text, "127.0.0.1": read
        /// property by property, its ScopeId throws for an IPv4 address.
        /// </summary>
        private class AddressAsText : JsonConverter
        {
            public override bool CanRead => false;

            public override bool CanConvert(Type type) => typeof(IPAddress).IsAssignableFrom(type);

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) => writer.WriteValue(value.ToString());

            public override object ReadJson(JsonReader reader, Type type, object existing, JsonSerializer serializer) => throw new NotSupportedException();
        }

        /// <summary>
        /// A failure comes back as an unsuccessful WebResult with the translated error text.
        /// </summary>
        private WebResult Web(Func<object> action)
        {
            try
            {
                return new WebResult(action());
            }
            catch (Exception ex)
            {
                return new WebResult(NameSpaceBrowser, Thread.CurrentThread.CurrentUICulture, "Error", ex);
            }
        }

        private NodeHost GetNode(string path)
        {
            NodeHost node = Configuration.GetNode(path);
            if (node == null)
                throw new ArgumentException("Node not found: " + path);
            return node;
        }

        /// <summary>
        /// Each argument arrives as JSON text and is read as the type of the function's parameter.
        /// </summary>
        private object CallFunction(CallFunctionParams data)
        {
            NodeHost node = GetNode(data.objectName);
            ParameterTypeInfo[] parameters = node.GetFunctionParameters(data.functionName);
            object[] arguments = new object[parameters.Length];
            for (int i = 0; i < parameters.Length && data.value != null && i < data.value.Length; i++)
                arguments[i] = JSSer.Deserialize(data.value[i], Type.GetType(parameters[i].Type));
            return node.CallFunction(data.functionName, arguments);
        }

        private object SetValue(SetValueParams data)
        {
            NodeHost node = GetNode(data.objectName);
            return node.SetValue(data.valueName, JSSer.Deserialize(data.value, node.GetValueType(data.valueName)));
        }

        private Stream GetValue(GetValueParams data)
        {
            return JSSer.SerializeStreamJ(GetNode(data.objectName).GetValue(data.valueName));
        }

        /// <summary>
        /// Checks the name and password against the enabled users, registers the client device
        /// under the user and starts a session kept in a cookie.
        /// </summary>
        private LoginResult Login(HttpListenerContext context, LoginParams data)
        {
            if (ConfigurationLoading)
                return new LoginResult { Status = "ConfigurationLoading", ServerVersion = Version };

            foreach (NodeHost host in Configuration.UsersHost.Nodes)
            {
                User user = host.NodeObject as User;
                if (user == null || !user.Enabled || user.Username != data.UserName || user.Password != data.Password)
                    continue;

                ClientDevice device = user.SetClientDevice(context.Request.RemoteEndPoint.Address.ToString(), data.DeviceName, data.OS, data.PushToken);
                string id = Guid.NewGuid().ToString("N");
                LoginResult result = new LoginResult
                {
                    Status = "OK",
                    SessionID = id,
                    UserPath = user.UserPath,
                    Privileges = user.Privileges,
                    ServerVersion = Version,
                    LicenseJSON = JSSer.Serialize(mLicense),
                    StartTime = JSSer.GetJSTicks(Configuration.LastStartTime),
                    ServerTime = JSSer.GetJSTicks(DateTime.Now),
                    ServerUTCOffset = (int)TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now).TotalMinutes,
                    Language = user.Language?.Name,
                    DeviceName = device?.Host.Name,
                    DevicePath = device?.Host.Path
                };
                mSessions[id] = result;
                mSessionDevices[id] = data.DeviceName;
                context.Response.AppendHeader("Set-Cookie", SessionCookie + "=" + id + "; path=/");
                LogUserMessage(UserLogSourceType.Login, user.UserPath, data.DeviceName);
                return result;
            }

            LogUserMessage(UserLogSourceType.LoginError, data.UserName, data.DeviceName);
            return new LoginResult { Status = "LoginError", ServerVersion = Version };
        }

        /// <summary>
        /// Logs the device name the client sent at login: the session's device is null when the
        /// login registered none.
        /// </summary>
        private object Logout(HttpListenerContext context)
        {
            LoginResult session;
            string deviceName;
            Cookie cookie = context.Request.Cookies[SessionCookie];
            if (cookie != null && mSessions.TryRemove(cookie.Value, out session) && mSessionDevices.TryRemove(cookie.Value, out deviceName))
                LogUserMessage(UserLogSourceType.Logout, session.UserPath, deviceName);
            return null;
        }

        /// <summary>
        /// The server's web application is not in the repository: a plain page stands in for it.
        /// </summary>
        private Stream Page(HttpListenerContext context)
        {
            context.Response.ContentType = "text/html; charset=utf-8";
            string html = "<html><head><title>NORSAVANServer stand-in</title></head><body><h1>NORSAVANServer stand-in</h1><p>Version " + Version + "</p></body></html>";
            return new MemoryStream(Encoding.UTF8.GetBytes(html));
        }

        #endregion
    }
}
