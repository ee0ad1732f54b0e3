using System.Windows.Forms;

namespace FenbeTor.Helpers
{
    /// <summary>
    /// Menu item whose image is the common icon named by ImageSvg.
    /// </summary>
    public class ToolStripMenuItemSvg : ToolStripMenuItem
    {
        private string mImageSvg;

        /// <summary>
        /// Setting the name draws the icon with BitmapGet at 24 pixels; the menu scales it.
        /// </summary>
        public string ImageSvg { get { return mImageSvg; } set { mImageSvg = value; Image = BitmapGet.GetCommonIcon(value, 24); } }
    }
}
