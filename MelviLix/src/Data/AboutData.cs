/*
 * Builds the data for an about view: it reads the installed version, the license from the host's
 * server, the URL, brand and website from BridgeUrl, and two fixed lists of downloadable setup
 * files. The two lists hold Windows installers and Android packages, and each entry gets its icon
 * path through SystemImagePath for the given host.
 */
using MelviLix.Data;
using MelviLix.Drivers;
using MelviLix.Helpers;
using System.Collections.Generic;
using System.Web.Hosting;

namespace MelviLix.Data
{
    public class AboutData
    {
        /// <summary>
        /// Every value is read once, here; the properties keep these values unless a caller sets
        /// them later.
        /// </summary>
        public AboutData(NodeHost host)
        {
            InstalledVersion = AssemblyInfo.GetInstalledVersion();
            License = host.Server.GetLicense();
            Url = BridgeUrl.Url;
            Brand = BridgeUrl.Brand;
            Website = BridgeUrl.Website;
            // Each entry pairs a display name, a relative installer path and an icon from the
            // NORSAVANImages resources.
            DownloadsWindows = new List<ApplicationSetupFile>
            {
                new ApplicationSetupFile("norsaVan Client", "Install/LorveVelSetup.msi", SystemImagePath.GetImagePath(host, "NORSAVANImages", "NORSAVANImages.Icons.Client.svg")),
                new ApplicationSetupFile("norsaVan Configurator", "Install/NORSAVANConfigSetup.msi", SystemImagePath.GetImagePath(host, "NORSAVANImages", "NORSAVANImages.Icons.Config.svg"))
            };
            // The Android list holds .apk paths and looks up its icons the same way as the Windows
            // entries.
            DownloadsAndroid = new List<ApplicationSetupFile>
            {
                new ApplicationSetupFile("norsaVan Client", "Install/LorveVel.apk", SystemImagePath.GetImagePath(host, "NORSAVANImages", "NORSAVANImages.Icons.Client.svg")),
                new ApplicationSetupFile("norsaVan Phone", "Install/NORSAVANPhone.apk", SystemImagePath.GetImagePath(host, "NORSAVANImages", "NORSAVANImages.Icons.Phone.svg"))
            };
        }

        public string InstalledVersion { get; set; }
        public License2 License { get; set; }
        public string Brand { get; set; }
        public string Website { get; set; }
        public string Url { get; set; }
        public List<ApplicationSetupFile> DownloadsWindows { get; set; }
        public List<ApplicationSetupFile> DownloadsAndroid { get; set; }
    }
}
