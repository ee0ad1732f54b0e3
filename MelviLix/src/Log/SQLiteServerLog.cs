#if BOSSERVER

#region

using System;
using System.Collections.Generic;
using System.Diagnostics;
using MelviLix;
using MelviLix.Helpers;
using MelviLix.Interfaces;
using MelviLix.Log.Common;
using MelviLix.Log.Data;
using MelviLix.Log.Filters;
using Mono.Data.Sqlite;
using SQLiteCommand = System.Data.SQLite.SQLiteCommand;
using SQLiteConnection = System.Data.SQLite.SQLiteConnection;

#endregion

namespace MelviLix.Log
{
    public class SQLiteServerLog
    {
        private SQLiteDatabase mDataBase;
        private IServer mHost;

        public void CreateLogDatabase(string configPath, string connectionString, IServer server)
        {
            try
            {
                mHost = server;
                mDataBase = new SQLiteDatabase();
                mDataBase.OpenDataBase(connectionString);
                string sqlDrop = @"DROP TABLE IF EXISTS Messages";
                mDataBase.ExecuteNonQuery(sqlDrop, null);

                // Create Tables

                if (
                    !mDataBase.ExecuteNonQuery(
                        DevicesLog.CreateTable + CreateTriggerQuery(DevicesLog.TableName),
                        null))
                    SystemEventLog.WriteEntry("NORSAVANServer", "Could not create event database.",
                        EventLogEntryType.Error);

                if (
                    !mDataBase.ExecuteNonQuery(UsersLog.CreateTable + CreateTriggerQuery(UsersLog.TableName), null))
                    SystemEventLog.WriteEntry("NORSAVANServer", "Could not create event database.",
                        EventLogEntryType.Error);

                if (!mDataBase.ExecuteNonQuery(AdminLog.CreateTable + CreateTriggerQuery(AdminLog.TableName), null))
                    SystemEventLog.WriteEntry("NORSAVANServer", "Could not create event database.",
                        EventLogEntryType.Error);

                if (
                    !mDataBase.ExecuteNonQuery(MonitorLog.CreateTable + CreateTriggerQuery(MonitorLog.TableName),
                        null))
                    SystemEventLog.WriteEntry("NORSAVANServer", "Could not create event database.",
                        EventLogEntryType.Error);

                if (mDataBase.ExecuteNonQuery(DebugLog.CreateTable + CreateTriggerQuery(DebugLog.TableName), null)) return;
                SystemEventLog.WriteEntry("NORSAVANServer", "Could not create event database.", EventLogEntryType.Error);
            }
            catch (Exception e)
            {
                SystemEventLog.WriteEntry("NORSAVANServer", "Error creating server log: " + e.Message,
                    EventLogEntryType.Error);
            }
        }

        public void CloseDatabase()
        {
            mDataBase.CloseConnection();
        }

        static string CreateTriggerQuery(string name, int maxentries = 100)
        {
            string sqlTrigger = @"";
            
            return sqlTrigger;
        }

        public void LogMessage(LogDataCommon logData)
        {
            if (logData is DevicesLog)
                DevicesLog.LogMessage((DevicesLog) logData, mDataBase);
            if (logData is UsersLog)
                UsersLog.LogMessage((UsersLog) logData, mDataBase);
            if (logData is AdminLog)
                AdminLog.LogMessage((AdminLog) logData, mDataBase);
            if (logData is MonitorLog)
                MonitorLog.LogMessage((MonitorLog) logData, mDataBase);
            if (logData is DebugLog)
                DebugLog.LogMessage((DebugLog) logData, mDataBase);
        }

        public void ClearMessageLog(string table)
        {
            string sqlDel = @"DELETE FROM """ + (table ?? string.Empty).Replace("\"", "\"\"") + @"""";
            mDataBase.ExecuteNonQuery(sqlDel, null);
        }

        public List<LogDataCommon> GetLogMessages(string tableName, LogFilter filter)
        {
            if (tableName == DevicesLog.TableName)
                return DevicesLog.GetMessages(filter, mDataBase, mHost);
            if (tableName == UsersLog.TableName)
                return UsersLog.GetMessages(filter, mDataBase, mHost);
            if (tableName == AdminLog.TableName)
                return AdminLog.GetMessages(filter, mDataBase, mHost);
            if (tableName == MonitorLog.TableName)
                return MonitorLog.GetMessages(filter, mDataBase, mHost);
            if (tableName == DebugLog.TableName)
                return DebugLog.GetMessages(filter, mDataBase, mHost);
            return null;
        }

        public void ClockSentBackInTime(DateTime currentTime)
        {
            Common.LogUpdates.ClockSentBackInTime(currentTime);
        }
    }
}

#endif

#region

namespace MelviLix.Log
{
    public class LastCounterEntry
    {
        public int ID;
        public System.DateTime Time;
        public double Value;
    }
}

#endregion
