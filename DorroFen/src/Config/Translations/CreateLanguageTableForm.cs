using System;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;

namespace DorroFen.Config.Translations
{
    /// <summary>
    /// Dialog choosing the languages of the translation table. Every language (neutral culture) is
    /// listed; those that already have a column are selected. OK closes with the choice in
    /// SelectedItems.
    /// </summary>
    public class CreateLanguageTableForm : Form
    {
        private ListBox listBoxLanguages;
        private Button buttonOK;
        private Button buttonCancel;

        public CreateLanguageTableForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The chosen languages, as CultureInfo.
        /// </summary>
        public ListBox.SelectedObjectCollection SelectedItems
        {
            get { return listBoxLanguages.SelectedItems; }
        }

        /// <summary>
        /// Lists the languages and selects those named by the table's language columns (two-letter
        /// codes, after index, path and text).
        /// </summary>
        public void Init(DataTable translations)
        {
            // One entry a language code: e.g. zh-Hans and zh-Hant would both give the column zh.
            foreach (CultureInfo culture in CultureInfo.GetCultures(CultureTypes.NeutralCultures).Where(c => c.Name != "" && c.Name == c.TwoLetterISOLanguageName).OrderBy(c => c.EnglishName))
            {
                int index = listBoxLanguages.Items.Add(culture);
                if (translations != null && translations.Columns.IndexOf(culture.TwoLetterISOLanguageName) >= 3)
                    listBoxLanguages.SetSelected(index, true);
            }
        }

        private void InitializeComponent()
        {
            this.listBoxLanguages = new ListBox();
            this.buttonOK = new Button();
            this.buttonCancel = new Button();
            this.SuspendLayout();
            // 
            // listBoxLanguages
            // 
            this.listBoxLanguages.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.listBoxLanguages.DisplayMember = "EnglishName";
            this.listBoxLanguages.Location = new Point(12, 12);
            this.listBoxLanguages.Name = "listBoxLanguages";
            this.listBoxLanguages.SelectionMode = SelectionMode.MultiSimple;
            this.listBoxLanguages.Size = new Size(260, 290);
            this.listBoxLanguages.TabIndex = 0;
            // 
            // buttonOK
            // 
            this.buttonOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.buttonOK.DialogResult = DialogResult.OK;
            this.buttonOK.Location = new Point(116, 312);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new Size(75, 23);
            this.buttonOK.TabIndex = 1;
            this.buttonOK.Text = "OK";
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.buttonCancel.Location = new Point(197, 312);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new Size(75, 23);
            this.buttonCancel.TabIndex = 2;
            this.buttonCancel.Text = "Cancel";
            // 
            // CreateLanguageTableForm
            // 
            this.AcceptButton = this.buttonOK;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new Size(284, 347);
            this.Controls.Add(this.listBoxLanguages);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonCancel);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CreateLanguageTableForm";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Languages";
            this.ResumeLayout(false);
        }
    }
}
