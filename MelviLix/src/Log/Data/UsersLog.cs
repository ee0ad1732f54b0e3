/*
 * User activity log entry, together with the SQL that creates, fills and reads the Users table.
 * Entries built through the full constructor are always MelviLix events. LogMessage inserts source
 * type, user and message, stamped with the user time from LogUpdates. GetMessages pages through
 * the table newest first, with the filter's search clause matched against User, and GetList
 * rebuilds the entries. No Assembly column is stored, so read entries leave Assembly unset.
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
    public class UsersLog : LogDataCommon
    {
        /// <summary>
        /// Message type and assembly are fixed here, so entries differ only through SourceType,
        /// User and the message.
        /// </summary>
        public UsersLog(UserLogSourceType type, string user, string message)
            : base(MessageType.Event, "MelviLix", message)
        {
            SourceType = type;
            User = user;
        }
        public UsersLog()
            : base()
        {
        }

        public UserLogSourceType SourceType { get; set; }
        public string User { get; set; }
        public static string TableName
        {
            get
            {
                return "Users";
            }
        }

        public static string CreateTable
        {
            get
            {
                // Type holds SourceType as an integer. There is no Assembly column.
                return "CREATE TABLE IF NOT EXISTS " + TableName
                                + " (ID INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT, Time DATETIME NOT NULL, Type INTEGER NOT NULL, User TEXT NOT NULL,Message TEXT NOT NULL);";
            }
        }
        //########################################################################################################################

        #region Functions

        public override string ToString()
        {
            return TableName + " : " + Time + " : " + User + " : " + SourceType + " : " + Message;
        }

        public static void LogMessage(UsersLog message, SQLiteDatabase database)
        {
            string sqlcommand = "INSERT INTO " + TableName + " (Time, Type, User, Message) VALUES (@time,@type,@user,@message)";

            var parameters = new Dictionary<string, SQLiteDatabase.SQLiteDBParameterTypeValuePair>(4);
            // The row time is the user time LogUpdates holds at this call, not message.Time.
            parameters.Add("time", new SQLiteDatabase.SQLiteDBParameterTypeValuePair(DbType.DateTime, LogUpdates.GetUserTime()));
            // SourceType is written as an integer into the Type column.
            parameters.Add("type", new SQLiteDatabase.SQLiteDBParameterTypeValuePair(DbType.Int32, message.SourceType));
            parameters.Add("user", new SQLiteDatabase.SQLiteDBParameterTypeValuePair(DbType.String, message.User));
            parameters.Add("message", new SQLiteDatabase.SQLiteDBParameterTypeValuePair(DbType.String, message.Message));

            // Hands the statement, its parameters, the table name and a fresh empty UsersLog to
            // the database's queued execution.
            database.ExecuteNonQueryQueued(TableName, sqlcommand, parameters, new UsersLog());
        }

        public static List<LogDataCommon> GetMessages(LogFilter filter, SQLiteDatabase mDataBase, IServer server)
        {
            // Newest rows come first. With Limit 10 and Offset 10, the call returns the 11th to
            // 20th newest rows.
            string sqlcommand = "SELECT Time, Type, User, Message FROM " + TableName
                        + " " + filter.GetSearchSQL("User")
                        + " ORDER BY ID DESC LIMIT @limit OFFSET @offset ";

            var parameters = new Dictionary<string, SQLiteDatabase.SQLiteDBParameterTypeValuePair>(4);
            parameters.Add("limit", new SQLiteDatabase.SQLiteDBParameterTypeValuePair(DbType.Int32, filter.Limit));
            parameters.Add("offset", new SQLiteDatabase.SQLiteDBParameterTypeValuePair(DbType.Int32, filter.Offset));
            // An unset StartTime is replaced by a fixed early date; EndTime is passed as given.
            parameters.Add("end", filter.EndTime != DateTime.MaxValue ? new SQLiteDatabase.SQLiteDBParameterTypeValuePair(DbType.DateTime, filter.EndTime) : new SQLiteDatabase.SQLiteDBParameterTypeValuePair(DbType.DateTime, DateTime.MaxValue));
            parameters.Add("start", filter.StartTime != DateTime.MinValue ? new SQLiteDatabase.SQLiteDBParameterTypeValuePair(DbType.DateTime, filter.StartTime) : new SQLiteDatabase.SQLiteDBParameterTypeValuePair(DbType.DateTime, new DateTime(2000, 1, 1)));

            // The table is disposed once GetList has copied its rows.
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

            // Each message is stored in untranslated form and translated on read under the
            // "MelviLix" namespace, so one stored row can be shown in any language.
            foreach (DataRow row in table.Rows)
            {
                // Type is unboxed as long, the 64-bit form SQLite returns for integer columns,
                // before the enum conversion.
                UsersLog l = new UsersLog
                {
                    Time = (DateTime)row["Time"],
                    SourceType = (UserLogSourceType)(long)row["Type"],
                    User = (string)row["User"],
                    Message = (string)row["Message"]
                };
                // Translate the stored message
                l.Message = server.NameSpaceBrowser.Translate("MelviLix", l.Message, System.Globalization.CultureInfo.InvariantCulture);

                list.Add(l);
            }

            return list;
        }

        #endregion
    }
}
