using System.Drawing;
using System.Windows.Forms;

namespace FenbeTor.Helpers
{
    /// <summary>
    /// Panel framing a group of controls; BackgroundColor, when not Empty, fills it over BackColor.
    /// </summary>
    public class CMFrame : Panel
    {
        private Color mBackgroundColor = Color.Empty;

        public Color BackgroundColor { get { return mBackgroundColor; } set { mBackgroundColor = value; Invalidate(); } }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            base.OnPaintBackground(e);
            if (mBackgroundColor.IsEmpty) return;
            using (var brush = new SolidBrush(mBackgroundColor))
                e.Graphics.FillRectangle(brush, ClientRectangle);
        }
    }
}
