using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace FenbeTor.Helpers
{
    /// <summary>
    /// Where the icon of a CMButton stands: left of the text in the middle, above the text, or
    /// left of text that starts at the left edge.
    /// </summary>
    public enum CMButtonOrientation
    {
        Horizontal,
        Vertical,
        Left
    }

    /// <summary>
    /// A painted touch button: a rounded face in BackColor (BackColorOn while State is on), an
    /// icon (Icon, or the common icon named by ImageSvg), the text and an optional status light.
    /// BackColor may be transparent.
    /// </summary>
    public class CMButton : Control
    {
        #region fields

        private Color mBackColorOn = Color.Yellow;
        private Color mBorderColor = Color.Empty;
        private Color mTextColor = Color.White;
        private Color mTextColorOn = Color.Empty;
        private Color mStatusLightColorOn = Color.Empty;
        private Color mStatusLightColorOff = Color.Empty;
        private bool mAutoTextColor;
        private bool mCenterIcon;
        private bool mColorIcon;
        private bool mHideBorder;
        private bool mHideShadows;
        private bool mInvertStatusLight;
        private bool mShowSettingsButton;
        private bool mShowStatusLight;
        private bool mState;
        private int mRoundness = 5;
        private Image mIcon;
        private string mImageSvg;
        private string mStatusText;
        private CMButtonOrientation mOrientation;

        #endregion

        public CMButton()
        {
            SetStyle(ControlStyles.SupportsTransparentBackColor | ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint |
                ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
        }

        #region properties

        /// <summary>
        /// Size the button was laid out for; kept for the designers, not used in painting.
        /// </summary>
        public new Size DefaultSize { get; set; }

        public Color BackColorOn { get { return mBackColorOn; } set { mBackColorOn = value; Invalidate(); } }

        /// <summary>
        /// Empty draws the border a shade darker than the face.
        /// </summary>
        public Color BorderColor { get { return mBorderColor; } set { mBorderColor = value; Invalidate(); } }

        public Color TextColor { get { return mTextColor; } set { mTextColor = value; Invalidate(); } }

        /// <summary>
        /// Text colour while State is on; Empty keeps TextColor.
        /// </summary>
        public Color TextColorOn { get { return mTextColorOn; } set { mTextColorOn = value; Invalidate(); } }

        public Color StatusLightColorOn { get { return mStatusLightColorOn; } set { mStatusLightColorOn = value; Invalidate(); } }

        public Color StatusLightColorOff { get { return mStatusLightColorOff; } set { mStatusLightColorOff = value; Invalidate(); } }

        /// <summary>
        /// True picks dark or bright text from the brightness of the face (of what is behind a
        /// transparent face) instead of TextColor.
        /// </summary>
        public bool AutoTextColor { get { return mAutoTextColor; } set { mAutoTextColor = value; Invalidate(); } }

        /// <summary>
        /// True draws only the icon, in the middle.
        /// </summary>
        public bool CenterIcon { get { return mCenterIcon; } set { mCenterIcon = value; Invalidate(); } }

        /// <summary>
        /// True draws the icon in its own colours, false in the text colour.
        /// </summary>
        public bool ColorIcon { get { return mColorIcon; } set { mColorIcon = value; Invalidate(); } }

        public bool HideBorder { get { return mHideBorder; } set { mHideBorder = value; Invalidate(); } }

        public bool HideShadows { get { return mHideShadows; } set { mHideShadows = value; Invalidate(); } }

        public bool InvertStatusLight { get { return mInvertStatusLight; } set { mInvertStatusLight = value; Invalidate(); } }

        public bool ShowSettingsButton { get { return mShowSettingsButton; } set { mShowSettingsButton = value; Invalidate(); } }

        public bool ShowStatusLight { get { return mShowStatusLight; } set { mShowStatusLight = value; Invalidate(); } }

        /// <summary>
        /// On or off; on draws the face in BackColorOn.
        /// </summary>
        public bool State { get { return mState; } set { mState = value; Invalidate(); } }

        /// <summary>
        /// Corner radius in pixels.
        /// </summary>
        public int Roundness { get { return mRoundness; } set { mRoundness = value; Invalidate(); } }

        /// <summary>
        /// Icon image; when null, ImageSvg names a common icon drawn with BitmapGet.
        /// </summary>
        public Image Icon { get { return mIcon; } set { mIcon = value; Invalidate(); } }

        public string ImageSvg { get { return mImageSvg; } set { mImageSvg = value; Invalidate(); } }

        /// <summary>
        /// Smaller second line under the text.
        /// </summary>
        public string StatusText { get { return mStatusText; } set { mStatusText = value; Invalidate(); } }

        public CMButtonOrientation Orientation { get { return mOrientation; } set { mOrientation = value; Invalidate(); } }

        #endregion

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            Invalidate();
        }

        #region paint

        protected override void OnPaint(PaintEventArgs e)
        {
            var g = e.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            var face = mState ? mBackColorOn : BackColor;
            var rect = new Rectangle(0, 0, Width - (mHideShadows ? 1 : 3), Height - (mHideShadows ? 1 : 3));
            if (rect.Width <= 0 || rect.Height <= 0) return;

            if (!mHideShadows && face.A > 0)
                using (var path = RoundedRect(new Rectangle(2, 2, rect.Width, rect.Height), mRoundness))
                using (var brush = new SolidBrush(Color.FromArgb(60, Color.Black)))
                    g.FillPath(brush, path);
            using (var path = RoundedRect(rect, mRoundness))
            {
                using (var brush = new SolidBrush(face))
                    g.FillPath(brush, path);
                if (!mHideBorder)
                    using (var pen = new Pen(mBorderColor.IsEmpty ? ControlPaint.Dark(face.A > 0 ? face : Color.Gray) : mBorderColor))
                        g.DrawPath(pen, path);
            }

            var text = mState && !mTextColorOn.IsEmpty ? mTextColorOn : mTextColor;
            var behind = face;
            for (var parent = Parent; behind.A == 0 && parent != null; parent = parent.Parent)
                behind = parent.BackColor;
            if (mAutoTextColor && behind.A > 0)
                text = behind.GetBrightness() > 0.6f ? Color.FromArgb(50, 50, 50) : Color.FromArgb(220, 220, 220);

            var content = Rectangle.Inflate(rect, -4, -4);
            if (mShowStatusLight)
            {
                bool on = mState != mInvertStatusLight;
                var light = on ? mStatusLightColorOn : mStatusLightColorOff;
                using (var brush = new SolidBrush(light.IsEmpty ? (on ? Color.LimeGreen : Color.DarkGray) : light))
                    g.FillRectangle(brush, content.Left, content.Bottom - 4, content.Width, 4);
                content.Height -= 6;
            }
            if (mShowSettingsButton)
                using (var brush = new SolidBrush(text))
                    for (int i = 0; i < 3; i++)
                        g.FillEllipse(brush, content.Right - 4, content.Top + i * 5, 3, 3);

            var icon = mIcon;
            int iconSize = Math.Min(content.Height, content.Width);
            if (mOrientation == CMButtonOrientation.Vertical && !mCenterIcon && !string.IsNullOrEmpty(Text))
                iconSize = Math.Min(iconSize, content.Height - Font.Height * (string.IsNullOrEmpty(mStatusText) ? 1 : 2));
            else if (!mCenterIcon && !string.IsNullOrEmpty(Text))
                iconSize = Math.Min(iconSize, content.Width - 2 - TextRenderer.MeasureText(Text, Font).Width);
            if (icon == null && !string.IsNullOrEmpty(mImageSvg) && iconSize > 0)
                icon = BitmapGet.GetCommonIcon(mImageSvg, iconSize);

            var textRect = content;
            if (icon != null && iconSize > 0)
            {
                Rectangle iconRect;
                if (mCenterIcon || string.IsNullOrEmpty(Text))
                    iconRect = new Rectangle(content.Left + (content.Width - iconSize) / 2, content.Top + (content.Height - iconSize) / 2, iconSize, iconSize);
                else if (mOrientation == CMButtonOrientation.Vertical)
                {
                    iconRect = new Rectangle(content.Left + (content.Width - iconSize) / 2, content.Top, iconSize, iconSize);
                    textRect = Rectangle.FromLTRB(content.Left, iconRect.Bottom, content.Right, content.Bottom);
                }
                else
                {
                    iconRect = new Rectangle(content.Left, content.Top + (content.Height - iconSize) / 2, iconSize, iconSize);
                    textRect = Rectangle.FromLTRB(iconRect.Right + 2, content.Top, content.Right, content.Bottom);
                }
                DrawIcon(g, icon, iconRect, text);
            }
            if (mCenterIcon && icon != null) return;

            var flags = TextFormatFlags.VerticalCenter | TextFormatFlags.WordBreak | TextFormatFlags.EndEllipsis |
                (mOrientation == CMButtonOrientation.Left ? TextFormatFlags.Left : TextFormatFlags.HorizontalCenter);
            if (!string.IsNullOrEmpty(mStatusText))
            {
                var statusRect = Rectangle.FromLTRB(textRect.Left, textRect.Bottom - Font.Height, textRect.Right, textRect.Bottom);
                textRect.Height -= Font.Height;
                TextRenderer.DrawText(g, mStatusText, Font, statusRect, Color.FromArgb(180, text), flags);
            }
            TextRenderer.DrawText(g, Text, Font, textRect, text, flags);
        }

        private void DrawIcon(Graphics g, Image icon, Rectangle rect, Color color)
        {
            if (mColorIcon)
            {
                g.DrawImage(icon, rect);
                return;
            }
            // Every pixel takes the text colour and keeps its own alpha.
            var matrix = new ColorMatrix(new float[][] {
                new float[] { 0, 0, 0, 0, 0 },
                new float[] { 0, 0, 0, 0, 0 },
                new float[] { 0, 0, 0, 0, 0 },
                new float[] { 0, 0, 0, 1, 0 },
                new float[] { color.R / 255f, color.G / 255f, color.B / 255f, 0, 1 } });
            using (var attributes = new ImageAttributes())
            {
                attributes.SetColorMatrix(matrix);
                g.DrawImage(icon, rect, 0, 0, icon.Width, icon.Height, GraphicsUnit.Pixel, attributes);
            }
        }

        private static GraphicsPath RoundedRect(Rectangle rect, int radius)
        {
            var path = new GraphicsPath();
            int d = Math.Min(Math.Max(radius, 0) * 2, Math.Min(rect.Width, rect.Height));
            if (d <= 0)
            {
                path.AddRectangle(rect);
                return path;
            }
            path.AddArc(rect.Left, rect.Top, d, d, 180, 90);
            path.AddArc(rect.Right - d, rect.Top, d, d, 270, 90);
            path.AddArc(rect.Right - d, rect.Bottom - d, d, d, 0, 90);
            path.AddArc(rect.Left, rect.Bottom - d, d, d, 90, 90);
            path.CloseFigure();
            return path;
        }

        #endregion
    }
}
