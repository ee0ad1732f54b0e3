/*
 * Gives a themes folder node two task functions. Each one forwards a sound or a text to every node
 * in Host.Nodes through IThemePanel.
 */
using System;
using MelviLix;
using MelviLix.Attributes;
using MelviLix.Data;
using MelviLix.Interfaces;
using MelviLix.Plugin;
using MelviLix.ValueTypes;

namespace DorroFen
{
    [Serializable()]
    [NodeInfo(DisplayName = "Themes", Icon = "DorroFen.Icons.Themes.svg", Info = "Contains visualization themes.", Catergory = "Themes", FolderNode = true, SystemNode = true)]
    public class Themes : NodeBase
    {
        [FunctionInfo(DisplayName = "Play Sound", Description = "Plays audio file on connected client devices.", FunctionTaskRun = true)]
        public void PlaySound(PlaySound sound)
        {
            // Each NodeObject is cast to IThemePanel. One that does not implement it throws
            // InvalidCastException, and the remaining nodes are skipped. An empty Nodes collection
            // does nothing.
            foreach (var host in Host.Nodes)
            {
                ((IThemePanel)host.NodeObject).PlaySound(sound);
            }
        }

        [FunctionInfo(DisplayName = "Speak Text", Description = "Starts text to speech on connected client devices.", FunctionTaskRun = true)]
        public void SpeakText(CMString text)
        {
            foreach (var host in Host.Nodes)
            {
                ((IThemePanel)host.NodeObject).SpeakText(text);
            }
        }
    }
}
