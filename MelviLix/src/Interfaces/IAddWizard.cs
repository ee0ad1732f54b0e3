/*
 * Contract for a wizard; Start receives the NodeHost it works on.
 */
using System.Windows;
using MelviLix.Data;

namespace MelviLix.Interfaces
{
    public interface IAddWizard
    {
        void Start(NodeHost host);
    }
}
