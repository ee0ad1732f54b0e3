/*
 * Holds a sync answer: the device descriptions plus this node's agent id.
 */
using System.Collections.Generic;

namespace NORSAVANGoogleSmartHome.Common
{
	public class SyncResponse 
	{
		public List<GoogleSmartHomeDeviceInfo> Devices { get; set; }

		public string AgendUserId { get; set; }
	}
}
