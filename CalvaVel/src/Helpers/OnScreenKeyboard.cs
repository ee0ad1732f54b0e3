using System;
using System.Diagnostics;
using MelviLix.Helpers;

namespace CalvaVel.Helpers
{
    public static class OnScreenKeyboard
    {
        /// <summary>
        /// Starts the Windows on-screen keyboard; does nothing on Mono or where it cannot start.
        /// </summary>
        public static void ShowOsk()
        {
            if (OS.Mono) return;
            try
            {
                Process.Start("osk.exe");
            }
            catch (Exception) { }
        }
    }
}
