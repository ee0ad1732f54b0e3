#region

#if BOSSERVER
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using MelviLix.Helpers;
using MelviLix.Log.Common;
using Mono.Data.Sqlite;
using SQLiteCommand = System.Data.SQLite.SQLiteCommand;
using SQLiteConnection = System.Data.SQLite.SQLiteConnection;
using SQLiteDataAdapter = System.Data.SQLite.SQLiteDataAdapter;
using SQLiteCommandBuilder = System.Data.SQLite.SQLiteCommandBuilder;
#endif

#endregion

namespace MelviLix.Log
{
    public class WriteQueue
    {
        public string SqlQuery { get; set; }
        public Dictionary<string, SQLiteDatabase.SQLiteDBParameterTypeValuePair> Parameters { get; set; }
        public LogDataCommon Object { get; set; }
        public string Table { get; set; }
    }

    public class SQLiteDatabase
    {
        public class SQLiteDBParameterTypeValuePair
        {
            public SQLiteDBParameterTypeValuePair(DbType type, object value)
            {
                SQLiteParameterDbType = type;
                SQLiteParameterValue = value;
            }

            public DbType SQLiteParameterDbType { get; set; }
            public object SQLiteParameterValue { get; set; }
        }

        

        private string mConnectionString;
        private volatile bool mIsWriting;
        private Queue mQueue = Queue.Synchronized(new Queue());

        public void OpenDataBase(string connectionString)
        {
            mConnectionString = connectionString;
        }

        public void CloseConnection()
        {
        }

        /// <summary>
        /// null state representation
        /// </summary>
        public static DateTime CMDateTimeNullValue
        {
            get { return DateTime.MinValue; }
        }

        /// <summary>
        /// null state representation
        /// </summary>
        public static double CMDoubleNullValue
        {
            get { return double.MinValue; }
        }

        /// <summary>
        /// null state representation
        /// </summary>
        public static int CMInt32NullValue
        {
            get { return Int32.MinValue; }
        }


        /// <summary>
        ///     Queues a write and starts the writer if it is idle
        /// </summary>
        /// <param name="sqlQuery"></param>
        /// <param name="parameters"></param>
        public void ExecuteNonQueryQueued(string table, string sqlQuery, Dictionary<string, SQLiteDBParameterTypeValuePair> parameters, LogDataCommon obj)
        {
            lock (mQueue.SyncRoot)
            {
                mQueue.Enqueue(new WriteQueue
                {
                    Table = table,
                    SqlQuery = sqlQuery, 
                    Parameters = parameters,
                    Object = obj
                });
            }

            if (!mIsWriting)
            {
                mIsWriting = true;
                ExecuteNonQueryThread();
            }
        }

