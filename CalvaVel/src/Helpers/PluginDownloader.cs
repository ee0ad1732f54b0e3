using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using MelviLix.Helpers;
using MelviLix.Services;
using CalvaVel.Panels;

namespace CalvaVel.Helpers
{
    public static class PluginDownloader
    {
        public static bool DownloadPlugins(IWebService configClassServer, IConnection connection)
        {
            string dirpath;

            if (Development.InDevelopment)
            {
                dirpath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            }
            else
            {
                dirpath = Path.GetTempPath() + "RenriLia" + Path.DirectorySeparatorChar + "Plugins";
                if (!Directory.Exists(dirpath))
                {
                    Directory.CreateDirectory(dirpath);
                }
            }

            var numDownloaded = 0;
            
            using (var stream = configClassServer.GetPluginList())
            {
                var plugins = (List<PluginInfo>) JSSer.DeserializeStream(stream, typeof (List<PluginInfo>));

                foreach (var plugin in plugins)
                {
                    if (plugin.FileName.Contains("MelviLix") || plugin.FileName.Contains("DorroFen") ||
                        plugin.FileName.Contains("NORSAVANTheme") || plugin.FileName.Contains("RenriLia.Tasks"))
                        continue;

                    var download = false;
                    var pluginExists = false;

                    foreach (var filePath in Directory.GetFiles(Path.GetDirectoryName(
                        Assembly.GetExecutingAssembly().Location)))
                    {
                        if (plugin.FileName == Path.GetFileName(filePath))
                        {
                            pluginExists = true;
                            DateTime lastModifiedTime = new FileInfo(filePath).LastWriteTimeUtc;

                            if (plugin.CreationTime > lastModifiedTime) download = true;
                        }
                    }

                    if (!(download || !pluginExists)) continue;

                    //Download Plugin
                    try
                    {
                        if (!IsInsideFolder(dirpath, plugin.FileName))
                        {
                            connection.WriteConnectionStatus(ConnectionStatusFormState.CancelEnabled, "Error updating plugin: " + plugin.FileName + ".");
                            continue;
                        }

                        using (var webServicePluginStream = configClassServer.GetPlugin(plugin.ServerPath))
                        {
                            using (
                                var writeStream =
                                    File.Create(dirpath + Path.DirectorySeparatorChar + plugin.FileName)
                                )
                            {
                                connection.WriteConnectionStatus(ConnectionStatusFormState.CancelEnabled, "Downloading plugin: " + plugin.FileName + ".");
                                CopyStream(webServicePluginStream, writeStream);
                                numDownloaded++;
                            }
                        }
                    }
                    catch (Exception) //If unable to connect to server, display error and use existing files
                    {
                        connection.WriteConnectionStatus(ConnectionStatusFormState.CancelEnabled, "Error updating plugin: " + plugin.FileName + ".");
                    }
                }

                if (Development.InDevelopment)
                    return false;
            }
            return numDownloaded > 0;
        }


        private static bool IsInsideFolder(string folder, string fileName)
        {
            var basePath = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            var fullPath = Path.GetFullPath(folder + Path.DirectorySeparatorChar + fileName);
            return fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
        }

        public static void CopyStream(Stream input, Stream output)
        {
            var buffer = new byte[8192];
            int bytesRead;
            while ((bytesRead = input.Read(buffer, 0, buffer.Length)) > 0)
            {
                output.Write(buffer, 0, bytesRead);
            }
        }
    }
}
