using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using MelviLix.Data;

namespace MelviLix.Helpers
{
	/// <summary>
	/// Languages the program has translations for: English (the neutral resources) and every
	/// culture folder beside MelviLix.dll that holds satellite resource assemblies.
	/// </summary>
	public static class AvailableLanguages
	{
		public static List<CultureInfo> GetAvailableLanguages()
		{
			List<CultureInfo> languages = new List<CultureInfo> { new CultureInfo("en") };
			string folder = Path.GetDirectoryName(typeof(AvailableLanguages).Assembly.Location);
			foreach (string dir in Directory.GetDirectories(folder))
			{
				try
				{
					CultureInfo ci = new CultureInfo(Path.GetFileName(dir));
					if (Directory.GetFiles(dir, "*.resources.dll").Length > 0 && languages.All(l => l.TwoLetterISOLanguageName != ci.TwoLetterISOLanguageName))
						languages.Add(ci);
				}
				catch (CultureNotFoundException)
				{
					// A folder that is not named after a culture is no language.
				}
			}
			return languages;
		}

		public static List<LanguageClass> GetAvailableLanguagesString()
		{
			return GetAvailableLanguages().Select(ci => new LanguageClass(ci.TwoLetterISOLanguageName, ci.DisplayName)).ToList();
		}
	}
}
