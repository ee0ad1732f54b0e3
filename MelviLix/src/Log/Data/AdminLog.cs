/*
 * Records administrator events in the Admin SQLite table and reads them back for display.
 * LogMessage builds a parameterized INSERT and hands it to the database. GetMessages combines the
 * WHERE fragment from a LogFilter with newest-first paging, runs the query and passes the
 * resulting table to GetList. GetList turns each row into an AdminLog and runs its message through
 * the server's translation. Both paths name the Admin table directly, so the statement from
 * CreateTable must have been executed first.
 */
using System;
using System.Collections.Generic;
using System.Data;
using MelviLix.Interfaces;
using MelviLix.Log.Filters;
using MelviLix.Log.Common;

namespace MelviLix.Log.Data
{
    [Serializable]
    public class AdminLog : LogDataCommon
    {
		public AdminLog()
		{
        }

		public AdminLog(AdminLogSourceType type, string user, string message)
            : base(MessageType.Event, "MelviLix", message)
        {
            SourceType = type;
            User = user;
        }
        
        #region Log Info(Constructor)
        public string User { get; set; }
        #endregion

        public static string TableName { get { return "Admin"; } }
        /// <summary>
        /// Schema for the Admin table. Type holds the integer value of SourceType, and Data has no
        /// column, so Data is neither written by LogMessage nor restored by GetList.
        /// </summary>
        public static string CreateTable
        {
            get
            {
                return "CREATE TABLE IF NOT EXISTS " + TableName + " (ID INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT, Time DATETIME NOT NULL, Type INTEGER NOT NULL, User TEXT NOT NULL," +
                    "Message TEXT NOT NULL);";
            }
        }

        #region LogData
        public AdminLogSourceType SourceType { get; set; }
        public byte[] Data { get; set; }
        #endregion

        public override string ToString()
        {
            return TableName + " : " + Time + " : " + User + " : " + SourceType + " : " + Message;
        }

        #region Memory Backuup
        public static void LogMessage(
			AdminLog message,
			SQLiteDatabase database)
		{
			// The stored time comes from LogUpdates.GetConfigTime(), not from message.Time, so
			// whatever Time the caller set on the object is not what gets persisted.
			string CommandText = "INSERT INTO " + TableName +
                " (Time, Type, User, Message) VALUES (@time,@type,@user,@message)";

			// SourceType is bound as Int32, matching the INTEGER Type column that GetList unboxes
			// on the way back.
			var parameters = new Dictionary<string, SQLiteDatabase.SQLiteDBParameterTypeValuePair>(4)
            {
                { "time", new SQLiteDatabase.SQLiteDBParameterTypeValuePair(DbType.DateTime, LogUpdates.GetConfigTime()) },
                { "type", new SQLiteDatabase.SQLiteDBParameterTypeValuePair(DbType.Int32, message.SourceType) },
                { "user", new SQLiteDatabase.SQLiteDBParameterTypeValuePair(DbType.String, message.User) },
                { "message", new SQLiteDatabase.SQLiteDBParameterTypeValuePair(DbType.String, message.Message) }
            };
			database.ExecuteNonQueryQueued(TableName, CommandText, parameters, new AdminLog());
        }

		/// <summary>
		/// Reads the saved logs.
		/// </summary>
		/// <param name="filter">Filter</param>
		/// <param name="dataBase">Data base.</param>
		public static List<LogDataCommon> GetMessages(LogFilter filter, SQLiteDatabase dataBase, IServer server)
        {
            // Search terms from the filter are matched against the User column. Descending ID
            // order puts the newest inserted rows first, and LIMIT/OFFSET pages through them: with
            // a limit of 50, page 2 gives offset 50 and skips the 50 newest rows.
            string statement = "SELECT Time, Type, User, Message FROM " + TableName + " " +
                filter.GetSearchSQL("User") +
                " ORDER BY ID DESC LIMIT @limit OFFSET @offset ";

            var parameters = new Dictionary<string, SQLiteDatabase.SQLiteDBParameterTypeValuePair>(4);
            parameters.Add("limit", new SQLiteDatabase.SQLiteDBParameterTypeValuePair(DbType.Int32, filter.Limit));
            parameters.Add("offset", new SQLiteDatabase.SQLiteDBParameterTypeValuePair(DbType.Int32, filter.Offset));
            // Both @end and @start are always bound. GetSearchSQL only mentions a bound the filter
            // actually sets, so the fallback values are not compared when that bound is unset.
            parameters.Add("end",
                filter.EndTime != DateTime.MaxValue
                    ? new SQLiteDatabase.SQLiteDBParameterTypeValuePair(DbType.DateTime, filter.EndTime)
                    : new SQLiteDatabase.SQLiteDBParameterTypeValuePair(DbType.DateTime, DateTime.MaxValue));

            parameters.Add("start",
                filter.StartTime != DateTime.MinValue
                    ? new SQLiteDatabase.SQLiteDBParameterTypeValuePair(DbType.DateTime, filter.StartTime)
                    : new SQLiteDatabase.SQLiteDBParameterTypeValuePair(DbType.DateTime, new DateTime(2000, 1, 1)));

            using (DataTable table = dataBase.ExecuteSQL(statement, parameters))
            {
                return GetList(table, server);
            }
        }

		private static List<LogDataCommon> GetList(DataTable table, IServer server)
        {
			var messageList = new List<LogDataCommon>();
            // A null table yields an empty list rather than null.
            if (table == null)
            {
                return messageList;
            }

            foreach (DataRow row in table.Rows)
            {
                // Type is unboxed as long first because a boxed value can only be unboxed to its
                // exact type. The INTEGER column arrives as a boxed long, and unboxing it straight
                // to int would throw InvalidCastException.
                var message = new AdminLog
                {
                    Time = (DateTime)row["Time"],
                    SourceType = (AdminLogSourceType)(int)(long)row["Type"],
                    User = (string)row["User"],
                    Message = (string)row["Message"],
                };
                
                // Each message is replaced by its translation for the MelviLix namespace under the
                // invariant culture before it is returned; DebugLog rows skip this step.
                message.Message = server.NameSpaceBrowser.Translate("MelviLix", message.Message, System.Globalization.CultureInfo.InvariantCulture);
                messageList.Add(message);
            }

            return messageList;
        }
        #endregion
    }
}
