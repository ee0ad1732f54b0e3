/*
 * Saves an object graph with BinaryFormatter by writing a side file and swapping it in, and loads
 * it back with a fallback to that side file. Save writes destination.tmp and flushes it, then
 * deletes the old destination and renames the temp file. If the process stops between the delete
 * and the rename, only the .tmp file remains. This is why Load tries filename.tmp when the main
 * file is missing or fails to deserialize. Both methods log errors through the server and do not
 * throw them.
 */
using System;
using System.IO;
using MelviLix.Log.Common;
using System.Runtime.Serialization.Formatters.Binary;
using MelviLix.Interfaces;

namespace MelviLix.Helpers
{
    public static class ReliableSerialization
    {
        public static void Save(IServer server, object serObject, string destination)
        {
            try
            {
                // Holding the object's monitor stops other code that locks the same object from
                // changing it during the write.
                lock (serObject)
                {
                    string tempDestination = destination + ".tmp";
                    using (FileStream fs = File.Create(tempDestination))
                    {
                        BinaryFormatter bf = new BinaryFormatter();
                        bf.Serialize(fs, serObject);
                        // Flush(true) pushes the data through operating system buffers to disk
                        // before the rename.
                        fs.Flush(true);
                    }
                    if (OS.Mono == true)
                    {
                        Mono.Unix.Native.Syscall.sync();// saves the disc
                    }
                    if (File.Exists(destination))
                    {
                        File.Delete(destination);
                    }
                    File.Move(tempDestination, destination);
                }
            }
            catch (Exception e)
            {
                server.LogDeviceMessage(MessageType.Error, "MelviLix", "Server", "Error saving file " + destination + ".", e);
            }
        }

        public static object Load(IServer server, string filename, BinaryFormatter bf)
        {
            if (File.Exists(filename))
            {
                try
                {
                    using (Stream str = File.OpenRead(filename))
                    {
                        return bf.Deserialize(str);
                    }
                }
                catch (Exception e)
                {
                    server.LogDeviceMessage(MessageType.Error, "MelviLix", "Server", "Error loading file " + filename + ".", e);
                }
            }
            string tempFilename = filename + ".tmp";
            if (File.Exists(tempFilename))
            {
                try
                {
                    using (Stream str = File.OpenRead(tempFilename))
                    {
                        return bf.Deserialize(str);
                    }
                }
                catch (Exception e)
                {
                    server.LogDeviceMessage(MessageType.Error, "MelviLix", "Server", "Error loading file " + tempFilename + ".", e);
                }
            }
            // Null means neither file existed or both failed to load.
            return null;
        }
    }
}
