/*
 * Looks up display text in a translation DataTable. The third column (index 2) holds the
 * default-language keys, and the other columns are named by two-letter ISO language codes.
 * GetTranslation maps one key to the current culture's column. GetTranslations builds a full
 * key-to-text map for the current UI culture, and GetDefaultLanguage turns the third column's name
 * into a CultureInfo. Whenever a table, column, row or non-empty cell is missing, the key itself
 * serves as the text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using System.Data;

namespace DorroFen.Helpers
{
    public static class ConfigurationTranslator
    {
        public static string GetTranslation(DataTable TranslationData, String key, CultureInfo currentCulture)
        {
            if (String.IsNullOrEmpty(key))
            {
                return key;
            }
            if (TranslationData == null) return key;
            try
            {
                string languageIso = currentCulture.TwoLetterISOLanguageName;
                // Setting CaseSensitive makes the Select filter below match keys exactly, so
                // "Start" and "start" are separate rows.
                TranslationData.CaseSensitive = true;
                if (!TranslationData.Columns.Contains(languageIso))
                {
                    return key;
                }
                string defaultTranslationName = TranslationData.Columns[2].ColumnName;
                // Single quotes are doubled to keep the filter literal valid: the key O'Neil
                // becomes the literal 'O''Neil'.
                DataRow[] rows = TranslationData.Select(defaultTranslationName + "='" + key.Replace("'", "''") + "'");
                if (rows.Length == 0) return key;
                // If the key appears in several rows, only the first matching row is used.
                DataRow row = rows[0];
                string translation = "";
                if (TranslationData.Columns.Contains(languageIso))
                {
                    // A DBNull or other non-string cell fails this test, and the key is used
                    // instead.
                    if (row[currentCulture.TwoLetterISOLanguageName] is string)
                    {
                        translation = (string)row[currentCulture.TwoLetterISOLanguageName];
                        if (translation == "")
                        {
                            translation = key;
                        }
                    }
                    else
                    {
                        translation = key;
                    }
                }
                else
                {
                    translation = key;
                }
                return translation;
            }
            catch (Exception)
            {
                // Any exception, such as from a null culture or a bad filter expression, leaves
                // the key untranslated.
                return key;
            }
        }

        public static CultureInfo GetDefaultLanguage(DataTable translationData)
        {
            if (translationData != null && translationData.Columns.Count > 2)
            {
                // The third column's name must be a culture name that CultureInfo accepts, such as
                // "en"; otherwise the constructor throws.
                return new CultureInfo(translationData.Columns[2].ColumnName);
            }
            return System.Globalization.CultureInfo.CurrentUICulture;
        }

        public static Dictionary<string, string> GetTranslations(DataTable TranslationData)
        {
            Dictionary<string, string> items = new Dictionary<string, string>();
            if (TranslationData != null && TranslationData.Columns.Count > 2)
            {
                //Get translations
                foreach (DataRow row in TranslationData.Rows)
                {
                    string internalName = (string)row[2];
                    string translated = internalName;
                    if (TranslationData.Columns.Contains(System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName))
                    {
                        object translatedObject = row[System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName];
                        if (translatedObject is string && !String.IsNullOrEmpty((string)translatedObject))
                        {
                            translated = (string)translatedObject;
                        }
                    }
                    // For duplicate keys the first row wins, and later rows with the same key are
                    // skipped.
                    if (!items.ContainsKey(internalName))
                    {
                        items.Add(internalName, translated);
                    }
                }
            }
            return items;
        }
    }
}
