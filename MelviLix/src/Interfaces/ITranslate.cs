/*
 * Registers translation strings and applies a translation for a given CultureInfo.
 */
using System.Globalization;

namespace MelviLix.Interfaces
{
    public interface ITranslate
    {
        void RegisterTranslations();

        void Translate(CultureInfo cultureInfo);
    }
}
