/*
 * Reference tied to a NodeHost: initialise, register against a host, and clear.
 */
using MelviLix.Data;

namespace MelviLix.References
{
    public interface IReference
    {
        void Init(NodeHost host);
        
        void RegisterReference(NodeHost host);
        
        void ClearReference();
    }
}
