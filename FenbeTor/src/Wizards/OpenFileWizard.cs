/*
 * Implements IAddWizard with a Start method that does nothing with the host.
 */
using MelviLix.Interfaces;
using MelviLix.Data;

namespace FenbeTor.Wizards
{
    class OpenFileWizard : IAddWizard
    {
        public void Start(NodeHost host)
        {
        }
    }
}
