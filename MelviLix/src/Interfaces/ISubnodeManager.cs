/*
 * Subnode manager registered through IConfig; exposes its host node and receives property changes.
 */
using MelviLix.Data;

namespace MelviLix.Interfaces
{
    public interface ISubnodeManager
    {
        NodeHost SubnodeHost { get; }

        void PropertyChanged(string objectName, string propertyName, object value);
    }
}
