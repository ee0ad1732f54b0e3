/*
 * Image editor contract, registered through IConfig.RegisterImagesEditor; refreshes a node's
 * subnodes.
 */
using MelviLix.Data;

namespace MelviLix.Interfaces
{
    public interface IImagesEditor
    {
        void RefreshSubNodes(NodeHost nh);
    }
}
