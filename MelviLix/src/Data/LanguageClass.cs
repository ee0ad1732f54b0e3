using System;

namespace MelviLix.Data
{
	/// <summary>
	/// A language a client can choose: its two-letter code and its display name.
	/// </summary>
	[Serializable]
	public class LanguageClass
	{
		public string Name;
		public string DisplayName;

		public LanguageClass(string name, string displayName)
		{
			Name = name;
			DisplayName = displayName;
		}
	}
}
