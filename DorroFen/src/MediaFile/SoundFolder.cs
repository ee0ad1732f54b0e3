/*
 * Mirrors a sound folder node onto a directory under the building's Media\Sounds tree, keeping
 * child nodes in line with the .mp3 files and subdirectories found there. Init sets Path and runs
 * BuildSoundsFromSubDir. That method adds missing nodes, drops nodes whose file or directory
 * vanished, and descends into every subdirectory. Child kinds are told apart by the runtime type
 * of each node's object.
 */
using MelviLix;
using MelviLix.Attributes;
using MelviLix.Data;
using MelviLix.Plugin;
using MelviLix.ValueTypes;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace DorroFen.MediaFile
{
	[Serializable]
	[NodeInfo(DisplayName = "Folder", Icon = "DorroFen.Icons.Folder.svg", Info = "Stores sound files.",
		Parents = "DorroFen.MediaFile.SoundFolder, DorroFen", ConfigPanel = "DorroFen.Config.SoundsPanel, DorroFen",
		FolderNode = true)]
	public class SoundFolder : NodeBase, IMediaFile
	{

		public string Path { get; set; }
		
		public static string[] FileTypes => new string[] { ".mp3" };

		public override void Init()
		{
			// Example: the node path General\Files\Sounds\Alarms maps to BuildingFilePath, a
			// separator, then Media\Sounds\Alarms with platform separators.
			Path = Host.BuildingFilePath + System.IO.Path.DirectorySeparatorChar + Host.Path.Replace(@"General\Files\Sounds", @"Media\Sounds").Replace('\\', System.IO.Path.DirectorySeparatorChar);
			BuildSoundsFromSubDir(Host, Path);
		}

		public static void BuildSoundsFromSubDir(NodeHost host, string soundsDir)
		{
            // With no directory there is no change; the node tree is left as it is.
            if (!Directory.Exists(soundsDir)) return;
            string[] filesInDir = Directory.GetFiles(soundsDir);
			foreach (string file in filesInDir)
			{
				bool exists = false;
				foreach (NodeHost h in host.Nodes)
				{
                    // Only SoundFile children count as matches, so a folder node with the same
                    // name as a file does not stop the file node being added.
                    if ((h.NodeObject as SoundFile) != null)
                    {
						if (System.IO.Path.GetFileName(file) == h.Name)
							exists = true;
					}
				}
				if (!exists)
				{
					bool filetype_ok = false;
					foreach (string ftype in FileTypes)
					{
						// A substring test on the full path, so any path containing .mp3 passes.
						if (file.Contains(ftype))
							filetype_ok = true;
					}
					if (filetype_ok)
					{
						string name = System.IO.Path.GetFileName(file);
						host.AddSubnode(name, "DorroFen.MediaFile.SoundFile, DorroFen");
					}
				}
			}
			// if the sound file does not exist, the item is removed from host. 
			List<NodeHost> removable = new List<NodeHost>();
			// Removals are collected and applied after the scan, so host.Nodes is not altered
			// during enumeration.
			foreach (NodeHost h in host.Nodes)
			{
                if ((h.NodeObject as SoundFile) != null)
                {

					bool exists = false;
					foreach (string path in filesInDir)
					{
						if (System.IO.Path.GetFileName(path) == h.Name)
						{
							exists = true;
						}
					}
					if (!exists)
					{
						removable.Add(h);
					}
				}
			}

			foreach (NodeHost h in removable)
			{
				h.Remove();
			}
			// sound folders
			string[] dirs = Directory.GetDirectories(soundsDir);
			foreach (string dir in dirs)
			{
				bool exists = false;
				foreach (NodeHost h in host.Nodes)
				{
                    if ((h.NodeObject as SoundFolder) != null)
                    {
						if (System.IO.Path.GetFileName(dir) == h.Name)
						{
							exists = true;
							// Existing folder nodes are rescanned too, as in ImageFolder.
							BuildSoundsFromSubDir(h, dir);
						}
					}
				}
				if (!exists)
				{
					string name = System.IO.Path.GetFileName(dir);
					// The new folder node returned by AddSubnode is filled right away by the
					// recursive call.
					BuildSoundsFromSubDir(host.AddSubnode(name, "DorroFen.MediaFile.SoundFolder, DorroFen"), dir);
				}
			}
			// if the sound folder does not exist, the item is removed from host. 
			removable = new List<NodeHost>();
			foreach (NodeHost h in host.Nodes)
			{
                if ((h.NodeObject as SoundFolder) != null)
                {

					bool exists = false;
					foreach (string path in dirs)
					{
						if (System.IO.Path.GetFileName(path) == h.Name)
						{
							exists = true;
						}
					}
					if (!exists)
					{
						removable.Add(h);
					}
				}
			}

			foreach (NodeHost h in removable)
			{
				h.Remove();
			}
		}
		
		public void DeleteDataFile()
		{
			// Recursively deletes the whole directory; nothing happens if it is already missing.
			if (Directory.Exists(Path))
				Directory.Delete(Path, true);
		}

		/// <summary>
		/// A folder carries no stream data, so writes are ignored and reads return null.
		/// </summary>
		public void SetDataFile(Stream ms)
		{
		}

		public Stream GetDataFile()
		{
			return null;
		}
		
		public void MoveData(string newObjectPath)
		{
			newObjectPath = Host.BuildingFilePath + System.IO.Path.DirectorySeparatorChar +
				   newObjectPath.Replace(@"General\Files\Sounds", @"Media\Sounds").Replace('\\', System.IO.Path.DirectorySeparatorChar) +
				   System.IO.Path.DirectorySeparatorChar + Host.Name;
			
			// Path is reassigned only after Directory.Move returns.
			Directory.Move(Path, newObjectPath);
			Path = newObjectPath;
		}
	}
}
