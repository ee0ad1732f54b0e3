using System.Runtime.Serialization;

namespace MelviLix.Helpers.Serialization
{
    public static class ConfigurationConverterHelper
    {
        /// <summary>
        /// Surrogate selector handed to the binary formatters of settings files. No type needs a
        /// surrogate yet, so the selector is empty and every type serializes itself.
        /// </summary>
        public static SurrogateSelector SurrogateSelector => new SurrogateSelector();
    }
}
