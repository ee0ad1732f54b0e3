using MelviLix.Data;
using MelviLix.Drivers;
using MelviLix.Log.Data;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Runtime.Serialization;
using System.Text;
using System.Web.Script.Serialization;

namespace MelviLix.Plugin
{
	/// <summary>
	/// Base class for driver plugins
	/// </summary>
	public abstract class NodeBase : ISerializable
	{
		//Last message
		private string mLastMessage;

		/// <summary>
		/// Plugin host
		/// </summary>
		[NonSerialized]
		private NodeHost mHost;

		#region Serialize
		protected NodeBase()
		{
		}

		/// <summary>
		/// Reads nothing, the counterpart of GetObjectData; subclasses read their own state.
		/// </summary>
		protected NodeBase(SerializationInfo info, StreamingContext ctxt)
		{
		}

		/// <summary>
		/// Writes nothing by default. Subclasses override this to persist their state. Host is
		/// never serialized.
		/// </summary>
		public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
		{
		}
		#endregion

		#region Properties
		/// <summary>
		/// Plugin host
		/// </summary>
		[Browsable(false)]
		[ScriptIgnore]
		public NodeHost Host
		{
			get => mHost;
			set => mHost = value;
		}
		#endregion

		#region Overrideable Methods
		public virtual void Init()
		{
		}

		public virtual void Start()
		{
		}

		public virtual void Abort()
		{
		}

		public virtual void Stop()
		{
		}

		public virtual void Rename()
		{
		}
		#endregion

		#region Public Helpers
		/// <summary>
		/// Exception handler
		/// </summary>
		public void DeviceException(string exceptionMessage, Exception ex = null)
		{
			// Every call goes to the debug log. The host is told only when the text differs from
			// the previous exception, so a repeating error is reported once until another message
			// arrives.
			if (DebugLog.DebugEnabled)
			{
				Host.Server.ServerLog.LogMessage(new DebugLog(DebugLogSourceType.Exception, Host.Path, "Exception", exceptionMessage));
			}

			//Check if this message was not the same as last time
			if (mLastMessage != exceptionMessage)
			{
				//Set devices message
				Host.Exception(exceptionMessage, ex);

				//Set message to mLastMessage
				mLastMessage = exceptionMessage;

			}
		}

		/// <summary>
		/// Write debug messages
		/// </summary>
		/// <param name="msg"></param>
		public void DebugException(string msg, Exception ex = null)
		{
			if (DebugLog.DebugEnabled)
			{
				if (ex != null)
				{
					// The detail joins message, stack trace and inner exception with no
					// separators.
					Host.Server.ServerLog.LogMessage(new DebugLog(DebugLogSourceType.Exception, Host.Path, msg, ex.Message + ex.StackTrace + ex.InnerException));
					return;
				}
				Host.Server.ServerLog.LogMessage(new DebugLog(DebugLogSourceType.Exception, Host.Path, "Exception", msg));
			}
		}

		public void WriteDebug(DebugLogSourceType type, string msg)
		{
			//Debug enabled in server options
			if (DebugLog.DebugEnabled)
			{
				Host.Server.ServerLog.LogMessage(new DebugLog(type, Host.Path, "Debug", msg));
			}
		}

		public void WriteDebug(DebugLogSourceType type, string msg, string data)
		{
			//Debug enabled in server options
			if (DebugLog.DebugEnabled)
			{
				Host.Server.ServerLog.LogMessage(new DebugLog(type, Host.Path, msg, data));
			}
		}

		public void WriteDebug(DebugLogSourceType type, string msg, byte[] data, DebugType debugType = DebugType.Bytes)
		{
			//Debug enabled in server options and there is some data
			if (DebugLog.DebugEnabled && data != null)
			{
				//Switch on debug type
				switch (debugType)
				{
					case DebugType.Bytes:
						Host.Server.ServerLog.LogMessage(new DebugLog(type, Host.Path, msg, BitConverter.ToString(data, 0)));
						break;
					case DebugType.Ascii:
						Host.Server.ServerLog.LogMessage(new DebugLog(type, Host.Path, msg, Encoding.ASCII.GetString(data)));
						break;
					case DebugType.UTF8:
						Host.Server.ServerLog.LogMessage(new DebugLog(type, Host.Path, msg, Encoding.UTF8.GetString(data)));
						break;
				}
			}
		}

		public List<NodeFile> GetNodeFiles(bool server = false)
		{
			var result = new List<NodeFile>();

			if (Directory.Exists(Host.DataPath))
			{
				foreach (var filePath in Directory.GetFiles(Host.DataPath))
				{
					//Check file extens
					bool isFile = false;
					// The extension match is case-sensitive, so "photo.PNG" is left out.
					foreach (var extens in new string[] { ".png", ".jpg", ".gif", ".svg" })
					{
						if (filePath.EndsWith(extens))
						{
							isFile = true;
						}
					}

					//Is an allowed file
					if (isFile)
					{
						//Server only wants the file names
						if (server)
						{
							// The server gets names only, with null data.
							result.Add(new NodeFile(Path.GetFileName(filePath), null));
						}
						//Plug and View Client wants all files
						else
						{
							result.Add(new NodeFile(Path.GetFileName(filePath), File.ReadAllBytes(filePath)));
						}
					}
				}
			}

			return result;
		}

		/// <summary>
		/// A null list throws. Entries with empty names, or names that resolve outside the data
		/// folder, are skipped silently.
		/// </summary>
		public void UploadNodeFiles(List<NodeFile> files)
		{
			foreach (var file in files)
			{
				//Make node directory if not exist
				if (!Directory.Exists(Host.DataPath))
				{
					Directory.CreateDirectory(Host.DataPath);
				}

				//Resolve the target path and keep it inside the node directory
				string targetPath = GetPathInDataFolder(file.Name);
				if (targetPath == null)
				{
					continue;
				}

				//Export the file
				File.WriteAllBytes(targetPath, file.Data);
			}
		}

		/// <summary>
		/// Returns the full path only if it lies inside DataPath, otherwise null. With DataPath
		/// C:\data\node, "..\x.png" becomes C:\data\x.png, which fails the prefix test.
		/// </summary>
		private string GetPathInDataFolder(string fileName)
		{
			if (string.IsNullOrEmpty(fileName))
			{
				return null;
			}

			string basePath = Path.GetFullPath(Host.DataPath);
			// The trailing separator stops a sibling such as C:\data\node2 matching C:\data\node.
			// The Ordinal test is case-sensitive.
			string basePrefix = basePath.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
			string targetPath = Path.GetFullPath(Path.Combine(basePath, fileName));

			return targetPath.StartsWith(basePrefix, StringComparison.Ordinal) ? targetPath : null;
		}

		public virtual void ClockSentBackInTime(DateTime currentTime)
		{

		}
		#endregion Public Helpers
	}
}
