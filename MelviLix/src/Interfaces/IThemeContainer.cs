/*
 * Theme control that holds other controls: a settable Controls list, a read-only AllControls list,
 * and lookup by ID.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace MelviLix.Interfaces
{
    public interface IThemeContainer : IThemeControl, ISerializable, ITranslate
    {
        List<IThemeControl> Controls { get; set; }
        
        List<IThemeControl> AllControls { get; }

        IThemeControl GetControlByID(string controlId);
    }
}
