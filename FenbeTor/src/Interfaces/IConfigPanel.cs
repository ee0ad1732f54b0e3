using MelviLix.Data;

namespace FenbeTor.Interfaces
{
    /// <summary>
    /// Panel the configurator shows for a node: LoadPanel fills it from the node, SaveChanges
    /// writes the edits back.
    /// </summary>
    public interface IConfigPanel
    {
        void LoadPanel(NodeHost selectedObject);
        void SaveChanges();
    }
}
