/*
 * Registers translation strings by path and returns a translation for a key and CultureInfo;
 * TranslationData is a settable DataTable.
 */
using System.Data;
using System.Globalization;

namespace MelviLix.Interfaces
{
    public interface IConfigurationTranslator
    {
        void RegisterTranslationString(string path, string text);

        string GetTranslation(string key, CultureInfo currentCulture);

        DataTable TranslationData { get; set; }
    }
}
