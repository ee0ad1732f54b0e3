/*
 * Plain serializable record of a server address, a local address with its validity flag, and a
 * public key.
 */
using System;

namespace MelviLix.Data{

	[Serializable]
	public class ServerAddresses{
		public string ServerAddress;
		public string LocalAddress;
		public bool LocalValid;
		public string PublicKey;
	}
}
