using System.Windows.Forms;

namespace FenbeTor.Helpers
{
    /// <summary>
    /// Form shown without a border over the whole screen.
    /// </summary>
    public class CMFormFullScreen : Form
    {
        /// <summary>
        /// Call after InitializeComponent: takes the border away and maximizes the form. A form
        /// placed inside another control needs TopLevel = false as well.
        /// </summary>
        public void InitCMForm()
        {
            FormBorderStyle = FormBorderStyle.None;
            WindowState = FormWindowState.Maximized;
        }
    }
}
