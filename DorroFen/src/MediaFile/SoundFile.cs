/*
 * Maps this sound node's tree path to a file under the building folder's Media\Sounds directory,
 * and passes reading, writing and deleting that file to NodeBaseData. Init must run first, because
 * it sets Path, which the other methods use.
 */
using MelviLix;
using MelviLix.Attributes;
using MelviLix.Data;
using MelviLix.Plugin;
using MelviLix.ValueTypes;
using System;
using System.IO;

namespace DorroFen.MediaFile
{
	[Serializable]
	[NodeInfo(DisplayName = "Sound File", Icon = "DorroFen.Icons.SoundFile.svg", Info = "Sound file.",
		Parents = "DorroFen.MediaFile.SoundFolder, DorroFen",
		ConfigPanel = "DorroFen.Config.SoundPanel, DorroFen",
		FileNode = true, FileTypeFilter = "MP3|*.mp3", FileLoadOnAdd = true)]
	public class SoundFile : NodeBase, IMediaFile
	{
		public string Path { get; set; }

		/// <summary>
		/// Drops the General\Files\Sounds\ prefix from the host path, so
		/// General\Files\Sounds\Alarms\bell.mp3 gives Alarms\bell.mp3.
		/// </summary>
		[SettingInfo(Hidden = true)]
		public string Sound { get => Host.Path.Replace(@"General\Files\Sounds\", ""); }
		
		public override void Init()
		{
			// Reports the current Sound value to the host at each Init.
			Host.PropertyChanged(nameof(Sound), Sound);
			// On disk the file lives under BuildingFilePath\Media\Sounds with the same relative
			// path.
			string path = Host.Path.Replace(@"General\Files\Sounds", @"Media\Sounds").Replace('\\', System.IO.Path.DirectorySeparatorChar);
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
			// newObjectPath is the target parent folder and the node name is appended. Unlike
			// ImageFile, exceptions from File.Move reach the caller.
			string newFilePath = newObjectPath.Replace(@"General\Files\Sounds", @"Media\Sounds").Replace('\\', System.IO.Path.DirectorySeparatorChar);
			newFilePath = Host.BuildingFilePath + System.IO.Path.DirectorySeparatorChar + newFilePath + System.IO.Path.DirectorySeparatorChar + Host.Name;
			File.Move(Path, newFilePath);
			// Path changes only after File.Move returns, so a failed move leaves it on the old
			// file.
			Path = newFilePath;
		}


	}
}
