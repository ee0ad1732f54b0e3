/*
 * Copies the string resources of a ResourceManager into serializable per-language tables of name
 * and text pairs, and translates messages by key. The AssemblyTranslations constructor builds one
 * TranslationTable for each requested culture that has a resource set. English is read from the
 * invariant resources, so the fallback table is named "en". Translate picks the table matching the
 * caller's two-letter language, or else the "en" table, and passes it the "en" table as a
 * fallback. TranslationTable.Translate replaces a whole single-word message or each bracketed key,
 * and any failure returns the message unchanged.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using System.Resources;
using System.Reflection;

namespace MelviLix.NameSpace
{
	[Serializable()]
	public class AssemblyTranslations
	{
		public string Assembly;
		public List<TranslationTable> Items;

		/// <summary>
		/// Each culture is reduced to its two-letter name, so the languages must differ there. For
		/// example, de-DE and de-AT would give two "de" tables, and the SingleOrDefault lookups in
		/// Translate would then throw and return messages untranslated.
		/// </summary>
		public AssemblyTranslations(string assembly, ResourceManager resourceManager, List<CultureInfo> languages)
		{
			Assembly = assembly;
			Items = new List<TranslationTable>();

			ResourceManager rm = resourceManager;
			foreach (CultureInfo ci in languages)
			{
				try
				{
					//SelectLanguage
					if (ci.TwoLetterISOLanguageName == "en")
					{
						using (ResourceSet resourceSet = rm.GetResourceSet(CultureInfo.InvariantCulture, true, false))
						{
							if (resourceSet != null)
							{
								Items.Add(new TranslationTable(ci.TwoLetterISOLanguageName, resourceSet));
							}
						}
					}
					else
					{
						// tryParents is false, so only the culture's own resource set is used.
						// When there is none the result is null and that language gets no table.
						using (ResourceSet resourceSet = rm.GetResourceSet(ci, true, false))
						{
							if (resourceSet != null)
							{
								Items.Add(new TranslationTable(ci.TwoLetterISOLanguageName, resourceSet));
							}
						}
					}
				}
				catch (Exception)
				{
					Console.WriteLine(ci + " is not available on the machine or is an invalid culture identifier.");
				}
			}
		}

		public string Translate(string message, CultureInfo language)
		{
			try
			{
				// If no "en" table exists, defaultTable is null. A key the selected table lacks
				// then throws inside TranslationTable.Translate, and the message comes back as
				// given.
				TranslationTable defaultTable = Items.SingleOrDefault(x => x.Language == "en");
				TranslationTable selectedTable = Items.SingleOrDefault(x => x.Language == language.TwoLetterISOLanguageName);
				if (selectedTable == null)
					selectedTable = defaultTable;
				if (selectedTable != null)
					return selectedTable.Translate(message, defaultTable);

				return message;
			}
			catch (Exception)
			{
				return message;
			}
		}
	}

	[Serializable()]
	public class TranslationTable
	{
		public string Language;
		public List<TranslationItem> Items;

		public TranslationTable(string language, ResourceSet rs)
		{
			Language = language;

			Items = new List<TranslationItem>();

			// Each value is cast to string, so a non-string resource throws here, and the
			// constructor's catch drops that whole language.
			foreach (DictionaryEntry entry in rs)
			{
				Items.Add(new TranslationItem((string)entry.Key, (string)entry.Value));
			}
		}

		public string Translate(string message, TranslationTable defTable)
		{
			try
			{
				List<string> words = new List<string>();
				words.AddRange(Items.Select(o => o.Name));

				// A message with no space that does not start with '[' is treated as a single key,
				// not as text with bracketed keys.
				if (!message.Contains(" ") && !message.StartsWith("["))
				{
					//single word translation
					return TranslateWord(message, defTable);
				}

				string returnMessage = "";
				// For "Press [OK] now", the split gives "Press " and "OK] now". The first part is
				// copied as is; the second yields the translation of "OK" followed by " now", so
				// the brackets themselves are dropped.
				string[] parts = message.Split('[');
				foreach (string part in parts)
				{
					if (part.Contains(']'))
					{
						string subPart = part.Substring(0, part.IndexOf(']'));
						if (words.Contains(subPart))
						{
							string translation = TranslateWord(subPart, defTable);
							returnMessage += translation;
						}
						else
						{
							try
							{
								string translation = TranslateWord(subPart, defTable);
								returnMessage += translation;
							}
							catch (Exception)
							{
							}
						}
						if (part.IndexOf(']') + 1 < part.Length)
						{
							string subPart2 = part.Substring(part.IndexOf(']') + 1);
							returnMessage += subPart2;
						}
					}
					else
					{
						returnMessage += part;
					}
				}
				return returnMessage;
			}
			catch(Exception ex)
			{
				return message;
			}
		}

		/// <summary>
		/// Looks in this table first, then in the fallback table, and returns the key itself when
		/// neither has it.
		/// </summary>
		private string TranslateWord(string word, TranslationTable defTable)
		{
			TranslationItem found = Items.SingleOrDefault(x => x.Name == word);
			if (found != null)
			{
				return found.Text;
			}

			TranslationItem defFound = defTable.Items.SingleOrDefault(x => x.Name == word);
			if (defFound != null)
			{
				return defFound.Text;
			}

			return word;
		}
	}

	[Serializable()]
	public class TranslationItem
	{
		public string Name;
		public string Text;

		public TranslationItem(string name, string text)
		{
			Name = name; 
			Text = text;
		}
	}
}