        // Required or else we get a crash on Linux-Mono when trying call ExecuteNonQueryThread sync
        public async void ExecuteNonQueryThread()
        {
            await System.Threading.Tasks.Task.Delay(250);
            string transTable = "";
            int maxEntries = 10000;
            int minEntries = (int)(maxEntries * 0.1);

            if (!OS.Mono)
            {
                try
                {
                    using (SQLiteConnection conn = new SQLiteConnection(mConnectionString))
                    {
                        conn.Open();
                        using (var transaction = conn.BeginTransaction())
                        {
                            lock (mQueue.SyncRoot)
                                while (mQueue.Count > 0)
                                {
                                    var obj = (WriteQueue)mQueue.Dequeue();

                                    {
                                        using (SQLiteCommand command = conn.CreateCommand())
                                        {
                                            transTable = obj.Table;
                                            command.CommandText = obj.SqlQuery;
                                            AddParametersToCommand(command, obj.Parameters, obj.Object);
                                            command.ExecuteNonQuery();
                                        }
                                    }
                                }
                            transaction.Commit();
                            
                        }
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine("ExecuteNonQueryThread: " + e.Message);
                }
            }
            else
            {
                try
                {
                    using (SqliteConnection conn = new SqliteConnection(mConnectionString))
                    {
                        conn.Open();
                        using (var transaction = conn.BeginTransaction())
                        {
                            lock (mQueue.SyncRoot)
                                while (mQueue.Count > 0)
                                {
                                    var obj = (WriteQueue)mQueue.Dequeue();

                                    {
                                        using (SqliteCommand command = conn.CreateCommand())
                                        {
                                            transTable = obj.Table;
                                            command.CommandText = obj.SqlQuery;
                                            AddParametersToCommandM(command, obj.Parameters, obj.Object);
                                            command.ExecuteNonQuery();
                                        }
                                    }
                                }
                            transaction.Commit();

                        }
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine("ExecuteNonQueryThread: " + e.Message);
                }
            }

            if (!string.IsNullOrEmpty(transTable))
            {
                var rows = (long?)ExecuteSQLScalar("SELECT COUNT(*) FROM " + transTable, null);
                if (rows > maxEntries)
                {
                    var excessRows = rows - maxEntries;
                    var rowsToDelete = excessRows + minEntries;

                    string removeTopEntries =
                            @"DELETE FROM " + transTable + @" WHERE ID IN (SELECT ID FROM " + transTable +
                            @" ORDER BY ID ASC  LIMIT " + rowsToDelete + ")";

                    ExecuteNonQuery(removeTopEntries, null);
                }

            }

            mIsWriting = false;
        }

        /// <summary>
        ///     Open Database Connection and execute query
        /// </summary>
        /// <param name="sqlQuery"></param>
        /// <param name="parameters"></param>
        public bool ExecuteNonQuery(string sqlQuery, Dictionary<string, SQLiteDBParameterTypeValuePair> parameters)
        {
            if (!OS.Mono)
            {
                try
                {
                    using (SQLiteConnection conn = new SQLiteConnection(mConnectionString))
                    {
                        conn.Open();
                        using (SQLiteCommand command = conn.CreateCommand())
                        {
                            command.CommandText = sqlQuery;
                            AddParametersToCommand(command, parameters);
                            command.ExecuteNonQuery();
                            return true;
                        }
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine("ExecuteNonQuery: " + e.Message);
                    return false;
                }
            }
            else
            {
                try
                {
                    using (SqliteConnection conn = new SqliteConnection(mConnectionString))
                    {
                        conn.Open();
                        using (SqliteCommand command = conn.CreateCommand())
                        {
                            command.CommandText = sqlQuery;
                            AddParametersToCommandM(command, parameters);
                            command.ExecuteNonQuery();
                            return true;
                        }
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine("ExecuteNonQuery: " + e.Message);
                    return false;
                }
            }
        }

        public int ExecuteInsertQuery(string sqlQuery, Dictionary<string, SQLiteDBParameterTypeValuePair> parameters)
        {
            if (!OS.Mono)
            {
                try
                {
                    using (SQLiteConnection conn = new SQLiteConnection(mConnectionString))
                    {
                        conn.Open();
                        using (SQLiteCommand command = conn.CreateCommand())
                        {
                            command.CommandText = sqlQuery;
                            AddParametersToCommand(command, parameters);
                            command.ExecuteNonQuery();
                        }

                        using (SQLiteCommand command = conn.CreateCommand())
                        {
                            command.CommandText = "SELECT last_insert_rowid()";
                            var insertId = (Int64) command.ExecuteScalar();
                            return (int) insertId;
                        }
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine("ExecuteInsertQuery: " + e.Message);
                    return 0;
                }
            }
            else
            {
                try
                {
                    using (SqliteConnection conn = new SqliteConnection(mConnectionString))
                    {
                        conn.Open();
                        using (SqliteCommand command = conn.CreateCommand())
                        {
                            command.CommandText = sqlQuery;
                            AddParametersToCommandM(command, parameters);
                            command.ExecuteNonQuery();
                        }

                        using (SqliteCommand command = conn.CreateCommand())
                        {
                            command.CommandText = "SELECT last_insert_rowid()";
                            var insertId = (Int64)command.ExecuteScalar();
                            return (int)insertId;
                        }
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine("ExecuteInsertQuery: " + e.Message);
                    return 0;
                }
            }
        }

        /// <summary>
        ///     Open Database Connection and execute query
        /// </summary>
        /// <param name="sqlQuery"></param>
        /// <param name="parameters"></param>
        public object ExecuteSQLScalar(string sqlQuery, Dictionary<string, SQLiteDBParameterTypeValuePair> parameters)
        {
            if (!OS.Mono)
            {
                object res;
                try
                {
                    using (SQLiteConnection conn = new SQLiteConnection(mConnectionString))
                    {
                        conn.Open();
                        using (SQLiteCommand command = conn.CreateCommand())
                        {
                            command.CommandText = sqlQuery;
                            AddParametersToCommand(command, parameters);
                            res = command.ExecuteScalar();
                        }
                    }
                }
                catch (Exception)
                {
                    res = null;
                }
                return res;
            }
            else
            {
                object res;
                try
                {
                    using (SqliteConnection conn = new SqliteConnection(mConnectionString))
                    {
                        conn.Open();
                        using (SqliteCommand command = conn.CreateCommand())
                        {
                            command.CommandText = sqlQuery;
                            AddParametersToCommandM(command, parameters);
                            res = command.ExecuteScalar();
                        }
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine("ExecuteSQLScalar: " + e.Message);
                    res = null;
                }
                return res;
            }
        }


        /// <summary>
        ///     Open Database Connection and execute query
        /// </summary>
        /// <param name="sqlQuery"></param>
        /// <param name="parameters"></param>
        public DataTable ExecuteSQL(string sqlQuery, Dictionary<string, SQLiteDBParameterTypeValuePair> parameters)
        {
            if (!OS.Mono)
            {
                DataTable dt = new DataTable();
                try
                {
                    using (SQLiteConnection conn = new SQLiteConnection(mConnectionString))
                    {
                        conn.Open();
                        using (SQLiteCommand command = new SQLiteCommand(sqlQuery, conn))
                        {
                            AddParametersToCommand(command, parameters);
                            using (SQLiteDataAdapter sda = new SQLiteDataAdapter())
                            {
                                sda.SelectCommand = command;
                                sda.AcceptChangesDuringFill = true;
                                sda.Fill(dt);
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    dt = null;
                }
                return dt;
            }
            else
            {
                DataTable dt = new DataTable("default");
                try
                {
                    using (SqliteConnection conn = new SqliteConnection(mConnectionString))
                    {
                        conn.Open();
                        using (SqliteCommand command = new SqliteCommand(sqlQuery, conn))
                        {
                            AddParametersToCommandM(command, parameters);
                            using (SqliteDataAdapter sda = new SqliteDataAdapter())
                            {
                                sda.SelectCommand = command;
                                sda.Fill(dt);
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine("ExecuteSQL: " + e.Message);
                    dt = null;
                }
                return dt;
            }
        }

        /// <summary>
        ///     Saves changes in a data table into database
        /// </summary>
        /// <param name="DT"></param>
        public void SaveTable(DataTable DT)
        {
            if (!OS.Mono)
            {
                try
                {
                    using (SQLiteConnection conn = new SQLiteConnection(mConnectionString))
                    {
                        conn.Open();
                        string query = string.Format("SELECT * FROM {0}", DT.TableName);
                        using (SQLiteDataAdapter adapter = new SQLiteDataAdapter(query, conn))
                        {
                            using (SQLiteCommand command = adapter.SelectCommand = new SQLiteCommand(query, conn))
                            {
                                using (SQLiteCommandBuilder builder = new SQLiteCommandBuilder(adapter))
                                {
                                    adapter.Update(DT);
                                }
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine("SaveTable: " + e.Message);
                }
            }
            else
            {
                try
                {
                    using (SqliteConnection conn = new SqliteConnection(mConnectionString))
                    {
                        conn.Open();
                        string query = string.Format("SELECT * FROM {0}", DT.TableName);
                        using (SqliteDataAdapter adapter = new SqliteDataAdapter(query, conn))
                        {
                            using (SqliteCommand command = adapter.SelectCommand = new SqliteCommand(query, conn))
                            {
                                using (SqliteCommandBuilder builder = new SqliteCommandBuilder(adapter))
                                {
                                    adapter.Update(DT);
                                }
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine("SaveTable: " + e.Message);
                }
            }
        }

        /// <summary>
        ///     adds parameters to sql command
        /// </summary>
        /// <param name="command"></param>
        /// <param name="parameters"></param>
        public static void AddParametersToCommand(SQLiteCommand command,
            Dictionary<string, SQLiteDBParameterTypeValuePair> parameters, LogDataCommon asyncObj = null)
        {
            if (parameters != null && parameters.Count > 0)
                foreach (string key in parameters.Keys)
                    try
                    {
                        DbType type = parameters[key].SQLiteParameterDbType;
                        object value = parameters[key].SQLiteParameterValue;

                        if (type == DbType.DateTime)
                        {
                            if (asyncObj != null)
                            {
                                DateTime now = DateTime.Now;
                                command.Parameters.Add(key, DbType.String).Value = now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                                LogUpdates.UpdatelastTime(asyncObj, now);
                            }
                            else
                            {
                                command.Parameters.Add(key, DbType.String).Value = ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                            }
                            
                        }
                        else if (type == DbType.Binary)
                        {
                            if (value == null)
                            {
                                command.Parameters.Add(key, type).Value = value;
                            }
                            else
                            {
                                command.Parameters.Add(key, DbType.Binary, ((byte[])value).Length).Value = (byte[]) value;
                            }
                            
                        }
                        else
                        {
                            command.Parameters.Add(key, type).Value = value;
                        }
                    }
                    catch (Exception)
                    {
                    }
        }

        /// <summary>
        ///     adds parameters to sql command
        /// </summary>
        /// <param name="command"></param>
        /// <param name="parameters"></param>
        public static void AddParametersToCommandM(SqliteCommand command,
            Dictionary<string, SQLiteDBParameterTypeValuePair> parameters, LogDataCommon asyncObj = null)
        {
            if (parameters != null && parameters.Count > 0)
                foreach (string key in parameters.Keys)
                {
                    {
                        DbType type = parameters[key].SQLiteParameterDbType;
                        object value = parameters[key].SQLiteParameterValue;

                        if (type == DbType.DateTime)
                        {
                            if (asyncObj != null)
                            {
                                DateTime now = DateTime.Now;
                                command.Parameters.Add(key, DbType.String).Value = now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                                LogUpdates.UpdatelastTime(asyncObj, now);
                            }
                            else
                            {
                                command.Parameters.Add(key, DbType.String).Value = ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                            }

                        }
                        else if (type == DbType.Binary)
                        {
                            if (value == null)
                            {
                                command.Parameters.Add(key, type).Value = value;
                            }
                            else
                            {
                                command.Parameters.Add(key, DbType.Binary, ((byte[])value).Length).Value = (byte[])value;
                            }

                        }
                        else
                        {
                            command.Parameters.Add(key, type).Value = value;
                        }
                    }
                }
        }


        /// <summary>
        ///     creates null values for our internal data types
        /// </summary>
        /// <param name="databaseValue"></param>
        /// <param name="value"></param>
        public static DateTime DBValueToValue(object databaseValue, DateTime value)
        {
            if (databaseValue == null || databaseValue == DBNull.Value)
            {
                return CMDateTimeNullValue;
            }

            try
            {
                if (databaseValue is DateTime)
                {
                    return (DateTime) databaseValue;
                }
                return DateTime.ParseExact((string) databaseValue, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                return CMDateTimeNullValue;
            }
        }

        /// <summary>
        ///     creates null values for our internal data types
        /// </summary>
        /// <param name="databaseValue"></param>
        /// <param name="value"></param>
        public static string DBValueToValue(object databaseValue, string value)
        {
            if (databaseValue == null || databaseValue == DBNull.Value)
            {
                return String.Empty;
            }
            return databaseValue.ToString();
        }

        /// <summary>
        ///     creates null values for our internal data types
        /// </summary>
        /// <param name="databaseValue"></param>
        /// <param name="value"></param>
        public static double DBValueToValue(object databaseValue, double value)
        {
            if (databaseValue == null || databaseValue == DBNull.Value)
            {
                return CMDoubleNullValue;
            }

            try
            {
                if (databaseValue is double)
                {
                    return (double) databaseValue;
                }
                return Convert.ToDouble(databaseValue.ToString());
            }
            catch (Exception)
            {
                return CMDoubleNullValue;
            }
        }

        /// <summary>
        ///     creates null values for our internal data types
        /// </summary>
        /// <param name="databaseValue"></param>
        /// <param name="value"></param>
        public static int DBValueToValue(object databaseValue, int value)
        {
            if (databaseValue == null || databaseValue == DBNull.Value)
            {
                return CMInt32NullValue;
            }

            try
            {
                return Convert.ToInt32(databaseValue);
            }
            catch (Exception)
            {
                return CMInt32NullValue;
            }
        }
    }
}
