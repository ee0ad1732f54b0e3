/*
 * Property-change callback with the same parameters as ISubnodeManager.PropertyChanged, so that
 * method can be bound to it.
 */
namespace MelviLix.References
{
    public delegate void CMObjectPropertyChangedDelagate(string deviceName, string propertyName, object value);
}
