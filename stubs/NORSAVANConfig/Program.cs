// Plain stand-in for the configurator program (NORSAVANConfig), which is not in the repository.
using System;
using System.Windows.Forms;

namespace NORSAVANConfig
{
    public static class Program
    {
        /// <summary>
        /// NORSAVANConfig.exe [-profile:BASE64 JSON profile] [-data:FOLDER] [BUILDING FILE]: the
        /// client's OpenConfigurator passes the profile.
        /// </summary>
        [STAThread]
        public static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            using (ConfigForm form = new ConfigForm(args))
            {
                Application.Run(form);
            }
        }
    }
}
