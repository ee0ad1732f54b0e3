using System;

namespace MelviLix.Data{
	/// <summary>
	/// Provide a cslass that stores a file. 
	/// </summary>
	[Serializable]
	public class NodeFile{
		/// <summary>
		/// Keeps the given array reference rather than a copy.
		/// </summary>
		public NodeFile(string name, byte[] data){
			Name = name;
			Data = data;
		}

		/// <summary>
		/// Name of the file.
		/// </summary>
		public string Name{get; set;}

		/// <summary>
		/// File data represented as byte array.
		/// </summary>
		public byte[] Data{get; set;}
	}
}
