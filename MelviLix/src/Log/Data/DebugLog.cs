/*
 * Stores debug entries, each a path, a source type, a name and a value, in the Debug SQLite table
 * and reads pages of them back. LogMessage binds the five fields into a parameterized INSERT.
 * GetMessages builds the WHERE fragment from a LogFilter, matching search text against Path, and
 * pages newest first. GetList maps each row to a DebugLog through LINQ. Unlike AdminLog, the base
 * message is passed as empty and the stored values come back without translation.
 */
using System;
using System.Collections.Generic;
using System.Data;
using MelviLix.Interfaces;
using MelviLix.Log.Filters;
using System.Linq;
using MelviLix.Log.Common;

namespace MelviLix.Log.Data
{
    [Serializable]
    public class DebugLog : LogDataCommon
    {
        #region Log Info(Constructor)
        /// <summary>
        /// The base message is passed as an empty string. The logged content lives in Path, Name
        /// and Value, which are among the columns LogMessage persists.
        /// </summary>
        public DebugLog(DebugLogSourceType type, string path, string name, string value)
            : base(MessageType.Event, "MelviLix", "")
        {
            SourceType = type;
            Path = path;
            Name = name;
            Value = value;
        }
        #endregion

        public DebugLog()
        {
        }

        public static string TableName { get { return "Debug"; } }
        public static string CreateTable
        {
            get
            {
                // The INSERT in LogMessage names its columns explicitly, so the column order here
                // does not have to match it.
                return "CREATE TABLE IF NOT EXISTS " + TableName + " (ID INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT, Time DATETIME NOT NULL, Path TEXT NOT NULL, Type INTEGER NOT NULL, Name TEXT NOT NULL, Value TEXT NOT NULL);";
            }
        }

        public static bool DebugEnabled { get; set; }

        #region LogData
        public DebugLogSourceType SourceType { get; set; }
        public string Path { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }
        #endregion

        public override string ToString()
        {
            return TableName + " : " + Time + " : " + Path + " : " + SourceType + " : " + Name + " : " + Value;
        }

        #region Memory Backuup
        public static void LogMessage(
            DebugLog message,
            SQLiteDatabase database)
        {
            string commandText = "INSERT INTO " + TableName +
                " (Time, Path, Type, Name, Value) VALUES (@time,@path,@type,@name,@value)";

            // Time is taken from LogUpdates.GetDebugTime() instead of message.Time, so the
            // object's own Time is not what gets stored.
            var parameters = new Dictionary<string, SQLiteDatabase.SQLiteDBParameterTypeValuePair>(5)
            {
                { "time", new SQLiteDatabase.SQLiteDBParameterTypeValuePair(DbType.DateTime, LogUpdates.GetDebugTime()) },
                { "path", new SQLiteDatabase.SQLiteDBParameterTypeValuePair(DbType.String, message.Path) },
                { "type", new SQLiteDatabase.SQLiteDBParameterTypeValuePair(DbType.Int32, message.SourceType) },
                { "name", new SQLiteDatabase.SQLiteDBParameterTypeValuePair(DbType.String, message.Name) },
                { "value", new SQLiteDatabase.SQLiteDBParameterTypeValuePair(DbType.String, message.Value) }
            };
            database.ExecuteNonQueryQueued(TableName, commandText, parameters, new DebugLog());
        }
        /// <summary>
        /// Reads the saved logs.
        /// </summary>
        /// <param name="filter">Filter</param>
        /// <param name="dataBase">Data base.</param>
        public static List<LogDataCommon> GetMessages(LogFilter filter, SQLiteDatabase dataBase, IServer server)
        {
            // Search strings from the filter are matched against Path. Descending ID order with
            // LIMIT/OFFSET gives newest-first pages; for example, limit 50 and page 3 skip the
            // newest 100 rows.
            string statement = "SELECT Time, Path, Type, Name, Value FROM " + TableName + " " +
                filter.GetSearchSQL("Path") +
                " ORDER BY ID DESC LIMIT @limit OFFSET @offset ";

            // @end and @start are always bound, but GetSearchSQL only mentions a bound the filter
            // sets, so the fallback values are not used for unset bounds.
            var parameters = new Dictionary<string, SQLiteDatabase.SQLiteDBParameterTypeValuePair>(4)
            {
                { "limit", new SQLiteDatabase.SQLiteDBParameterTypeValuePair(DbType.Int32, filter.Limit) },
                { "offset", new SQLiteDatabase.SQLiteDBParameterTypeValuePair(DbType.Int32, filter.Offset) },
                { "end",
                    filter.EndTime != DateTime.MaxValue
                        ? new SQLiteDatabase.SQLiteDBParameterTypeValuePair(DbType.DateTime, filter.EndTime)
                        : new SQLiteDatabase.SQLiteDBParameterTypeValuePair(DbType.DateTime, DateTime.MaxValue) },
                { "start",
                    filter.StartTime != DateTime.MinValue
                        ? new SQLiteDatabase.SQLiteDBParameterTypeValuePair(DbType.DateTime, filter.StartTime)
                        : new SQLiteDatabase.SQLiteDBParameterTypeValuePair(DbType.DateTime, new DateTime(2000, 1, 1)) }
            };

            using (DataTable table = dataBase.ExecuteSQL(statement, parameters))
            {
                return GetList(table, server);
            }
        }

        private static List<LogDataCommon> GetList(DataTable table, IServer server)
        {
            var messageList = new List<LogDataCommon>();
            // A null table gives an empty list, not null.
            if (table == null)
            {
                return messageList;
            }

            // Type is unboxed as long and then narrowed, because the INTEGER column arrives as a
            // boxed long and unboxing it directly to int would throw InvalidCastException.
            messageList.AddRange(table.Rows.Cast<DataRow>().Select(row => new DebugLog
            {
                Time = (DateTime)row["Time"],
                Path = (string)row["Path"],
                SourceType = (DebugLogSourceType)(int)(long)row["Type"],
                Name = (string)row["Name"],
                Value = (string)row["Value"]
            }));

            return messageList;
        }
        #endregion
    }
}
