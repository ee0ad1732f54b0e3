/*
 * Holds the name, url and icon of one setup entry, all set by the constructor.
 */
namespace MelviLix.Data
{
	public class ApplicationSetupFile
	{
		public string Name;
		public string Url;
		public string Icon;

		public ApplicationSetupFile(string name, string url, string icon)
		{
			this.Name = name;
			this.Url = url;
			this.Icon = icon;
		}
	}
}
