/*
 * Draws the picture box with high-quality bicubic interpolation, so images scaled by the control
 * look smoother.
 */
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace CalvaVel.Helpers
{
    public class HighQualitySmoothPictureBox : PictureBox
    {
        protected override void OnPaintBackground(PaintEventArgs pe)
        {
            // The mode is set before each base call because the base paints during that call with
            // the Graphics it is given.
            pe.Graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
            base.OnPaintBackground(pe);
        }
        protected override void OnPaint(PaintEventArgs pe)
        {
            pe.Graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
            base.OnPaint(pe);
        }
    }
}
