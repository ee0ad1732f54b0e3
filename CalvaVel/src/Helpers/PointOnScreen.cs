using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace CalvaVel.Helpers
{
    public static class PointOnScreen
    {
        /// <summary>
        /// True when the point lies on one of the screens now connected, so a window saved on a
        /// screen that is gone can be moved back.
        /// </summary>
        public static bool ThisPointIsOnOneOfTheConnectedScreens(Point point)
        {
            return Screen.AllScreens.Any(screen => screen.Bounds.Contains(point));
        }
    }
}
