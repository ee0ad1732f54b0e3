/*
 * Node conversion result: the new object type name and new settings keyed by string.
 */
using System.Collections.Generic;

namespace MelviLix.Obsolete
{
    public interface IConvertNode
    {
        string NewObjectType { get; }
        
        Dictionary<string,object> NewSettings { get; }
    }
}
