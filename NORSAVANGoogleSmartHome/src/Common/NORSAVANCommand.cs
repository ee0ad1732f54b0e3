/*
 * Defines a request whose Type decides what Value must hold.
 */
using System;

namespace NORSAVANGoogleSmartHome.Common
{
	public enum CommandType
	{
		Sync,
		Query,
		Execute
	}

	public class NORSAVANCommand
	{
		public CommandType Type { get; set; }

		public object Value { get; set; }
	}
}
