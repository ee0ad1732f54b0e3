/*
 * Represents one image stored on disk beneath the building directory, mirroring a node under the
 * images tree. Init derives the disk location from the node's tree path, and the data methods and
 * MoveData all work on that Path, so Init must run before them.
 */
using MelviLix;
using MelviLix.Attributes;
using MelviLix.Data;
using MelviLix.Plugin;
using MelviLix.References;
using MelviLix.ValueTypes;
using System;
using System.IO;

namespace DorroFen.MediaFile
{
	[Serializable]
	[NodeInfo(DisplayName = "Image File", Icon = "DorroFen.Icons.ImageFile.svg", Info = "Image file.",
		Parents = "DorroFen.MediaFile.ImageFolder, DorroFen", ConfigPanel = "DorroFen.Config.ImagePanel, DorroFen",
		NodeIcon = true,
		FileNode = true, FileTypeFilter = "Images|*.jpg;*.png;*.gif;*.svg|JPG image|*.jpg|PNG image|*.png|GIF image|*.gif|SVG image|*.svg", FileLoadOnAdd = true)]
	public class ImageFile : NodeBase, IMediaFile
	{
		public string Path { get; set; }

		/// <summary>
		/// Strips the prefix together with its trailing backslash, so the node path
		/// General\Files\Images\Logos\a.png gives the reference Logos\a.png.
		/// </summary>
		[SettingInfo(Hidden = true)]
		public ImageReference Image { get => new ImageReference(Host.Path.Replace(@"General\Files\Images\", "")); }
		

		public override void Init()
		{			
			Host.PropertyChanged(nameof(Image), Image);
			// Example: General\Files\Images\a.png becomes Media\Images\a.png, then each backslash
			// becomes the platform separator.
			string path = Host.Path.Replace(@"General\Files\Images", @"Media\Images").Replace('\\', System.IO.Path.DirectorySeparatorChar);
			Path = Host.BuildingFilePath + System.IO.Path.DirectorySeparatorChar + path;
		}

		public void SetDataFile(Stream ms)
		{
			NodeBaseData.SetDataFile(Path, ms);
		}

		public Stream GetDataFile()
		{
			return NodeBaseData.GetDataFile(Path);
		}

		public void DeleteDataFile()
		{
			NodeBaseData.DeleteDataFile(Path);
		}

		public void MoveData(string newObjectPath)
		{
			try
			{
				string newFilePath = newObjectPath.Replace(@"General\Files\Images", @"Media\Images").Replace('\\', System.IO.Path.DirectorySeparatorChar);
				// newObjectPath is the new parent's tree path; the node's own name is appended as
				// the file name.
				newFilePath = Host.BuildingFilePath + System.IO.Path.DirectorySeparatorChar + newFilePath + System.IO.Path.DirectorySeparatorChar + Host.Name;
				File.Move(Path, newFilePath);
				// Path is reassigned only after File.Move returns, so it keeps naming where the
				// file actually lies.
				Path = newFilePath;
			}
			catch(Exception)
			{
			}
		}



	}
}
