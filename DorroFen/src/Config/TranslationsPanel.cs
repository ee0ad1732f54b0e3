/*
 * Edits a translation table kept as the "TranslationData" setting of a NodeHost, shown in a grid
 * under a toolbar. LoadPanel reads the table from the host and binds it to the grid. It must run
 * first, because every handler uses the host and table fields it sets. The create and update
 * handlers ask the host for a new table, and import reads one from an XML file; each replaces the
 * field and rebinds the grid. SaveChanges writes the field back under the same key, and runs after
 * import and when the panel loses focus.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Net;
using System.Windows.Forms;
using MelviLix.Data;
using Newtonsoft.Json.Linq;
using DorroFen.Config.Translations;
using FenbeTor.Helpers;
using FenbeTor.Interfaces;
using System.Xml;

namespace DorroFen.Config
{
    public class TranslationsPanel : UserControl, IConfigPanel
    {
        /// <summary>
        /// Set by LoadPanel; it supplies the table, runs SelectLanguages and RefreshTranslations,
        /// and receives the table on save.
        /// </summary>
        private NodeHost mTranslationHost;
        /// <summary>
        /// Bound to the grid and replaced as a whole by create, update and import, so each of them
        /// reassigns the grid's DataSource.
        /// </summary>
        private DataTable mTranslations;

        private IContainer components = null;
        private DataGridView dataGridView1;
        private ToolStrip toolStrip1;
        private ToolStripButtonSvg toolStripButtonCreate;
        private ToolStripButtonSvg toolStripButtonUpdate;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripButtonSvg toolStripButtonImport;
        private ToolStripButtonSvg toolStripButtonExport;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripButtonSvg toolStripButton1;

        public TranslationsPanel()
        {
            InitializeComponent();
        }

        public void LoadPanel(NodeHost selectedObject)
        {
            mTranslationHost = selectedObject;

            mTranslations = (DataTable)selectedObject.GetSetting("TranslationData");

            dataGridView1.DataSource = mTranslations;
        }

        public void SaveChanges()
        {
            mTranslationHost.SetSetting("TranslationData", mTranslations);
        }

        private void buttonCreateTable_Click(object sender, EventArgs e)
        {
            CreateLanguageTableForm translateForm = new CreateLanguageTableForm();
            
            // The dialog is given the current table, and its selection is read only when it closes
            // with OK.
            translateForm.Init(mTranslations);
            translateForm.ShowDialog();
            if (translateForm.DialogResult == System.Windows.Forms.DialogResult.OK)
            {
                // One array slot per selected item, for example three chosen languages give a
                // three-element CultureInfo array.
                CultureInfo[] languages = new CultureInfo[translateForm.SelectedItems.Count];

                for (int i = 0; i<translateForm.SelectedItems.Count; i++)
                {
                    languages[i] = (CultureInfo)translateForm.SelectedItems[i];
                }

                // The array is wrapped in an object[] so the host receives it as a single
                // argument; the returned table replaces the current one but is not saved yet.
                mTranslations = (DataTable)mTranslationHost.CallFunction("SelectLanguages", new object[] { languages });
                dataGridView1.DataSource = mTranslations;
            }
        }

        private void buttonUpdateTable_Click(object sender, EventArgs e)
        {
            // The host rebuilds the table, and the result reaches the host setting only when
            // SaveChanges runs.
            mTranslations = (DataTable)mTranslationHost.CallFunction("RefreshTranslations");
            dataGridView1.DataSource = mTranslations;
        }

        private void buttonExport_Click(object sender, EventArgs e)
        {
            SaveFileDialog SFD = new SaveFileDialog();
            
            SFD.Filter = "XML file|*.xml";

            if (SFD.ShowDialog(this) == System.Windows.Forms.DialogResult.OK)
            {
                if (SFD.FileName != "")
                {
                    using (StreamWriter writer = new StreamWriter(SFD.FileName))
                    {
                        DataSet set = new DataSet();
                        // A copy is added because a DataTable can belong to only one DataSet, and
                        // this keeps the bound table out of the temporary set.
                        DataTable saving = mTranslations.Copy();
                        
                        set.Tables.Add(saving);

                        set.WriteXml(writer);
                    }
                }
            }
        }

        private void buttonImport_Click(object sender, EventArgs e)
        {
            OpenFileDialog OFD = new OpenFileDialog();

            OFD.Filter = "XML file|*.xml";

            if(OFD.ShowDialog(this)== System.Windows.Forms.DialogResult.OK)
            {
                if (OFD.FileName != "")
                    using (StreamReader reader = new StreamReader(OFD.FileName))
                    using (XmlReader xmlReader = XmlReader.Create(reader, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }))
                    {
                        DataSet set = new DataSet();

                        set.ReadXml(xmlReader);

                        // Only the first table in the file is used.
                        mTranslations = set.Tables[0];

                        // Clearing DataSource first makes the grid drop its old columns before
                        // binding the new table.
                        dataGridView1.DataSource = null;
                        dataGridView1.DataSource = mTranslations;

                        // An import is written to the host at once, unlike create and update.
                        SaveChanges();
                    }
            }
        }

        private void toolStripButtonTranslate_Click(object sender, EventArgs e)
        {
            foreach(DataColumn column in mTranslations.Columns)
            {
                // Every column other than "text" and "index" is treated as a target language, with
                // its name used as the language code.
                if(column.ColumnName != "text" && column.ColumnName != "index")
                {
                    foreach(DataRow row in mTranslations.Rows)
                    {
                        object test = row[column];

                        // Only empty or DBNull cells are filled, so existing translations are
                        // kept.
                        if((test as string) == "" || test is DBNull)
                        {
                            string english = (string)row["text"];
                            string tranlated = TranslateFree(english, column.ColumnName);
                            tranlated = tranlated.TrimStart('"');
                            tranlated = tranlated.TrimEnd('"');

                            // A capital first letter in the source is copied to the result, for
                            // example "Open" with a reply of "öffnen" gives "Öffnen".
                            if(char.IsUpper(english[0]) && tranlated.Length>0)
                            {
                                char temp = char.ToUpper(tranlated[0]);
                                tranlated = temp + tranlated.Substring(1);
                            }
                            row[column] = tranlated;
                        }
                    }
                }
            }
        }

        private string TranslateFree(string text, string langcode)
        {
            // A single space is returned unchanged without a request.
            if (text == " ")
                return " ";
            WebRequest req = HttpWebRequest.Create("http://translate.google.com/translate_a/t?client=t&text=" + Uri.EscapeDataString(text) + "&hl=en&sl=en&tl=" + langcode + "&ie=UTF-8&oe=UTF-8&multires=1&otf=2&ssel=0&tsel=0&sc=1");
            StreamReader reader = new StreamReader(req.GetResponse().GetResponseStream());

            string resp = reader.ReadToEnd();

            // Keeps the text before the first comma and drops its first three characters, for
            // example [["Hallo" becomes Hallo", and the caller trims the quote.
            resp = resp.Split(',')[0].Substring(3);

            return resp;
        }

        /// <summary>
        /// Moves the named columns to the front in the given order, for example ("index", "text")
        /// gives index ordinal 0 and text ordinal 1; a name not in the table makes Columns return
        /// null and SetOrdinal throw.
        /// </summary>
        public static void SetColumnsOrder(DataTable table, params String[] columnNames)
        {
            for (int columnIndex = 0; columnIndex < columnNames.Length; columnIndex++)
            {
                table.Columns[columnNames[columnIndex]].SetOrdinal(columnIndex);
            }
        }

        private void dataGridView1_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
        }

        private void TranslationsPanel_Leave(object sender, EventArgs e)
        {
            // Marks every pending row edit as accepted before the table is written back.
            if (mTranslations != null)
                mTranslations.AcceptChanges();

            SaveChanges();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The grid fills the panel below the toolbar, each toolbar button is wired to its handler,
        /// and the Translate button and its separator start hidden.
        /// </summary>
        private void InitializeComponent()
        {
            DataGridViewCellStyle columnHeadersStyle = new DataGridViewCellStyle();
            DataGridViewCellStyle defaultStyle = new DataGridViewCellStyle();
            DataGridViewCellStyle rowHeadersStyle = new DataGridViewCellStyle();
            this.dataGridView1 = new DataGridView();
            this.toolStrip1 = new ToolStrip();
            this.toolStripButtonUpdate = new ToolStripButtonSvg();
            this.toolStripButtonCreate = new ToolStripButtonSvg();
            this.toolStripSeparator1 = new ToolStripSeparator();
            this.toolStripButtonImport = new ToolStripButtonSvg();
            this.toolStripButtonExport = new ToolStripButtonSvg();
            this.toolStripSeparator2 = new ToolStripSeparator();
            this.toolStripButton1 = new ToolStripButtonSvg();
            ((ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.toolStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // dataGridView1
            // 
            this.dataGridView1.BackgroundColor = Color.White;
            columnHeadersStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
            columnHeadersStyle.BackColor = SystemColors.Control;
            columnHeadersStyle.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(238)));
            columnHeadersStyle.ForeColor = SystemColors.WindowText;
            columnHeadersStyle.SelectionBackColor = SystemColors.Highlight;
            columnHeadersStyle.SelectionForeColor = SystemColors.HighlightText;
            columnHeadersStyle.WrapMode = DataGridViewTriState.True;
            this.dataGridView1.ColumnHeadersDefaultCellStyle = columnHeadersStyle;
            this.dataGridView1.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            defaultStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
            defaultStyle.BackColor = SystemColors.Window;
            defaultStyle.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(238)));
            defaultStyle.ForeColor = SystemColors.ControlText;
            defaultStyle.SelectionBackColor = SystemColors.Highlight;
            defaultStyle.SelectionForeColor = SystemColors.HighlightText;
            defaultStyle.WrapMode = DataGridViewTriState.False;
            this.dataGridView1.DefaultCellStyle = defaultStyle;
            this.dataGridView1.Dock = DockStyle.Fill;
            this.dataGridView1.Location = new Point(0, 25);
            this.dataGridView1.Name = "dataGridView1";
            rowHeadersStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
            rowHeadersStyle.BackColor = SystemColors.Control;
            rowHeadersStyle.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(238)));
            rowHeadersStyle.ForeColor = SystemColors.WindowText;
            rowHeadersStyle.SelectionBackColor = SystemColors.Highlight;
            rowHeadersStyle.SelectionForeColor = SystemColors.HighlightText;
            rowHeadersStyle.WrapMode = DataGridViewTriState.True;
            this.dataGridView1.RowHeadersDefaultCellStyle = rowHeadersStyle;
            this.dataGridView1.Size = new Size(799, 475);
            this.dataGridView1.TabIndex = 2;
            this.dataGridView1.CellEndEdit += new DataGridViewCellEventHandler(this.dataGridView1_CellEndEdit);
            // 
            // toolStrip1
            // 
            this.toolStrip1.BackColor = Color.White;
            this.toolStrip1.GripStyle = ToolStripGripStyle.Hidden;
            this.toolStrip1.ImageScalingSize = new Size(18, 18);
            this.toolStrip1.Items.AddRange(new ToolStripItem[] {
            this.toolStripButtonUpdate,
            this.toolStripButtonCreate,
            this.toolStripSeparator1,
            this.toolStripButtonImport,
            this.toolStripButtonExport,
            this.toolStripSeparator2,
            this.toolStripButton1});
            this.toolStrip1.Location = new Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.RenderMode = ToolStripRenderMode.System;
            this.toolStrip1.Size = new Size(799, 25);
            this.toolStrip1.TabIndex = 3;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // toolStripButtonUpdate
            // 
            this.toolStripButtonUpdate.ImageSvg = "Refresh";
            this.toolStripButtonUpdate.ImageTransparentColor = Color.Magenta;
            this.toolStripButtonUpdate.Name = "toolStripButtonUpdate";
            this.toolStripButtonUpdate.Size = new Size(67, 22);
            this.toolStripButtonUpdate.Text = "Update";
            this.toolStripButtonUpdate.Click += new EventHandler(this.buttonUpdateTable_Click);
            // 
            // toolStripButtonCreate
            // 
            this.toolStripButtonCreate.ImageSvg = "New";
            this.toolStripButtonCreate.ImageTransparentColor = Color.Magenta;
            this.toolStripButtonCreate.Name = "toolStripButtonCreate";
            this.toolStripButtonCreate.Size = new Size(86, 22);
            this.toolStripButtonCreate.Text = "Languages";
            this.toolStripButtonCreate.Click += new EventHandler(this.buttonCreateTable_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new Size(6, 25);
            // 
            // toolStripButtonImport
            // 
            this.toolStripButtonImport.ImageSvg = "Folder";
            this.toolStripButtonImport.ImageTransparentColor = Color.Magenta;
            this.toolStripButtonImport.Name = "toolStripButtonImport";
            this.toolStripButtonImport.Size = new Size(65, 22);
            this.toolStripButtonImport.Text = "Import";
            this.toolStripButtonImport.Click += new EventHandler(this.buttonImport_Click);
            // 
            // toolStripButtonExport
            // 
            this.toolStripButtonExport.ImageSvg = "Save";
            this.toolStripButtonExport.ImageTransparentColor = Color.Magenta;
            this.toolStripButtonExport.Name = "toolStripButtonExport";
            this.toolStripButtonExport.Size = new Size(62, 22);
            this.toolStripButtonExport.Text = "Export";
            this.toolStripButtonExport.Click += new EventHandler(this.buttonExport_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new Size(6, 25);
            this.toolStripSeparator2.Visible = false;
            // 
            // toolStripButton1
            // 
            this.toolStripButton1.ImageSvg = "Build";
            this.toolStripButton1.ImageTransparentColor = Color.Magenta;
            this.toolStripButton1.Name = "toolStripButton1";
            this.toolStripButton1.Size = new Size(77, 22);
            this.toolStripButton1.Text = "Translate";
            this.toolStripButton1.Visible = false;
            this.toolStripButton1.Click += new EventHandler(this.toolStripButtonTranslate_Click);
            // 
            // TranslationsPanel
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.dataGridView1);
            this.Controls.Add(this.toolStrip1);
            this.Name = "TranslationsPanel";
            this.Size = new Size(799, 500);
            this.Leave += new EventHandler(this.TranslationsPanel_Leave);
            ((ISupportInitialize)(this.dataGridView1)).EndInit();
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
