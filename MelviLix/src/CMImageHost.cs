/*
 * Stores images and sounds in a tree of named virtual folders: each node keeps its child folders
 * in Directories and its files in the Images and Sounds hashtables, keyed by file name. Callers
 * address folders with backslash-separated paths, which FindNextNode resolves one segment per
 * level starting from the node it is called on. GetSound splits a path into a folder part and a
 * file name before looking up the bytes. Clone copies the whole subtree, and the ISerializable
 * members save and restore the same four values under fixed keys.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using System.IO;
using System.Linq;

using System.Security;
using System.Security.Permissions;

namespace MelviLix
{
    /// <summary>
    /// Virtual server to provide images to the CMCoreUI.
    /// </summary>
    [Serializable]
    public class CMImageHost : ISerializable, ICloneable
    {
        public string Name { get; set; }

        /// <summary>
        /// Child folders; FindNextNode matches each entry by Name, so a null entry here makes path
        /// lookups throw.
        /// </summary>
        public List<CMImageHost> Directories { get; set; }

        /// <summary>
        /// File name to image data; GetImageListForDir casts every key to string.
        /// </summary>
        public Hashtable Images { get; set; }

        /// <summary>
        /// File name to sound bytes; GetSound casts the stored values to byte[].
        /// </summary>
        public Hashtable Sounds { get; set; }

        public CMImageHost()
        {
            this.Name = "Images";
            Directories = new List<CMImageHost>();
            Images = new Hashtable();
            Sounds = new Hashtable();
        }

        public CMImageHost(string name)
        {
            this.Name = name;
            Directories = new List<CMImageHost>();
            Images = new Hashtable();
            Sounds = new Hashtable();
        }

        /// <summary>
        /// Values are read in order, so if one key is missing, the values already read are kept and
        /// the later ones stay null.
        /// </summary>
        public CMImageHost(SerializationInfo info, StreamingContext ctxt)
        {
            try
            {
                this.Name = (string)info.GetValue("Name", typeof(string));
                this.Directories = (List<CMImageHost>)info.GetValue("Directories", typeof(List<CMImageHost>));
                this.Images = (Hashtable)info.GetValue("Images", typeof(Hashtable));
                this.Sounds = (Hashtable)info.GetValue("Sounds", typeof(Hashtable));
            }
            catch (System.Exception)
            {
                // Only Sounds gets a default, so data saved without a "Sounds" entry still loads
                // with an empty sound table.
                Sounds = new Hashtable();
            }
        }

        public void GetObjectData(
            SerializationInfo info, StreamingContext ctxt)
        {
            info.AddValue("Name", this.Name);
            info.AddValue("Directories", this.Directories);
            info.AddValue("Images", this.Images);
            info.AddValue("Sounds", this.Sounds);
        }

        /// <summary>
        /// Deep copy: child folders are cloned recursively, null child entries stay null, and a
        /// null Directories list stays null instead of becoming empty.
        /// </summary>
        public object Clone()
        {
            CMImageHost myClone = new CMImageHost(this.Name);
            if (this.Directories != null)
            {
                foreach (CMImageHost dir in this.Directories)
                {
                    myClone.Directories.Add(dir == null ? null : (CMImageHost)dir.Clone());
                }
            }
            else
            {
                myClone.Directories = null;
            }
            myClone.Images = CloneTable(this.Images);
            myClone.Sounds = CloneTable(this.Sounds);
            return myClone;
        }

        /// <summary>
        /// Keys are shared, and values that implement ICloneable (such as byte arrays) are cloned,
        /// so editing a copied sound array does not change the original. Other values are shared by
        /// reference.
        /// </summary>
        private static Hashtable CloneTable(Hashtable source)
        {
            if (source == null) return null;
            Hashtable copy = new Hashtable();
            foreach (DictionaryEntry entry in source)
            {
                ICloneable cloneable = entry.Value as ICloneable;
                copy[entry.Key] = (cloneable != null) ? cloneable.Clone() : entry.Value;
            }
            return copy;
        }

        public byte[] GetSound(string path)
        {
            try
            {
                if (string.IsNullOrEmpty(path)) return (null);
                if (path.Contains(@"\"))
                {
                    // For "Sfx\Alarms\beep.wav" the folder part is "Sfx\Alarms" and the file name
                    // is "beep.wav"; the folder part is then split into the segments "Sfx" and
                    // "Alarms".
                    string DirPath = path.Substring(0, path.LastIndexOf(@"\"));
                    string fileName = path.Substring(path.LastIndexOf(@"\") + 1);
                    CMImageHost dhCore;
                    dhCore = FindNextNode(this, DirPath.Split('\\'), 0);
                    if (dhCore != null)
                    {
                        if (dhCore.Sounds.ContainsKey(fileName))
                        {
                            byte[] myData = (byte[])dhCore.Sounds[fileName];
                            // Copies the stored bytes into a new array; ToArray still works after
                            // Close, so the caller never gets the array held in the table.
                            using (MemoryStream destination = new MemoryStream())
                            {
                                destination.Write(myData, 0, myData.Length);
                                destination.Position = 0;
                                destination.Close();
                                return destination.ToArray();
                            }
                        }
                    }
                }
                else
                {
                    if (Sounds.ContainsKey(path))
                    {
                        // A path without a backslash reads from this node's own Sounds, and the
                        // stored array itself is returned, not a copy.
                        return (byte[])(Sounds[path]);
                    }
                }
            }
            catch (System.Exception)
            {

            }
            // Reached for a null or empty path, an unknown file name, or any exception during the
            // lookup.
            return (null);
        }

        /// <summary>
        /// Returns the image keys of the folder that the path resolves to, in hashtable enumeration
        /// order; a null path throws from Split.
        /// </summary>
        public string[] GetImageListForDir(string path)
        {
            CMImageHost DH;
            DH = FindNextNode(this, path.Split('\\'), 0);
            if (DH != null)
            {
                string[] strKeys = new string[DH.Images.Keys.Count];
                int i = 0;
                foreach (string key in DH.Images.Keys)
                {
                    strKeys[i] = key;
                    i++;
                }
                return strKeys;
            }
            return null;
        }

        /// <summary>
        /// Lists only this node's own sounds; child folders are not searched.
        /// </summary>
        public string[] GetSoundListForDir()
        {
            string[] strKeys = new string[Sounds.Keys.Count];
            int i = 0;
            foreach (string key in Sounds.Keys)
            {
                strKeys[i] = key;
                i++;
            }
            return strKeys;
        }

        public CMImageHost FindNode(string path)
        {
            return (FindNextNode(this, path.Split('\\'), 0));
        }

        /// <summary>
        /// Walks the children of dhMain for one whose Name equals pathStrings[level], returns it at
        /// the last segment, or else descends with the next level. If no child matches, dhMain
        /// itself comes back, so the result is the deepest node reached rather than null. For
        /// root→A→B, the path "A\X" returns A.
        /// </summary>
        public CMImageHost FindNextNode(CMImageHost dhMain, string[] pathStrings, int level)
        {
            // Recursive function to find the current node in the path

            CMImageHost dhReturn = dhMain;
            foreach (CMImageHost child in dhMain.Directories)
            {
                if (child.Name == pathStrings[level])
                {
                    if (level == pathStrings.Length - 1)
                    {
                        if (child.Name == pathStrings[level])
                        {
                            return child;
                        }
                    }
                    level += 1;
                    // The recursive result is never null because it starts from child, so the loop
                    // ends at the first child whose name matches.
                    dhReturn = FindNextNode(child, pathStrings, level);
                    if (dhReturn != null)
                        return dhReturn;
                }
            }
            return dhReturn;
        }
    }
}
