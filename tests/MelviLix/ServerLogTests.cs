// The server log database of MelviLix: SQLiteServerLog on Mono.Data.Sqlite.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using MelviLix.Log;
using MelviLix.Log.Common;
using MelviLix.Log.Data;
using MelviLix.Log.Filters;
using Xunit;

namespace MelviLixTests
{
    public class ServerLogTests
    {
        static SQLiteServerLog Open(TestServer srv)
        {
            var log = new SQLiteServerLog();
            log.CreateLogDatabase(srv.Dir, "Data Source=" + Path.Combine(srv.Dir, "Log.db") + ";Version=3;", srv);
            return log;
        }

        /// <summary>Rows are written by a queue in the background: reads until the count is reached.</summary>
        static List<LogDataCommon> Read(SQLiteServerLog log, string table, int count, LogFilter filter = null)
        {
            var sw = Stopwatch.StartNew();
            List<LogDataCommon> rows;
            while ((rows = log.GetLogMessages(table, filter ?? new LogFilter { CurrentPage = 1, Limit = 20000 })).Count != count && sw.ElapsedMilliseconds < 30000)
                Thread.Sleep(100);
            return rows;
        }

        [Fact]
        public void MessageOfEachTableIsWrittenAndReadBack()
        {
            using (var srv = new TestServer())
            {
                var log = Open(srv);
                log.LogMessage(new DevicesLog(MessageType.Error, "norsaVan.Tests", "Home\\Lamp", "[ErrorConnecting]"));
                log.LogMessage(new UsersLog(UserLogSourceType.Login, "anna", "[DeviceConnected]"));
                log.LogMessage(new AdminLog(AdminLogSourceType.Rename, "admin", "Renamed"));
                log.LogMessage(new MonitorLog(MonitorLogSourceType.SetValue, "Home\\Lamp", "On", "True"));
                log.LogMessage(new DebugLog(DebugLogSourceType.Serial, "Home\\Lamp", "Write", "01-02"));
                var rows = new[] { "Devices", "Users", "Admin", "Monitor", "Debug" }.Select(t => Read(log, t, 1).Single()).ToList();
                var d = (DevicesLog)rows[0]; var u = (UsersLog)rows[1]; var a = (AdminLog)rows[2]; var m = (MonitorLog)rows[3]; var g = (DebugLog)rows[4];
                Assert.Equal(new object[] { MessageType.Error, "Home\\Lamp", "Error connecting", "norsaVan.Tests" }, new object[] { d.Type, d.Device, d.Message, d.Assembly });
                Assert.Equal(new object[] { UserLogSourceType.Login, "anna", "Device connected" }, new object[] { u.SourceType, u.User, u.Message });
                Assert.Equal(new object[] { AdminLogSourceType.Rename, "admin", "Renamed" }, new object[] { a.SourceType, a.User, a.Message });
                Assert.Equal(new object[] { MonitorLogSourceType.SetValue, "Home\\Lamp", "On", "True" }, new object[] { m.SourceType, m.Path, m.Name, m.Value });
                Assert.Equal(new object[] { DebugLogSourceType.Serial, "Home\\Lamp", "Write", "01-02" }, new object[] { g.SourceType, g.Path, g.Name, g.Value });
                Assert.All(rows, r => Assert.InRange(r.Time, DateTime.Now.AddMinutes(-2), DateTime.Now.AddMinutes(1)));
            }
        }

        [Fact]
        public void PagesSearchEndDateAndClear()
        {
            using (var srv = new TestServer())
            {
                var log = Open(srv);
                for (int i = 0; i < 60; i++)
                    log.LogMessage(new MonitorLog(MonitorLogSourceType.Value, i < 3 ? "Home\\Kitchen" : i == 3 ? "Home\\O'Brien" : "Home\\Hall", "N" + i, ""));
                Read(log, "Monitor", 60);

                var page1 = log.GetLogMessages("Monitor", new LogFilter(false, DateTime.Now, "", 1));
                var page2 = log.GetLogMessages("Monitor", new LogFilter(false, DateTime.Now, null, 2));
                Assert.Equal(new[] { 50, 10 }, new[] { page1.Count, page2.Count });
                Assert.Equal(new[] { "N59", "N9", "N0" }, new[] { page1[0], page2[0], page2[9] }.Select(r => ((MonitorLog)r).Name));

                var found = log.GetLogMessages("Monitor", new LogFilter(false, DateTime.Now, "Kitchen; O'Brien;", 1));
                Assert.Equal(new[] { "N3", "N2", "N1", "N0" }, found.Select(r => ((MonitorLog)r).Name));
                Assert.Empty(log.GetLogMessages("Monitor", new LogFilter(true, DateTime.Now.AddDays(-1), "", 1)));

                log.ClearMessageLog("Monitor");
                Assert.Empty(log.GetLogMessages("Monitor", new LogFilter(false, DateTime.Now, "", 1)));
            }
        }

        [Fact]
        public void TableIsTrimmedAboveTenThousandRows()
        {
            using (var srv = new TestServer())
            {
                var log = Open(srv);
                for (int i = 0; i <= 10000; i++)
                    log.LogMessage(new DebugLog(DebugLogSourceType.Info, "Home\\Lamp", "N" + i, ""));
                var rows = Read(log, "Debug", 9000);
                Assert.Equal(9000, rows.Count);
                Assert.Equal(new[] { "N10000", "N1001" }, new[] { rows.First(), rows.Last() }.Select(r => ((DebugLog)r).Name));
            }
        }
    }
}
