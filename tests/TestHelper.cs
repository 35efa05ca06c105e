/*
 * Helpers shared by the test classes: SQL against the test Postgres database, typed inserts for
 * departments, doctors, rooms, terminals and queue rows, temporary edits to server.config, and
 * polling of what MediaService received. The assembly-level attribute turns off parallel tests,
 * because every test shares the same tables, settings file and MediaService log.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using Npgsql;
using NORTATRO.HWG.Model;
using NORTATRO.HWG.Server.CallInterface.WebReference;
using NORTATRO.HWG.Server.Common;
using NORTATRO.HWG.Server.DAL;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace NORTATRO.HWG.Server.CallInterface.Tests
{
    /// <summary>
    /// Shared set-up: rows in the test database, a changed setting, and what the media-service
    /// stand-in received.
    /// </summary>
    public static class TestHelper
    {
        public static readonly string LogFile = Path.Combine(Config.LibraryDirectory, "CallInterface.log");

        public static void Reset()
        {
            // restart identity also resets identity sequences, so generated ids start over for
            // each test.
            Exec("truncate department, doctor, room, terminal, mnurse, queue, operationschedule restart identity");
            MediaService.Reset();
        }

        public static void Exec(string sql, params object[] values)
        {
            using (var conn = new NpgsqlConnection(Config.ConnectionString()))
            using (var cmd = new NpgsqlCommand(sql, conn))
            {
                for (int i = 0; i < values.Length; i++)
                {
                    // Parameters are named p0, p1 and so on to match the @pN markers; null becomes
                    // DBNull.
                    cmd.Parameters.AddWithValue("p" + i, values[i] ?? DBNull.Value);
                }
                conn.Open();
                cmd.ExecuteNonQuery();
            }
        }

        public static void Doctor(string deptId, string doctorId, string doctorName)
        {
            // on conflict do nothing lets several doctors share one department without a
            // duplicate-key failure.
            Exec("insert into department values (@p0, @p1, @p2) on conflict do nothing", deptId, deptId + "科", deptId + " Dept");
            Exec("insert into doctor values (@p0, @p1, @p2, @p3, @p4, @p5, @p6)", doctorId, deptId, doctorName, "Dr " + doctorId, "主任医师", "Chief", "简介");
        }

        public static void Room(string roomId, string roomName, string ledRoomNo)
        {
            Exec("insert into room values (@p0, @p1, @p2, @p3, @p4)", roomId, roomName, "Room " + roomId, roomName + "简介", ledRoomNo);
        }

        public static void Terminal(string deviceId, string deviceCode, string roomId, string deptId)
        {
            Exec("insert into terminal values (@p0, @p1, @p2, @p3)", deviceId, deviceCode, roomId, deptId);
        }

        /// <summary>
        /// Adds a queue row and returns it as the server reads it.
        /// </summary>
        public static Queue Queue(string serial, string deptId, string roomId, string name, string queueNo, string type,
            HQueueStatus state, int isOrdinary = 0, string doctorId = "DOC1", string beginTime = null)
        {
            // roomid and callroomid both take @p2, and doctorid and calldoctorid both take @p3;
            // every row gets the same note.
            Exec("insert into queue (serialnumber, departmentid, roomid, callroomid, doctorid, calldoctorid, patiinfoname, printqueueno, " +
                "rsrctypeid, queueordertype, stateid, isordinary, note, treatmentbegintime) values " +
                "(@p0, @p1, @p2, @p2, @p3, @p3, @p4, @p5, @p6, @p7, @p8, @p9, @p10, @p11)",
                serial, deptId, roomId, doctorId, name, queueNo, "R", type, (int)state, isOrdinary, "请稍候", beginTime);
            QueueDAL dal = new QueueDAL();
            // Reads the row back through QueueDAL: ordinary rows by department, others by doctor.
            // Single throws unless exactly one row has that serial.
            return (isOrdinary == 0 ? dal.GetQueueByDoctorID(doctorId, deptId) : dal.GetOrdinaryQueueByDepId(deptId)).Single(q => q.SerialNumber == serial);
        }

        /// <summary>
        /// Sets the default value of a key in the test settings until the result is disposed.
        /// </summary>
        public static IDisposable Setting(string key, string value)
        {
            string path = Path.Combine(Config.LibraryDirectory, "server.config");
            string original = File.ReadAllText(path);
            XDocument doc = XDocument.Parse(original);
            // Only the entry without a dept attribute is changed; Single throws if that key is
            // missing or duplicated.
            doc.Descendants("add").Single(a => (string)a.Attribute("key") == key && a.Attribute("dept") == null).SetAttributeValue("value", value);
            WriteWhole(path, doc.ToString());
            return new Restore(() => WriteWhole(path, original));
        }

        /// <summary>
        /// Waits until the media service has received count commands of that method, then a little
        /// longer for any that should not come, and returns them.
        /// </summary>
        public static List<string[]> Received(string method, int count)
        {
            // Polls every 20 ms for up to 10 s, then waits 300 ms for extras. On timeout it
            // returns fewer calls without throwing.
            DateTime deadline = DateTime.Now.AddSeconds(10);
            while (MediaService.Received().Count(c => c[0] == method) < count && DateTime.Now < deadline)
            {
                Thread.Sleep(20);
            }
            Thread.Sleep(300);
            return MediaService.Received().Where(c => c[0] == method).ToList();
        }

        private static void WriteWhole(string path, string text)
        {
            // Writes a sibling file and swaps it in with File.Replace, so readers never see a
            // half-written server.config.
            File.WriteAllText(path + ".new", text);
            File.Replace(path + ".new", path, null);
        }

        private sealed class Restore : IDisposable
        {
            private readonly Action undo;
            public Restore(Action undo) { this.undo = undo; }
            public void Dispose() { undo(); }
        }
    }
}
