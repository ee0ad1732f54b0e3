/*
 * A serializable pair of a watched path and a flag for recursive watching.
 */
using System;

namespace MelviLix.Data
{
	[Serializable()]
	public class WatchNode
	{
		public string Path { get; set; }
		public bool Recursive { get; set; }
	}
}
