using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using MelviLix.Data;
using MelviLix.Helpers;
using MelviLix.NameSpace;

namespace FenbeTor.Forms
{
    /// <summary>
    /// Dialog that adds a subnode to parent: the node types allowed under the parent's type are
    /// listed, a unique name is proposed, and OK adds the node through the tree. File node types
    /// that load on add ask for the file first and take its name.
    /// </summary>
    public class AddNodeForm : Form
    {
        private NodeTreeView mTree;
        private NodeHost mParent;

        private ListBox listBoxTypes;
        private Label labelInfo;
        private Label labelName;
        private TextBox textBoxName;
        private Button buttonOK;
        private Button buttonCancel;

        /// <param name="inDevelopment">True lists the types marked InDevelopment as well.</param>
        public AddNodeForm(bool inDevelopment, NodeTreeView tree, NodeHost parent)
        {
            mTree = tree;
            mParent = parent;
            InitializeComponent();
            // Obsolete types are never offered for new nodes.
            foreach (NodeTypeInfo nti in parent.NodeTypeInfo.GetAvailableSubObjects().Where(x => (inDevelopment || !x.InDevelopment) && !x.IsObsolete).OrderBy(x => x.DisplayName))
                listBoxTypes.Items.Add(nti);
            if (listBoxTypes.Items.Count > 0) listBoxTypes.SelectedIndex = 0;
        }

        private void InitializeComponent()
        {
            listBoxTypes = new ListBox();
            labelInfo = new Label();
            labelName = new Label();
            textBoxName = new TextBox();
            buttonOK = new Button();
            buttonCancel = new Button();
            SuspendLayout();
            // 
            // listBoxTypes
            // 
            listBoxTypes.Location = new System.Drawing.Point(12, 12);
            listBoxTypes.Size = new System.Drawing.Size(360, 212);
            listBoxTypes.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            listBoxTypes.SelectedIndexChanged += new EventHandler(listBoxTypes_SelectedIndexChanged);
            listBoxTypes.DoubleClick += new EventHandler(buttonOK_Click);
            // 
            // labelInfo
            // 
            labelInfo.Location = new System.Drawing.Point(12, 230);
            labelInfo.Size = new System.Drawing.Size(360, 32);
            labelInfo.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            // 
            // labelName
            // 
            labelName.Location = new System.Drawing.Point(12, 270);
            labelName.Size = new System.Drawing.Size(50, 20);
            labelName.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            labelName.Text = "Name";
            // 
            // textBoxName
            // 
            textBoxName.Location = new System.Drawing.Point(62, 268);
            textBoxName.Size = new System.Drawing.Size(310, 20);
            textBoxName.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            // 
            // buttonOK
            // 
            buttonOK.Location = new System.Drawing.Point(216, 300);
            buttonOK.Size = new System.Drawing.Size(75, 25);
            buttonOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            buttonOK.Text = "OK";
            buttonOK.Click += new EventHandler(buttonOK_Click);
            // 
            // buttonCancel
            // 
            buttonCancel.Location = new System.Drawing.Point(297, 300);
            buttonCancel.Size = new System.Drawing.Size(75, 25);
            buttonCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            buttonCancel.Text = "Cancel";
            buttonCancel.DialogResult = DialogResult.Cancel;
            // 
            // AddNodeForm
            // 
            AcceptButton = buttonOK;
            CancelButton = buttonCancel;
            ClientSize = new System.Drawing.Size(384, 337);
            Controls.AddRange(new Control[] { listBoxTypes, labelInfo, labelName, textBoxName, buttonOK, buttonCancel });
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Add";
            ResumeLayout(false);
            PerformLayout();
        }

        private void listBoxTypes_SelectedIndexChanged(object sender, EventArgs e)
        {
            var nti = listBoxTypes.SelectedItem as NodeTypeInfo;
            if (nti == null) return;
            labelInfo.Text = nti.Info;
            textBoxName.Text = ConfigurationValidators.GetUniqueName(mParent, nti.DisplayName);
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            var nti = listBoxTypes.SelectedItem as NodeTypeInfo;
            if (nti == null) return;

            string name = textBoxName.Text;
            string image = null;
            if (nti.FileNode && nti.FileLoadOnAdd)
            {
                using (var dialog = new OpenFileDialog { Filter = nti.FileTypeFilter })
                {
                    if (dialog.ShowDialog(this) != DialogResult.OK) return;
                    image = dialog.FileName;
                }
                name = ConfigurationValidators.GetUniqueName(mParent, Path.GetFileName(image));
            }

            if (ConfigurationValidators.CheckIfObjectContainsIllegalChars(name))
            {
                MessageBox.Show(this, "Name cannot be empty and cannot contain character '\\' or '~'.", "", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            if (ConfigurationValidators.CheckIfObjectAlreadyExists(mParent, name))
            {
                MessageBox.Show(this, "Node with same name already exists.", "", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            if (mTree.AddSubnode(mParent, name, nti.Type, image))
            {
                DialogResult = DialogResult.OK;
                Close();
            }
        }
    }
}
