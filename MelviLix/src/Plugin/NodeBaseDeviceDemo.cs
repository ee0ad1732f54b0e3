/*
 * A device base class that adds a DemoMode flag, declared as a setting marked RequiresRestart and
 * hidden from property grids by Browsable(false).
 */
using MelviLix.Attributes;
using System.ComponentModel;

namespace MelviLix.Plugin
{
	public class NodeBaseDeviceDemo : NodeBaseDevice
	{
		[SettingInfo(DisplayName = "Demo Mode", Category = "Demo", Description = "Enable demo mode. Used for demo without connected equipment.", RequiresRestart = true)]
		[Browsable(false)]
		public bool DemoMode { get; set; }

		public NodeBaseDeviceDemo()
		{
		}
	}
}
