/*
 * Maps an image folder node to a directory under the building's Media\Images tree and keeps the
 * node tree in step with that directory. Init computes Path and then calls BuildImagesFromSubDir.
 * That method adds nodes for new image files and subdirectories, removes nodes whose file or
 * directory is gone, and recurses into every subdirectory. DeleteDataFile and MoveData act on the
 * whole directory.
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
	[NodeInfo(DisplayName = "Folder", Icon = "DorroFen.Icons.Folder.svg", Info = "Stores images.",
		Parents = "DorroFen.MediaFile.ImageFolder, DorroFen", ConfigPanel = "DorroFen.Config.ImagesPanel, DorroFen",
		FolderNode = true)]
	public class ImageFolder : NodeBase, IMediaFile
	{
		public string Path { get; set; }

		/// <summary>
		/// A new array is built on each access.
		/// </summary>
		public static string[] FileTypes => new string[] { ".png", ".jpg", ".gif", ".svg" };

		public override void Init()
		{
			// Example: General\Files\Images\Icons maps to BuildingFilePath, a separator, then
			// Media\Images\Icons with platform separators.
			Path = Host.BuildingFilePath + System.IO.Path.DirectorySeparatorChar + Host.Path.Replace(@"General\Files\Images", @"Media\Images").Replace('\\', System.IO.Path.DirectorySeparatorChar);
			
			BuildImagesFromSubDir(Host, Path);
		}

		public void DeleteDataFile()
		{
			// The recursive delete removes every file and subfolder too; a missing directory is
			// skipped.
			if (Directory.Exists(Path))
				Directory.Delete(Path, true);
		}

		public void SetDataFile(Stream ms)
		{
		}

		public Stream GetDataFile()
		{
			return null;
		}

		public void MoveData(string newObjectPath)
		{
			// The new parent path is mapped as in Init and the folder's own name is appended.
			newObjectPath = Host.BuildingFilePath + System.IO.Path.DirectorySeparatorChar +
				   newObjectPath.Replace(@"General\Files\Images", @"Media\Images").Replace('\\', System.IO.Path.DirectorySeparatorChar) +
				   System.IO.Path.DirectorySeparatorChar + Host.Name;

			Directory.Move(Path, newObjectPath);
			Path = newObjectPath;
		}

		public static void BuildImagesFromSubDir(NodeHost host, string imagesDir)
		{
            // With no directory, the nodes are left untouched, including any that the passes below
            // would remove.
            if (!Directory.Exists(imagesDir)) return;
            string[] filesInDir = Directory.GetFiles(imagesDir);
			foreach (string file in filesInDir)
			{
				bool exists = false;
				foreach (NodeHost h in host.Nodes)
				{
					if (h.NodeObjectType.Contains("ImageFile") && System.IO.Path.GetFileName(file) == h.Name)
					{
						exists = true;
					}
				}
				if (!exists)
				{
					bool filetype_ok = false;
					foreach (string ftype in FileTypes)
					{
						// A case-sensitive substring test on the full path accepts any file whose
						// path contains one of FileTypes.
						if (file.Contains(ftype))
							filetype_ok = true;
					}
					if (filetype_ok)
					{
						string name = System.IO.Path.GetFileName(file);
						host.AddSubnode(name, "DorroFen.MediaFile.ImageFile, DorroFen");
					}
				}
			}
			// if the image file does not exist, the item is removed from host. 
			List<NodeHost> removable = new List<NodeHost>();
			// Removals are gathered first and applied after the scan, so host.Nodes is not changed
			// while it is being enumerated.
			foreach (NodeHost h in host.Nodes)
			{
				if (h.NodeObjectType.Contains("ImageFile"))
				{

					bool exists = false;
					foreach (string img in filesInDir)
					{
						if (System.IO.Path.GetFileName(img) == h.Name)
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
			// images folders
			string[] dirs = Directory.GetDirectories(imagesDir);
			foreach (string dir in dirs)
			{
				bool exists = false;
				foreach (NodeHost h in host.Nodes)
				{
					if (h.NodeObjectType.Contains("ImageFolder") && System.IO.Path.GetFileName(dir) == h.Name)
					{
						exists = true;
						// A matching folder node is rescanned against its own directory, so the
						// sync reaches every depth.
						BuildImagesFromSubDir(h, dir);
					}
				}
				if (!exists)
				{
					string name = System.IO.Path.GetFileName(dir);
					// AddSubnode returns the new node, which is scanned at once to fill in its
					// contents.
					BuildImagesFromSubDir(host.AddSubnode(name, "DorroFen.MediaFile.ImageFolder, DorroFen"), dir);
				}
			}
			// if the image folder does not exist, the item is removed from host. 
			removable = new List<NodeHost>();
			foreach (NodeHost h in host.Nodes)
			{
				if (h.NodeObjectType.Contains("ImageFolder"))
				{

					bool exists = false;
					foreach (string img in dirs)
					{
						if (System.IO.Path.GetFileName(img) == h.Name)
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
	}
}
