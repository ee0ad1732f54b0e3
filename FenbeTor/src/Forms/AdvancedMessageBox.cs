using System.Drawing;
using System.Windows.Forms;

namespace FenbeTor.Forms
{
    /// <summary>
    /// Style of an AdvancedMessageBox; Warning asks Yes or No.
    /// </summary>
    public enum CMMsgBoxStyle
    {
        Warning
    }

    /// <summary>
    /// Message box with a message, a scrollable details text and Yes/No buttons; ShowDialog
    /// returns DialogResult.Yes or No.
    /// </summary>
    public class AdvancedMessageBox : Form
    {
        public AdvancedMessageBox(CMMsgBoxStyle style, string message, string caption, string details, MessageBoxIcon icon)
        {
            var picture = new PictureBox { Location = new Point(12, 12), Size = new Size(32, 32), Image = GetIcon(icon) };
            var label = new Label { Location = new Point(56, 12), Size = new Size(316, 48), Text = message, Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right };
            var textBox = new TextBox { Location = new Point(12, 66), Size = new Size(360, 120), Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical, Text = details,
                Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right };
            var buttonYes = new Button { Location = new Point(216, 196), Size = new Size(75, 25), Text = "Yes", DialogResult = DialogResult.Yes, Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
            var buttonNo = new Button { Location = new Point(297, 196), Size = new Size(75, 25), Text = "No", DialogResult = DialogResult.No, Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
            // The size first: anchored controls keep their distances to the edges they have when added.
            ClientSize = new Size(384, 233);
            Controls.AddRange(new Control[] { picture, label, textBox, buttonYes, buttonNo });
            AcceptButton = buttonYes;
            CancelButton = buttonNo;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = caption;
        }

        private static Image GetIcon(MessageBoxIcon icon)
        {
            switch (icon)
            {
                case MessageBoxIcon.Warning: return SystemIcons.Warning.ToBitmap();
                case MessageBoxIcon.Error: return SystemIcons.Error.ToBitmap();
                case MessageBoxIcon.Question: return SystemIcons.Question.ToBitmap();
                case MessageBoxIcon.Information: return SystemIcons.Information.ToBitmap();
            }
            return null;
        }
    }
}
