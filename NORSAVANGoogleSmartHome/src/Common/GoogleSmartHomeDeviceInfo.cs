/*
 * Describes one device for a sync answer: its id, name, type, declared traits and attributes. The
 * trait list starts empty.
 */
using System.Collections.Generic;

namespace NORSAVANGoogleSmartHome.Common
{
	public class GoogleSmartHomeDeviceInfo
	{
		public GoogleSmartHomeDeviceInfo()
		{
			DeviceTraits = new List<DeviceTraits>();
		}

		public string DeviceId { get; set; }

		public DeviceTypeEnum DeviceType { get; set; }

		public List<DeviceTraits> DeviceTraits { get; set; }

		public string DeviceName { get; set; }

		public DeviceAttributes Attributes { get; set; }
    }
}
