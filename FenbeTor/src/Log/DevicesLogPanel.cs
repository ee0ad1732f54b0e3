/*
 * Shows device log records with a severity icon, time, device and message, and filters them by
 * device. GenerateCloumns names the columns that SetRow fills by key. CheckFilter compares search
 * strings with the device field.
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
    public class DevicesLogPanel : BaseLogPanel
    {
        public override string TableName
        {
            // The table name is fixed as a literal here instead of coming from a data class.
            get { return "Devices"; }
        }

        public override void GenerateCloumns()
        {
            // This image column has no header text. SetRow reaches it by the name "Image", not by
            // the variable name Severity.
            DataGridViewImageColumn Severity = new DataGridViewImageColumn()
            {
                HeaderText = "",
                Name = "Image",
                Width = 25,
                SortMode = DataGridViewColumnSortMode.NotSortable,
            };
            DataGridViewTextBoxColumn Time = new DataGridViewTextBoxColumn
            {
                HeaderText = "Time",
                Name = "Time",
                Width = 150,
                SortMode = DataGridViewColumnSortMode.NotSortable,
            };
            DataGridViewTextBoxColumn Device = new DataGridViewTextBoxColumn
            {
                HeaderText = "Device",
                Name = "Device",
                Width = 200,
                SortMode = DataGridViewColumnSortMode.NotSortable,
            };
            DataGridViewTextBoxColumn Message = new DataGridViewTextBoxColumn
            {
                HeaderText = "Message",
                Name = "Message",
                AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill,
                SortMode = DataGridViewColumnSortMode.NotSortable
            };
            Grid.Columns.AddRange(new DataGridViewColumn[] { Severity, Time, Device, Message });
        }
        public override bool EnableSearch
        {
            get { return true; }
        }
        public override void SetRow(MelviLix.Log.Common.LogDataCommon data, DataGridViewRow theRow)
        {
            // The cast throws InvalidCastException for any record that is not a DevicesLog. Tag
            // keeps the record with its row.
            DevicesLog devicesData = (DevicesLog)data;
            theRow.Tag = devicesData;
            // At most one of these three checks can match. A Type other than Alert, Event or Error
            // leaves the image cell unassigned.
            if (devicesData.Type == MessageType.Alert)
                theRow.Cells["Image"].Value = alertBmp;
            if (devicesData.Type == MessageType.Event)
                theRow.Cells["Image"].Value = eventBmp;
            if (devicesData.Type == MessageType.Error)
                theRow.Cells["Image"].Value = errorBmp;
            theRow.Cells["Time"].Value = devicesData.Time;
            theRow.Cells["Device"].Value = devicesData.Device;
            theRow.Cells["Message"].Value = devicesData.Message;
           
        }

        public override bool CheckFilter(LogDataCommon data, LogFilter filter)
        {
            // Matches if Device contains any search string, ignoring case. An empty SearchStrings
            // gives false. Device must be non-null.
            return filter.SearchStrings.Any(s => { return ((DevicesLog)data).Device.ToLower().Contains(s.ToLower()); });
        }

    }
}
