using System.Runtime.InteropServices;

namespace MelviLix.Helpers.Hardware
{
    public static class MonitorManagement
    {
        [DllImport("user32.dll", EntryPoint = "SendMessage")]
        private static extern int NativeSendMessage(int hWnd, int msg, int wParam, int lParam);

        /// <summary>
        /// Sends a window message (e.g. monitor power off). Skipped on Mono, where it returns 0.
        /// </summary>
        public static int SendMessage(int hWnd, int msg, int wParam, int lParam)
        {
            return OS.Mono ? 0 : NativeSendMessage(hWnd, msg, wParam, lParam);
        }
    }
}
