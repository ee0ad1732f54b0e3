/*
 * Converts between a packed 0xRRGGBB integer and a color in both directions, ignoring the top
 * byte.
 */
using MelviLix.Drawing;
using System;
using System.Globalization;

namespace NORSAVANGoogleSmartHome.Common
{
	internal class ColorConverter
	{
		#region Methods

		public static MelviLix.Drawing.Color GetColorFromHex(int hexNumber)
		{
			// On little-endian machines 0xFF8000 is stored as bytes 00 80 FF 00, so hex[2]=255 is
			// red, hex[1]=128 is green and hex[0]=0 is blue.
			byte[] hex = BitConverter.GetBytes(hexNumber);

			if (BitConverter.IsLittleEndian)
			{
				return MelviLix.Drawing.Color.FromArgb(hex[2], hex[1], hex[0]);
			}
			else
			{
				return MelviLix.Drawing.Color.FromArgb(hex[1], hex[2], hex[3]);
			}
		}

		public static int GetHexNumber(MelviLix.Drawing.Color color)
		{
			return int.Parse(color.R.ToString("X2") + color.G.ToString("X2") + color.B.ToString("X2"), NumberStyles.HexNumber);
		}

		#endregion
	}
}
