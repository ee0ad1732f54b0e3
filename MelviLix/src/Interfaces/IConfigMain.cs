/*
 * Gives access to the IConfig configuration panel through a read-only property.
 */
namespace MelviLix.Interfaces
{
    public interface IConfigMain
    {
        IConfig IConfigPanel { get; }
    }
}
