using System;
using System.Drawing;
using System.Windows.Forms;
using CalvaVel.Data;
using CalvaVel.Panels;

namespace LorveVel.Panels
{
    /// <summary>
    /// Shows the controller's web UI, the page at the address the profile connected to, over a
    /// footer with the client's own functions and the way back to the connection screen.
    /// </summary>
    public class ThemeViewerWeb : UserControl
    {
        private WebBrowser mWebBrowser;
        private Panel mFooter;

        public void Init(ClientForm client, ConnectionProfile profile)
        {
            mWebBrowser = new WebBrowser { Dock = DockStyle.Fill };
            Controls.Add(mWebBrowser);
            mFooter = new Panel { Name = "panelFooter", BackColor = Color.WhiteSmoke, Dock = DockStyle.Bottom, Height = 40 };
            void AddButton(string name, string caption, string imageSvg, DockStyle dock, Action action)
            {
                var button = ProfilePanel.NewButton(name, imageSvg, dock, 120, (sender, e) => action());
                button.Text = client.ResourceManager.GetString(caption);
                mFooter.Controls.Add(button);
            }
            // Back at the left; the others at the right, in this order.
            AddButton("cmButtonConfigurator", "Configurator", "Config", DockStyle.Right, () => client.OpenConfigurator());
            AddButton("cmButtonFullScreen", "FullScreen", "FullScreen", DockStyle.Right, client.ToggleFullScreen);
            AddButton("cmButtonMinimize", "Minimize", "Minimize", DockStyle.Right, client.Minimize);
            AddButton("cmButtonMonitor", "MonitorOff", "Monitor", DockStyle.Right, client.TurnOffMonitor);
            AddButton("cmButtonKeyboard", "Keyboard", "Keyboard", DockStyle.Right, client.ShowKeyboard);
            AddButton("cmButtonBack", "Back", "Left", DockStyle.Left, () => client.ShowConnectionPanel(false, false));
            Controls.Add(mFooter);
            mWebBrowser.Navigate(profile.CurrentUrl ?? profile.ServerUrl);
        }
    }
}
