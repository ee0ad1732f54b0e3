/*
 * Shows debug log records in a five-column grid, filters them by path, and adds a toolbar button
 * that turns debug recording on or off through Configuration. InitSubControls builds the toolbar.
 * OnLoadData reads the current status from Configuration into both mDebug and the button. The
 * Click handler flips that status and writes it back. mDebug and the button's Checked value are
 * kept equal, and the handler toggles from mDebug.
 */
using System;
using MelviLix.Log;
using MelviLix.Log.Common;
using System.Windows.Forms;
using System.Linq;
using MelviLix;
using MelviLix.Log.Filters;
using MelviLix.Log.Data;
using FenbeTor.Helpers;
using System.Drawing;

namespace FenbeTor.Log
{
    public class DebugLogPanel : BaseLogPanel
    {
        public override string TableName
        {
            get { return MelviLix.Log.Data.DebugLog.TableName; }
        }
        public DebugLogPanel()
        {
        }

        public override void InitSubControls()
        {
            Init();
        }
        public override void OnLoadData()
        {
            // Moves the toolbar to the back of the parent's z-order, reversing the front position
            // Init gave it with SetChildIndex.
            toolStrip3.SendToBack();
            // Detaching the handler before attaching it leaves exactly one subscription, even if
            // OnLoadData runs more than once.
            toolStripButtonDebug.Click -= toolStripButtonDebug_Click;
            // Configuration must return a bool here, or the cast throws. The result replaces the
            // Checked = true that Init set.
            mDebug = toolStripButtonDebug.Checked = (bool)Configuration.CallFunction("GetDebugStatus", null);
            toolStripButtonDebug.Click += toolStripButtonDebug_Click;
        }

        public override bool EnableSearch
        {
            get { return true; }
        }

        public override void GenerateCloumns()
        {
            DataGridViewTextBoxColumn Time = new DataGridViewTextBoxColumn
            {
                HeaderText = "Time",
                Name = "Time",
                Width = 150,
                SortMode = DataGridViewColumnSortMode.NotSortable,
            };
            DataGridViewTextBoxColumn Path = new DataGridViewTextBoxColumn
            {
                HeaderText = "Path",
                Name = "Path",
                Width = 150,
                SortMode = DataGridViewColumnSortMode.NotSortable,
            };
            DataGridViewTextBoxColumn SourceType = new DataGridViewTextBoxColumn
            {
                HeaderText = "Type",
                Name = "Type",
                Width = 100,
                SortMode = DataGridViewColumnSortMode.NotSortable,
            };
            DataGridViewTextBoxColumn Name = new DataGridViewTextBoxColumn
            {
                HeaderText = "Name",
                Name = "Name",
                Width = 150,
                SortMode = DataGridViewColumnSortMode.NotSortable,
            };
            DataGridViewTextBoxColumn Data = new DataGridViewTextBoxColumn
            {
                HeaderText = "Value",
                Name = "Value",
                AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill,
                SortMode = DataGridViewColumnSortMode.NotSortable
            };
            // Display order is Time, Path, Type, Name, Value. SetRow fills cells by Name, so the
            // order of its assignments does not have to follow this.
            Grid.Columns.AddRange(new DataGridViewColumn[] { Time, Path, SourceType, Name, Data });
        }
        public override void SetRow(MelviLix.Log.Common.LogDataCommon data, DataGridViewRow theRow)
        {
            // The cast throws InvalidCastException for any record that is not a DebugLog. Tag
            // stores the record with its row.
            DebugLog debugData = (DebugLog)data;
            theRow.Tag = debugData;
            theRow.Cells["Time"].Value = debugData.Time;
            theRow.Cells["Type"].Value = debugData.SourceType;
            theRow.Cells["Path"].Value = debugData.Path;
            theRow.Cells["Name"].Value = debugData.Name;
            theRow.Cells["Value"].Value = debugData.Value;
        }

        public override bool CheckFilter(LogDataCommon data, LogFilter filter)
        {
            // Matches if Path contains any search string, ignoring case: "motor" matches
            // "Line1/Motor2". An empty SearchStrings gives false. Path must be non-null.
            return filter.SearchStrings.Any(s => { return ((DebugLog)data).Path.ToLower().Contains(s.ToLower()); });
        }


        /// <summary>
        /// Builds the toolbar in code in designer style. Layout is suspended while the strip and
        /// its one button are configured, then resumed so a single layout pass applies all of it.
        /// </summary>
        private void Init()
        {
            this.toolStrip3 = new System.Windows.Forms.ToolStrip();
            this.toolStripButtonDebug = new FenbeTor.Helpers.ToolStripButtonSvg();
            this.toolStrip3.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStrip3
            // 
            this.toolStrip3.BackColor = System.Drawing.Color.White;
            this.toolStrip3.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip3.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButtonDebug});
            this.toolStrip3.Location = new System.Drawing.Point(0, 0);
            this.toolStrip3.Name = "toolStrip3";
            this.toolStrip3.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.toolStrip3.Size = new System.Drawing.Size(636, 25);
            this.toolStrip3.TabIndex = 98;
            this.toolStrip3.Text = "toolStrip3";
            // 
            // toolStripButtonDebug
            // 
            this.toolStripButtonDebug.Checked = true;
            this.toolStripButtonDebug.CheckState = System.Windows.Forms.CheckState.Checked;
            this.toolStripButtonDebug.ImageSvg = "Record";
            this.toolStripButtonDebug.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonDebug.Name = "toolStripButtonDebug";
            this.toolStripButtonDebug.Size = new System.Drawing.Size(62, 22);
            this.toolStripButtonDebug.Text = "Record";
            // 
            // ValueLogPanel
            // 
            this.Controls.Add(this.toolStrip3);
            this.Name = "ValueLogPanel";
            // Index 0 puts the strip at the front of the Controls collection. OnLoadData later
            // sends it to the back.
            this.Controls.SetChildIndex(this.toolStrip3, 0);
            this.toolStrip3.ResumeLayout(false);
            this.toolStrip3.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        void toolStripButtonDebug_Click(object sender, EventArgs e)
        {
            // CheckOnClick is not set, so the button does not toggle itself. This line flips
            // mDebug and copies it to Checked, so false becomes true, and the next line sends the
            // new value to Configuration.
            mDebug = toolStripButtonDebug.Checked = !mDebug;
            Configuration.CallFunction("SetDebugStatus", toolStripButtonDebug.Checked);
        }
        bool mMonitor = false;
        bool mDebug = false;
        private FenbeTor.Helpers.ToolStripButtonSvg toolStripButtonDebug;
        private ToolStrip toolStrip3;
    }
}
