using System;
using System.IO;
using System.Reflection;
using MelviLix.Attributes;

namespace MelviLix.Helpers
{
    /// <summary>
    /// Reads the attributes of the entry assembly (the program that was started), so a library
    /// reports the name, version and website of the application that uses it.
    /// </summary>
    public static class AssemblyInfo
    {
        private static Assembly EntryAssembly => Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly();

        private static T GetAttribute<T>() where T : Attribute
        {
            return (T)Attribute.GetCustomAttribute(EntryAssembly, typeof(T));
        }

        public static string GetAssemblyTitle() => GetAttribute<AssemblyTitleAttribute>()?.Title ?? "";

        public static string GetAssemblyDescription() => GetAttribute<AssemblyDescriptionAttribute>()?.Description ?? "";

        public static string GetAssemblyProduct() => GetAttribute<AssemblyProductAttribute>()?.Product ?? "";

        /// <summary>
        /// Major.minor.build of the entry assembly, e.g. "4.12.1".
        /// </summary>
        public static string GetInstalledVersion() => EntryAssembly.GetName().Version.ToString(3);

        /// <summary>
        /// The website named by the entry assembly's AssemblyWebsite attribute, else the default one.
        /// </summary>
        public static string GetAssemblyWebsiteName() => (GetAttribute<AssemblyWebsite>() ?? new AssemblyWebsite()).WebsiteName;

        /// <summary>
        /// The entry assembly's website URL; the environment variable NORSAVAN_WEBSITE_URL, when
        /// set, takes its place (runs point it at the cloud bridge stand-in on 127.0.0.1).
        /// </summary>
        public static string GetAssemblyWebsiteUrl(bool debug)
        {
            var url = Environment.GetEnvironmentVariable("NORSAVAN_WEBSITE_URL");
            if (!String.IsNullOrEmpty(url)) return url;
            var website = GetAttribute<AssemblyWebsite>() ?? new AssemblyWebsite();
            return debug ? website.WebsiteUrlDebug : website.WebsiteUrl;
        }

        /// <summary>
        /// Absolute folder for the application's own files: the user's application data folder,
        /// then product and description (e.g. ".../norsaVan/LorveVel"). It is created if missing.
        /// </summary>
        public static string GetApplicationDataPath()
        {
            var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), GetAssemblyProduct(), GetAssemblyDescription());
            Directory.CreateDirectory(path);
            return path;
        }
    }
}
