// Plain stand-in for the configurator program (NORSAVANConfig), which is not in the repository.
using System;
using System.IO;
using MelviLix.Data;
using MelviLix.Helpers;
using MelviLix.Interfaces;
using MelviLix.Log;
using MelviLix.Log.Common;
using MelviLix.Log.Data;
using MelviLix.NameSpace;
using MelviLix.Network;

namespace NORSAVANConfig
{
    /// <summary>
    /// The Building the configurator edits, held in its own process: loaded from a saved building
    /// file or made new, given its node objects (Init, not started) and a server log in the data
    /// folder; Save() writes it to that file. Licence, updates and network stay plain.
    /// </summary>
    public class LocalServer : IServer
    {
        private readonly string mDataPath;
        private readonly string mBuildingFile;

        /// <param name="dataPath">Folder of the log (Log.db) and of the nodes' data.</param>
        /// <param name="buildingFile">Saved building file; missing makes a new Building.</param>
        public LocalServer(string dataPath, string buildingFile)
        {
            mDataPath = dataPath;
            mBuildingFile = buildingFile;
            Directory.CreateDirectory(dataPath);
            ServerLog = new SQLiteServerLog();
            ServerLog.CreateLogDatabase(dataPath, "Data Source=" + Path.Combine(dataPath, "Log.db") + ";Version=3;", this);

            NameSpaceBrowser = new NamespaceBrowser();
            NameSpaceBrowser.LoadPluginsServer(ServerPath);

            if (File.Exists(buildingFile))
                Configuration = ConfigurationHelper.LoadFrom(this, buildingFile, false);
            if (Configuration == null)
                Configuration = NORSAVANServer.Server.NewBuilding();
            Configuration.Init(this, dataPath);
            Configuration.Init();
        }

        /// <summary>
        /// Saves the Building to the file it was loaded from, as the server does at stop.
        /// </summary>
        public void Save()
        {
            ReliableSerialization.Save(this, Configuration, mBuildingFile);
        }

        #region IServer

        public NamespaceBrowser NameSpaceBrowser { get; set; }

        public NodeHost Configuration { get; set; }

        public SQLiteServerLog ServerLog { get; set; }

        public NetworkSettings NetworkSettings { get; set; }

        public string BuildingPath
        {
            get { return Path.Combine(mDataPath, "Building.norsavan"); }
        }

        /// <summary>
        /// The folder of the exe, where the plugins are.
        /// </summary>
        public string ServerPath
        {
            get { return AppDomain.CurrentDomain.BaseDirectory; }
        }

        public License2 License
        {
            get { return null; }
        }

        public void LogDeviceMessage(MessageType type, string assembly, string device, string message, Exception ex)
        {
            ServerLog.LogMessage(new DevicesLog(type, assembly, device, ex == null ? message : message + " " + ex.Message));
        }

        public void LogUserMessage(UserLogSourceType type, string user, string message)
        {
            ServerLog.LogMessage(new UsersLog(type, user, message));
        }

        public void LogConfigMessage(AdminLogSourceType type, string user, string message)
        {
            ServerLog.LogMessage(new AdminLog(type, user, message));
        }

        public string GetCurrentDeviceName()
        {
            return "NORSAVANConfig";
        }

        public void RestartConfiguration() { throw new NotSupportedException(); }
        public UpdateData GetUpdates() { throw new NotSupportedException(); }
        public UpdateData RefreshUpdates() { throw new NotSupportedException(); }
        public void UpdateSystem() { throw new NotSupportedException(); }
        public License2 GetLicense() { throw new NotSupportedException(); }
        public License2 RefreshLicense() { throw new NotSupportedException(); }
        public void InstallBeta() { throw new NotSupportedException(); }
        public void CheckDateTime() { }

        #endregion
    }
}
