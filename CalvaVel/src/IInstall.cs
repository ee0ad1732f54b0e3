using System.Resources;

namespace CalvaVel
{
	/// <summary>
	/// The program that hosts the connection screens: where its files go, its name and its texts.
	/// An update installer is downloaded into ApplicationDataPath as AppName + "Setup.msi".
	/// </summary>
	public interface IInstall
	{
		string ApplicationDataPath { get; }
		string AppName { get; }
		string Type { get; }
		ResourceManager ResourceManager { get; }
	}
}
