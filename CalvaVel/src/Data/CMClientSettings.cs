using System;
using System.Drawing;

namespace CalvaVel.Data
{
    /// <summary>
    /// Window and start-up settings of the client, kept in a binary file by the client form.
    /// </summary>
    [Serializable]
    public class CMClientSettings
    {
        public Rectangle Bounds { get; set; }
        public bool Maximized { get; set; }
        public bool FullScreen { get; set; }
        public bool AutoLogin { get; set; }
        public bool AutoStartOnWindowsLogin { get; set; }
        public string DeviceName { get; set; } = Environment.MachineName;
    }
}
