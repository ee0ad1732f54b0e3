using System;
using System.Configuration;
using System.Drawing;
using System.Net;
using System.Text;
using System.Windows.Forms;
using MelviLix.Data;
using Newtonsoft.Json;

namespace DorroFen.Config.Forms
{
    /// <summary>
    /// Finds the sun's position from an address: the address lookup service (its URL in the
    /// NORSAVAN_GEOCODE_URL variable or the GeocodeUrl app setting) is asked with ?address=, its
    /// JSON answer (RequestResults) is listed, and OK sets the chosen place's Latitude and
    /// Longitude on the Sun node.
    /// </summary>
    public class SunPositionForm : Form
    {
        private NodeHost mSun;

        private Label labelAddress;
        private TextBox textBoxAddress;
        private Button buttonSearch;
        private ListBox listBoxResults;
        private Label labelPosition;
        private Button buttonOK;
        private Button buttonCancel;

        public SunPositionForm(NodeHost sun)
        {
            mSun = sun;
            InitializeComponent();
            labelPosition.Text = "Latitude " + sun.GetSetting("Latitude") + ", Longitude " + sun.GetSetting("Longitude");
        }

        private void buttonSearch_Click(object sender, EventArgs e)
        {
            string url = Environment.GetEnvironmentVariable("NORSAVAN_GEOCODE_URL") ?? ConfigurationManager.AppSettings["GeocodeUrl"];
            if (string.IsNullOrEmpty(url))
            {
                MessageBox.Show(this, "No address lookup service is set (NORSAVAN_GEOCODE_URL or the GeocodeUrl app setting).", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            listBoxResults.Items.Clear();
            try
            {
                using (WebClient client = new WebClient { Encoding = Encoding.UTF8 })
                {
                    RequestResults results = JsonConvert.DeserializeObject<RequestResults>(client.DownloadString(url + "?address=" + Uri.EscapeDataString(textBoxAddress.Text)));
                    foreach (Result result in results.Results)
                        listBoxResults.Items.Add(result);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, "Address lookup failed: " + ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            if (listBoxResults.Items.Count > 0)
                listBoxResults.SelectedIndex = 0;
        }

        private void listBoxResults_SelectedIndexChanged(object sender, EventArgs e)
        {
            Result result = listBoxResults.SelectedItem as Result;
            if (result != null)
                labelPosition.Text = "Latitude " + result.Geometry.Location.Lat + ", Longitude " + result.Geometry.Location.Lng;
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            Result result = listBoxResults.SelectedItem as Result;
            if (result != null)
            {
                mSun.SetSetting("Latitude", result.Geometry.Location.Lat);
                mSun.SetSetting("Longitude", result.Geometry.Location.Lng);
            }
            DialogResult = DialogResult.OK;
            Close();
        }

        private void InitializeComponent()
        {
            this.labelAddress = new Label();
            this.textBoxAddress = new TextBox();
            this.buttonSearch = new Button();
            this.listBoxResults = new ListBox();
            this.labelPosition = new Label();
            this.buttonOK = new Button();
            this.buttonCancel = new Button();
            this.SuspendLayout();
            // 
            // labelAddress
            // 
            this.labelAddress.Location = new Point(12, 15);
            this.labelAddress.Name = "labelAddress";
            this.labelAddress.Size = new Size(60, 20);
            this.labelAddress.Text = "Address:";
            // 
            // textBoxAddress
            // 
            this.textBoxAddress.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.textBoxAddress.Location = new Point(72, 12);
            this.textBoxAddress.Name = "textBoxAddress";
            this.textBoxAddress.Size = new Size(219, 20);
            this.textBoxAddress.TabIndex = 0;
            // 
            // buttonSearch
            // 
            this.buttonSearch.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.buttonSearch.Location = new Point(297, 10);
            this.buttonSearch.Name = "buttonSearch";
            this.buttonSearch.Size = new Size(75, 23);
            this.buttonSearch.TabIndex = 1;
            this.buttonSearch.Text = "Search";
            this.buttonSearch.Click += new EventHandler(this.buttonSearch_Click);
            // 
            // listBoxResults
            // 
            this.listBoxResults.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.listBoxResults.DisplayMember = "FormattedAddress";
            this.listBoxResults.Location = new Point(12, 40);
            this.listBoxResults.Name = "listBoxResults";
            this.listBoxResults.Size = new Size(360, 160);
            this.listBoxResults.TabIndex = 2;
            this.listBoxResults.SelectedIndexChanged += new EventHandler(this.listBoxResults_SelectedIndexChanged);
            // 
            // labelPosition
            // 
            this.labelPosition.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.labelPosition.Location = new Point(12, 207);
            this.labelPosition.Name = "labelPosition";
            this.labelPosition.Size = new Size(360, 20);
            // 
            // buttonOK
            // 
            this.buttonOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.buttonOK.Location = new Point(216, 232);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new Size(75, 23);
            this.buttonOK.TabIndex = 3;
            this.buttonOK.Text = "OK";
            this.buttonOK.Click += new EventHandler(this.buttonOK_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.buttonCancel.Location = new Point(297, 232);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new Size(75, 23);
            this.buttonCancel.TabIndex = 4;
            this.buttonCancel.Text = "Cancel";
            // 
            // SunPositionForm
            // 
            this.AcceptButton = this.buttonSearch;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new Size(384, 267);
            this.Controls.Add(this.labelAddress);
            this.Controls.Add(this.textBoxAddress);
            this.Controls.Add(this.buttonSearch);
            this.Controls.Add(this.listBoxResults);
            this.Controls.Add(this.labelPosition);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonCancel);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SunPositionForm";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Sun Position";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
