using System;

namespace MelviLix.References
{
    /// <summary>
    /// A reference with the number of times it was counted, for usage lists.
    /// </summary>
    [Serializable]
    public class ReferenceInfoUsagesWrapper
    {
        public ReferenceInfoUsagesWrapper(ReferenceBase reference)
        {
            Reference = reference;
            Count = 1;
        }

        public ReferenceBase Reference { get; set; }

        public int Count { get; set; }

        /// <summary>
        /// Uses only the stored paths, so a copy sent to the configurator reads the same, e.g.
        /// "Devices\Alexa\Lamp -> Devices\Lamp (2x)".
        /// </summary>
        public override string ToString()
        {
            return Reference.HostPath + " -> " + Reference.ObjectName + (Count > 1 ? " (" + Count + "x)" : "");
        }
    }
}
