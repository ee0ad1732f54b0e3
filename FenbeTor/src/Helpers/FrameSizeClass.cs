using System;
using System.Windows.Forms;

namespace FenbeTor.Helpers
{
    public static class FrameSizeClass
    {
        /// <summary>
        /// Centres the frame in an area of width × height (its parent's client area); where the
        /// frame is larger than the area it stays at the left or top edge.
        /// </summary>
        public static void CenterPanel(int width, int height, Control frame)
        {
            frame.Location = new System.Drawing.Point(Math.Max(0, (width - frame.Width) / 2), Math.Max(0, (height - frame.Height) / 2));
        }
    }
}
