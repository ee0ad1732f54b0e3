using System.Windows.Forms;

namespace LorveVel.Helpers
{
    /// <summary>
    /// Cover over the whole window that takes the touches while it is shown; hidden until then.
    /// </summary>
    public class TouchPreventPanel : Panel
    {
        public TouchPreventPanel()
        {
            Dock = DockStyle.Fill;
            Visible = false;
        }
    }
}
