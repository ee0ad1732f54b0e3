using MelviLix.Data;
using MelviLix.Drawing;
using System.Runtime.Serialization;

namespace MelviLix.Interfaces
{
    /// <summary>
    /// Serializable, translatable UI control placed on a themed panel.
    /// </summary>
    public interface IThemeControl : ISerializable, ITranslate
    {
        /// <summary>
        /// Parent is the enclosing container, and Panel is the themed panel that holds the control.
        /// </summary>
        IThemeControl Parent { get; set; }
        
        NodeHost Host { get; set;}

        IThemePanel Panel { get; set; }

        string ID { get; set; }

        Point Location { get; set; }

        Size Size { get; set; }

        string UIControlType { get; }

        string Name { get; set; }

        void Init();
    }

    /// <summary>
    /// Marks a general control, one not tied to a node type (NamespaceBrowser sets GeneralControl).
    /// </summary>
    public interface IThemeControlOther : IThemeControl
    {
    }

    /// <summary>
    /// Marks a control that builds its child controls itself; settings holding such child controls
    /// are not registered as references.
    /// </summary>
    public interface IThemeControlAutomatic : IThemeControl
    {
    }
}
