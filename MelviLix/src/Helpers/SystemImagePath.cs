using MelviLix.Data;

namespace MelviLix.Helpers
{
	/// <summary>
	/// Web path of an image embedded in an assembly, served by the web service's Images route.
	/// </summary>
	public static class SystemImagePath
	{
		/// <summary>
		/// ("NORSAVANImages", "NORSAVANImages.Icons.Client.svg") gives
		/// "Images?assem=NORSAVANImages&amp;path=NORSAVANImages.Icons.Client.svg", the form of
		/// NodeTypeInfo.IconPath.
		/// </summary>
		public static string GetImagePath(NodeHost host, string assembly, string path)
		{
			return "Images?assem=" + assembly + "&path=" + path;
		}
	}
}
