/*
 * Pairs the previous and current path of one navigation step in an IAction object, and both paths
 * stay settable after construction.
 */
using MelviLix.Log.Undo;

namespace FenbeTor
{
    public class NavigationData : IAction
    {
        public NavigationData(string prev, string current)
        {
            PreviousPath = prev;
            CurrentPath = current;
        }

        public string PreviousPath { get; set; }
        public string CurrentPath { get; set; }
    }
}
