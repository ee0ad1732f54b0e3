/*
 * Theme container and control that also plays sounds, speaks CMString text, and carries a text, an
 * image, a PropertyUpdateClass reference list and a WatchNodes string list.
 */
using MelviLix.Data;
using MelviLix.Helpers;
using MelviLix.References;
using MelviLix.ValueTypes;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace MelviLix.Interfaces
{
    public interface IThemePanel : IThemeContainer, IThemeControl, ISerializable, ITranslate
    {
        void PlaySound(PlaySound sound);

        void SpeakText(CMString text);

        string Text { get; }

        ImageReference Image { get; set; }
        
        List<PropertyUpdateClass> References { get; set; }
        
        List<string> WatchNodes { get; set; }

        /// <summary>
        /// Same signature as IThemeContainer.GetControlByID, so one public method in an
        /// implementing class satisfies both.
        /// </summary>
        IThemeControl GetControlByID(string controlId);
    }
}
