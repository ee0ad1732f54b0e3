using System.Windows.Forms;
using CalvaVel.Data;

namespace LorveVel.Panels
{
    /// <summary>
    /// Shows the controller's web UI, the page at the address the profile connected to.
    /// </summary>
    public class ThemeViewerWeb : UserControl
    {
        private WebBrowser mWebBrowser;

        public void Init(ClientForm client, ConnectionProfile profile)
        {
            mWebBrowser = new WebBrowser { Dock = DockStyle.Fill };
            Controls.Add(mWebBrowser);
            mWebBrowser.Navigate(profile.CurrentUrl ?? profile.ServerUrl);
        }
    }
}
