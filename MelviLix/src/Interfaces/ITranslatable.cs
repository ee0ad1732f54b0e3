/*
 * Marks a type with a settable Text string.
 */
namespace MelviLix.Interfaces
{
    public interface ITranslatable
    {
        string Text { get; set; }
    }
}
