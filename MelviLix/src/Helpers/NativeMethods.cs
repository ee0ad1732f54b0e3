using System.Runtime.InteropServices;

namespace MelviLix.Helpers.Instance
{
    /// <summary>
    /// Window message another instance of the program sends to bring the running one to front.
    /// On Mono (no user32) it is -1, which no message carries.
    /// </summary>
    public static class NativeMethods
    {
        public static readonly int WM_SHOWME = OS.Mono ? -1 : RegisterWindowMessage("WM_SHOWME");

        [DllImport("user32")]
        private static extern int RegisterWindowMessage(string message);
    }
}
