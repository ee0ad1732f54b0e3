/*
 * Shows admin log records in a four-column grid and filters them by user name. GenerateCloumns
 * creates the columns, and SetRow uses their Name values as cell keys. CheckFilter matches a
 * record against the current search strings.
 */
using System;
using MelviLix.Log;
using MelviLix.Log.Common;
using System.Windows.Forms;
using System.Linq;
using MelviLix;
using MelviLix.Log.Filters;
using MelviLix.Log.Data;

namespace FenbeTor.Log
{
    public class AdminLogPanel : BaseLogPanel
    {
        /// <summary>
        /// The table name comes from the AdminLog data class rather than being written out here.
        /// </summary>
        public override string TableName
        {
            get { return MelviLix.Log.Data.AdminLog.TableName; }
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
            DataGridViewTextBoxColumn User = new DataGridViewTextBoxColumn
            {
                HeaderText = "User",
                Name = "User",
                Width = 100,
                SortMode = DataGridViewColumnSortMode.NotSortable,
            };
            DataGridViewTextBoxColumn SourceType = new DataGridViewTextBoxColumn
            {
                HeaderText = "Type",
                Name = "Type",
                Width = 100,
                SortMode = DataGridViewColumnSortMode.NotSortable,
            };
            DataGridViewTextBoxColumn Message = new DataGridViewTextBoxColumn
            {
                HeaderText = "Message",
                Name = "Message",
                AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill,
                SortMode = DataGridViewColumnSortMode.NotSortable
            };
            // Columns appear in this order. SetRow indexes cells by each column's Name, not its
            // variable name, so the SourceType column is reached as "Type".
            Grid.Columns.AddRange(new DataGridViewColumn[] { Time, User, SourceType, Message });
        }
        public override void SetRow(MelviLix.Log.Common.LogDataCommon data, DataGridViewRow theRow)
        {
            // The cast throws InvalidCastException for any record that is not an AdminLog. Tag
            // keeps the record with its row, so the row can lead back to it.
            AdminLog adminData = (AdminLog)data;
            theRow.Tag = adminData;
            theRow.Cells["Time"].Value = adminData.Time;
            theRow.Cells["User"].Value = adminData.User;
            theRow.Cells["Type"].Value = adminData.SourceType;
            theRow.Cells["Message"].Value = adminData.Message;
        }

        public override bool CheckFilter(LogDataCommon data, LogFilter filter)
        {
            // Matches if User contains any search string, ignoring case: "adm" matches "Admin". An
            // empty SearchStrings gives false from Any. User must be non-null.
            return filter.SearchStrings.Any(s => { return ((AdminLog)data).User.ToLower().Contains(s.ToLower()); });
        }
    }
}
