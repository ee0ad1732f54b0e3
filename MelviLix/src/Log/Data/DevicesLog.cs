/*
 * Device log entry, together with the SQL that creates, fills and reads the Devices table.
 * LogMessage builds a parameterised INSERT and hands it to the database's queued non-query call.
 * GetMessages builds a newest-first, paged SELECT around the filter's search clause, runs it and
 * passes the rows to GetList. GetList rebuilds the entries and translates each message through the
 * server's namespace browser, using the entry's stored assembly.
 */
using MelviLix.Interfaces;
using MelviLix.Log.Common;
using MelviLix.Log.Filters;
using System;
using System.Collections.Generic;
using System.Data;

namespace MelviLix.Log.Data
{
    [Serializable]
    public class DevicesLog : LogDataCommon
    {
        public DevicesLog()
            : base()
        {
        }

        public DevicesLog(MessageType type, string assembly, string device, string message)
            : base(type, assembly, message)
        {
            Device = device;
        }

        public string Device { get; set; }

        /// <summary>
        /// Uses the current culture's short date and short time patterns, joined by a space.
        /// </summary>
        public string TimeString
        {
            get { return Time.ToShortDateString() + " " + Time.ToShortTimeString(); }
        }

        public static string TableName
        {
            get
            {
                return "Devices";
            }
        }

        public static string CreateTable
        {
            get
            {
                // Column names must match the INSERT in LogMessage and the reads in GetList.
                // Because of NOT NULL, Device, Message and Assembly must all have values when a
                // row is inserted.
                return "CREATE TABLE IF NOT EXISTS " + TableName
                                + " (ID INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT, Time DATETIME NOT NULL, Type INTEGER NOT NULL, Device TEXT NOT NULL,Message TEXT NOT NULL,Assembly TEXT NOT NULL);";
            }
        }

        //########################################################################################################################

        #region Functions

        public override string ToString()
        {
            return TableName + " : " + Time + " : " + Type + " : " + Device + " : " + Message;
        }

        public static void LogMessage(DevicesLog message, SQLiteDatabase database)
        {
            string sqlcommand = "INSERT INTO " + TableName + " (Time, Type, Device, Message, Assembly) VALUES (@date,@type,@device,@message,@assembly)";

            var parameters = new Dictionary<string, SQLiteDatabase.SQLiteDBParameterTypeValuePair>(4);
            // The row time is the device time LogUpdates holds at this call, not message.Time. It
            // reflects whatever UpdatelastTime last recorded for a DevicesLog.
            parameters.Add("date", new SQLiteDatabase.SQLiteDBParameterTypeValuePair(DbType.DateTime, LogUpdates.GetDeviceTime()));
            // Type is stored as its integer value.
            parameters.Add("type", new SQLiteDatabase.SQLiteDBParameterTypeValuePair(DbType.Int32, message.Type));
            parameters.Add("device", new SQLiteDatabase.SQLiteDBParameterTypeValuePair(DbType.String, message.Device));
            parameters.Add("message", new SQLiteDatabase.SQLiteDBParameterTypeValuePair(DbType.String, message.Message));
            parameters.Add("assembly", new SQLiteDatabase.SQLiteDBParameterTypeValuePair(DbType.String, message.Assembly));

            // Hands the statement, its parameters, the table name and a fresh empty DevicesLog to
            // the database's queued execution.
            database.ExecuteNonQueryQueued(TableName, sqlcommand, parameters, new DevicesLog());
        }

        public static List<LogDataCommon> GetMessages(LogFilter filter, SQLiteDatabase mDataBase, IServer server)
        {
            // ID DESC puts the newest inserts first. With Limit 50 and Offset 100, the call
            // returns rows 101 to 150 counted from the newest.
            string sqlcommand = "SELECT Time, Type, Device, Message, Assembly FROM " + TableName
                        + " " + filter.GetSearchSQL("Device")
                        + " ORDER BY ID DESC LIMIT @limit OFFSET @offset ";

            var parameters = new Dictionary<string, SQLiteDatabase.SQLiteDBParameterTypeValuePair>(4);
            parameters.Add("limit", new SQLiteDatabase.SQLiteDBParameterTypeValuePair(DbType.Int32, filter.Limit));
            parameters.Add("offset", new SQLiteDatabase.SQLiteDBParameterTypeValuePair(DbType.Int32, filter.Offset));
            // Both time bounds are always bound, although outside the filter clause the statement
            // text names only @limit and @offset. An unset StartTime (DateTime.MinValue) is
            // replaced by the fixed early date on the next line. EndTime is passed as given,
            // MaxValue included.
            parameters.Add("end", filter.EndTime != DateTime.MaxValue ? new SQLiteDatabase.SQLiteDBParameterTypeValuePair(DbType.DateTime, filter.EndTime) : new SQLiteDatabase.SQLiteDBParameterTypeValuePair(DbType.DateTime, DateTime.MaxValue));
            parameters.Add("start", filter.StartTime != DateTime.MinValue ? new SQLiteDatabase.SQLiteDBParameterTypeValuePair(DbType.DateTime, filter.StartTime) : new SQLiteDatabase.SQLiteDBParameterTypeValuePair(DbType.DateTime, new DateTime(2000, 1, 1)));

            // The DataTable is disposed once GetList has copied its rows into entries.
            using (DataTable result = mDataBase.ExecuteSQL(sqlcommand, parameters))
            {
                return GetList(result, server);
            }
        }

        #endregion

        //########################################################################################################################

        #region Private Functions

        private static List<LogDataCommon> GetList(DataTable table, IServer server)
        {
            List<LogDataCommon> list = new List<LogDataCommon>();
            // A null table gives an empty list rather than an error.
            if (table == null)
            {
                return list;
            }

            foreach (DataRow row in table.Rows)
            {
                // SQLite returns the integer Type column as a boxed 64-bit value, so it is unboxed
                // as long before the enum conversion; unboxing straight to the enum would throw.
                // Translation then uses the row's Assembly as namespace, with the invariant
                // culture.
                DevicesLog l = new DevicesLog
                {
                    Time = (DateTime)row["Time"],
                    Type = (MessageType)(long)row["Type"],
                    Device = (string)row["Device"],
                    Message = (string)row["Message"],
                    Assembly = (string)row["Assembly"]
                };
                // translate the stored message
                l.Message = server.NameSpaceBrowser.Translate(l.Assembly, l.Message, System.Globalization.CultureInfo.InvariantCulture);

                list.Add(l);
            }

            return list;
        }

        #endregion
    }
}
