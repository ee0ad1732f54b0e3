using System;
using System.Collections.Generic;
using System.IO;

namespace MelviLix.Plugin
{
	/// <summary>
	/// Write and delete failures are swallowed, so callers get no sign that they failed.
	/// </summary>
	public static class NodeBaseData
	{
		public static void SetDataFile(string path, Stream ms)
		{
			try
			{
				//Get Directory
				var directory = Path.GetDirectoryName(path);

				// GetDirectoryName gives null for a root path, and then nothing is written.
				if (directory != null)
				{
					//Check if directory exist
					if (!Directory.Exists(directory))
					{
						//Create directory
						Directory.CreateDirectory(directory);
					}

					//Save stream
					using (FileStream fileStream = File.Create(path))
					{
						// Copies from the stream's current position, so a caller must rewind it
						// first to save all of it.
						ms.CopyTo(fileStream);
					}
				}
			}
			catch
			{
			}
		}
		public static Stream GetDataFile(string path)
		{
			//Check if file exist
			if (File.Exists(path))
			{
				//Return current data
				using (FileStream fileStream = new FileStream(path, FileMode.Open, FileAccess.Read))
				{
					// The file is copied into memory so its handle is closed on return. A missing
					// file gives null.
					var memStream = new MemoryStream();
					fileStream.CopyTo(memStream);
					memStream.Position = 0;

					return memStream;
				}
			}

			return null;
		}

		public static void DeleteDataFile(string path)
		{
			try
			{
				//Check if file exist
				if (File.Exists(path))
				{
					File.Delete(path);
				}
			}
			catch
			{
			}
		}

		public static void DeleteDataFolder(string dataPath)
		{
			try
			{
				//Check if folder exist
				if (Directory.Exists(dataPath))
				{
					//Delete folder
					Directory.Delete(dataPath, true);
				}
			}
			catch
			{
			}
		}
	}
}
