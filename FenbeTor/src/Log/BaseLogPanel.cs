using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using FenbeTor.Helpers;
using FenbeTor.Interfaces;
using MelviLix.Data;
using MelviLix.Log.Common;
using MelviLix.Log.Filters;

namespace FenbeTor.Log
{
    /// <summary>
    /// Base of the log panels: a toolbar (refresh, page back and forward, end date, search, clear)
    /// over a grid showing one page of the server log table TableName. Pages come from the
    /// Building's GetDeviceLog(table, filter); Clear calls its ClearLog(table) after asking.
    /// </summary>
    public abstract class BaseLogPanel : System.Windows.Forms.UserControl, IConfigPanel
    {
        #region fields

        protected Bitmap alertBmp = BitmapGet.GetCommonIcon("Alert", 16);
        protected Bitmap eventBmp = BitmapGet.GetCommonIcon("Event", 16);
        protected Bitmap errorBmp = BitmapGet.GetCommonIcon("Error", 16);

        /// <summary>
        /// 1-based, as LogFilter expects.
        /// </summary>
        private int mPage = 1;

        private ToolStrip mToolStrip;
        private ToolStripButtonSvg mButtonRefresh;
        private ToolStripButtonSvg mButtonPrevious;
        private ToolStripLabel mLabelPage;
        private ToolStripButtonSvg mButtonNext;
        private DateTimePicker mEndDate;
        private TextBox mTextSearch;
        private ToolStripButtonSvg mButtonClear;

        #endregion

        public BaseLogPanel()
        {
            Grid = new DataGridView
            {
                Dock = DockStyle.Fill,
                AllowUserToAddRows = false,
                AllowUserToDeleteRows = false,
                ReadOnly = true,
                RowHeadersVisible = false,
                BackgroundColor = Color.White,
                SelectionMode = DataGridViewSelectionMode.FullRowSelect
            };
            mButtonRefresh = new ToolStripButtonSvg { ImageSvg = "Refresh", Text = "Refresh" };
            mButtonPrevious = new ToolStripButtonSvg { ImageSvg = "Left", Text = "Previous", Enabled = false };
            mLabelPage = new ToolStripLabel("1");
            mButtonNext = new ToolStripButtonSvg { ImageSvg = "Right", Text = "Next", Enabled = false };
            // The check box of the picker turns the end date on; the whole chosen day is shown.
            mEndDate = new DateTimePicker { ShowCheckBox = true, Checked = false, Format = DateTimePickerFormat.Short, Width = 130 };
            mTextSearch = new TextBox { MinimumSize = new Size(150, 0) };
            mButtonClear = new ToolStripButtonSvg { ImageSvg = "Delete", Text = "Clear", Alignment = ToolStripItemAlignment.Right };
            mToolStrip = new ToolStrip { GripStyle = ToolStripGripStyle.Hidden, BackColor = Color.White, RenderMode = ToolStripRenderMode.System };
            mToolStrip.Items.AddRange(new ToolStripItem[] { mButtonRefresh, new ToolStripSeparator(), mButtonPrevious, mLabelPage, mButtonNext,
                new ToolStripSeparator(), new ToolStripControlHost(mEndDate),
                new ToolStripControlHost(mTextSearch) { Visible = EnableSearch, ToolTipText = "Search; separate alternatives with ';'" }, mButtonClear });

            mButtonRefresh.Click += (s, e) => LoadData();
            mButtonPrevious.Click += (s, e) => { mPage--; LoadData(); };
            mButtonNext.Click += (s, e) => { mPage++; LoadData(); };
            mEndDate.ValueChanged += (s, e) => { mPage = 1; LoadData(); };
            mTextSearch.KeyDown += (s, e) => { if (e.KeyCode == Keys.Enter) { mPage = 1; LoadData(); } };
            mButtonClear.Click += buttonClear_Click;

            Controls.Add(Grid);
            Controls.Add(mToolStrip);
            GenerateCloumns();
            InitSubControls();
        }

        #region properties

        public DataGridView Grid { get; private set; }

        /// <summary>
        /// The Building node whose log functions the panel calls.
        /// </summary>
        public NodeHost Configuration { get; set; }

        /// <summary>
        /// Server log table shown, e.g. "Devices".
        /// </summary>
        public abstract string TableName { get; }

        /// <summary>
        /// True shows the search box; read once, when the panel is built.
        /// </summary>
        public virtual bool EnableSearch
        {
            get { return false; }
        }

        #endregion

        #region members for the panels

        /// <summary>
        /// Adds the grid's columns; called once, when the panel is built.
        /// </summary>
        public abstract void GenerateCloumns();

        /// <summary>
        /// Fills a grid row from one log entry.
        /// </summary>
        public abstract void SetRow(LogDataCommon data, DataGridViewRow theRow);

        /// <summary>
        /// True when the entry matches the filter's search strings; asked only when there are some.
        /// </summary>
        public abstract bool CheckFilter(LogDataCommon data, LogFilter filter);

        /// <summary>
        /// Lets a panel add its own controls; called once, after GenerateCloumns.
        /// </summary>
        public virtual void InitSubControls()
        {
        }

        /// <summary>
        /// Called after each page is loaded.
        /// </summary>
        public virtual void OnLoadData()
        {
        }

        #endregion

        #region IConfigPanel

        /// <summary>
        /// Shows the first page of the log of the building that selectedObject belongs to.
        /// </summary>
        public void LoadPanel(NodeHost selectedObject)
        {
            Configuration = selectedObject.MainNode ?? selectedObject;
            mPage = 1;
            LoadData();
        }

        /// <summary>
        /// A log panel edits nothing.
        /// </summary>
        public void SaveChanges()
        {
        }

        #endregion

        /// <summary>
        /// Loads the current page with the end date and search text of the toolbar.
        /// </summary>
        public void LoadData()
        {
            var filter = new LogFilter(mEndDate.Checked, mEndDate.Value, EnableSearch ? mTextSearch.Text : "", mPage);
            var rows = Configuration.CallFunction("GetDeviceLog", new object[] { TableName, filter }) as IEnumerable;
            int count = 0;
            Grid.Rows.Clear();
            if (rows != null)
            {
                foreach (LogDataCommon data in rows)
                {
                    count++;
                    if (filter.SearchStrings.Count > 0 && !CheckFilter(data, filter)) continue;
                    SetRow(data, Grid.Rows[Grid.Rows.Add()]);
                }
            }
            mLabelPage.Text = mPage.ToString();
            mButtonPrevious.Enabled = mPage > 1;
            // A full page means there may be more.
            mButtonNext.Enabled = count >= filter.Limit;
            OnLoadData();
        }

        private void buttonClear_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show(this, "Are you sure you want to clear the log?", Text, MessageBoxButtons.YesNo, MessageBoxIcon.Warning) != DialogResult.Yes) return;
            Configuration.CallFunction("ClearLog", new object[] { TableName });
            mPage = 1;
            LoadData();
        }
    }
}
