/*
 * Monitor log entry for one changed value, together with the SQL that creates, fills and reads the
 * Monitor table. LogMessage stores path, source type, name and value, stamped with the value time
 * held by LogUpdates. GetMessages pages through the table newest first, with the filter's search
 * clause matched against Path. Unlike the device and user logs, GetList returns the stored strings
 * untranslated. The table has no Message or Assembly columns, so those fields stay unset on
 * entries that are read back.
 */
using MelviLix.Interfaces;
using MelviLix.Log.Common;
using MelviLix.Log.Filters;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace MelviLix.Log.Data
{
    /// <summary>
    /// One row of the Monitor table, holding a single change of a monitored value; it is always
    /// tagged as an event from "MelviLix".
    /// </summary>
    [Serializable]
    public class MonitorLog : LogDataCommon
    {
        /// <summary>
        /// Message starts empty; the change itself is carried in Path, Name and Value.
        /// </summary>
        public MonitorLog(MonitorLogSourceType type, string path, string name, string value)
            : base(MessageType.Event, "MelviLix", "")
        {
            SourceType = type;
            Path = path;
            Name = name;
            Value = value;
        }
        public MonitorLog()
            : base()
        {
        }
        public MonitorLogSourceType SourceType { get; set; }
        public string Path { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }
        public static string TableName
        {
            get
            {
                return "Monitor";
            }
        }

        public static string CreateTable
        {
            get
            {
                // The Type column holds SourceType, not the base MessageType, which this table
                // does not store.
                return "CREATE TABLE IF NOT EXISTS " + TableName
                                + " (ID INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT, Time DATETIME NOT NULL, Path TEXT NOT NULL, Type INTEGER NOT NULL, Name TEXT NOT NULL, Value TEXT NOT NULL);";
            }
        }

        /// <summary>
        /// Static, so one setting is shared process-wide rather than held per entry.
        /// </summary>
        public static bool LoggingEnabled { get; set; }

        //########################################################################################################################

        #region Functions

        public override string ToString()
        {
            return TableName + " : " + Time + " : " + Path + " : " + Name + " : " + Value;
        }

        public static void LogMessage(MonitorLog message, SQLiteDatabase database)
        {
            string sqlcommand = "INSERT INTO " + TableName + " (Time, Path, Type, Name, Value) VALUES (@time,@path,@type,@name,@value)";

            var parameters = new Dictionary<string, SQLiteDatabase.SQLiteDBParameterTypeValuePair>(5);
            // The row time is the value time LogUpdates holds at this call, not message.Time. It
            // reflects whatever UpdatelastTime last recorded for a MonitorLog.
            parameters.Add("time", new SQLiteDatabase.SQLiteDBParameterTypeValuePair(DbType.DateTime, LogUpdates.GetValueTime()));
            parameters.Add("path", new SQLiteDatabase.SQLiteDBParameterTypeValuePair(DbType.String, message.Path));
            // SourceType goes into the Type column as an integer.
            parameters.Add("type", new SQLiteDatabase.SQLiteDBParameterTypeValuePair(DbType.Int32, message.SourceType));
            parameters.Add("name", new SQLiteDatabase.SQLiteDBParameterTypeValuePair(DbType.String, message.Name));
            parameters.Add("value", new SQLiteDatabase.SQLiteDBParameterTypeValuePair(DbType.String, message.Value));

            // Hands the statement, its parameters, the table name and a fresh empty MonitorLog to
            // the database's queued execution.
            database.ExecuteNonQueryQueued(TableName, sqlcommand, parameters, new MonitorLog());
        }

        public static List<LogDataCommon> GetMessages(LogFilter filter, SQLiteDatabase mDataBase, IServer server)
        {
            // The filter's search clause is applied to Path. Paging works as in the other logs:
            // for example, Limit 20 with Offset 0 returns the 20 newest rows.
            string sqlcommand = "SELECT Time, Path, Type, Name, Value FROM " + TableName
                        + " " + filter.GetSearchSQL("Path")
                        + " ORDER BY ID DESC LIMIT @limit OFFSET @offset ";

            var parameters = new Dictionary<string, SQLiteDatabase.SQLiteDBParameterTypeValuePair>(4);
            parameters.Add("limit", new SQLiteDatabase.SQLiteDBParameterTypeValuePair(DbType.Int32, filter.Limit));
            parameters.Add("offset", new SQLiteDatabase.SQLiteDBParameterTypeValuePair(DbType.Int32, filter.Offset));
            // The start bound falls back to a fixed early date when StartTime is
            // DateTime.MinValue. The end bound is passed through unchanged.
            parameters.Add("end", filter.EndTime != DateTime.MaxValue ? new SQLiteDatabase.SQLiteDBParameterTypeValuePair(DbType.DateTime, filter.EndTime) : new SQLiteDatabase.SQLiteDBParameterTypeValuePair(DbType.DateTime, DateTime.MaxValue));
            parameters.Add("start", filter.StartTime != DateTime.MinValue ? new SQLiteDatabase.SQLiteDBParameterTypeValuePair(DbType.DateTime, filter.StartTime) : new SQLiteDatabase.SQLiteDBParameterTypeValuePair(DbType.DateTime, new DateTime(2000, 1, 1)));

            // The table is disposed after GetList has projected its rows.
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
            // A null table gives an empty list.
            if (table == null)
            {
                return list;
            }

            // Rows are projected straight into entries. Type is unboxed as long, because SQLite
            // returns integer columns as 64-bit values, and then converted to the enum; a direct
            // enum unbox would throw.
            list.AddRange(from DataRow row in table.Rows
                          select new MonitorLog
                          {
                              Time = (DateTime)row["Time"],
                              Path = (string)row["Path"],
                              SourceType = (MonitorLogSourceType)(long)row["Type"],
                              Name = (string)row["Name"],
                              Value = (string)row["Value"]
                          });

            return list;
        }

        #endregion
    }
}
