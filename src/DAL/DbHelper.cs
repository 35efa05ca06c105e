/*
 * Runs one parameterised query per call on a new connection built from server.config. Each row is
 * mapped in reader order through the caller's map function, and the rows come back as a list,
 * empty when none match. The connection, command and reader are all disposed, even when a step
 * throws.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Npgsql;
using NORTATRO.HWG.Server.Common;

namespace NORTATRO.HWG.Server.DAL
{
    /// <summary>
    /// 在 server.config 的 ConnectionString 所指的 PostgreSQL 上执行带参数的查询
    /// </summary>
    internal static class DbHelper
    {
        public static List<T> Query<T>(string sql, Func<IDataRecord, T> map, params (string Name, object Value)[] parameters)
        {
            List<T> rows = new List<T>();
            using (var conn = new NpgsqlConnection(Config.ConnectionString()))
            using (var cmd = new NpgsqlCommand(sql, conn))
            {
                foreach (var p in parameters)
                {
                    // A null value is sent as DBNull, so the parameter still binds, as SQL NULL.
                    cmd.Parameters.AddWithValue(p.Name, p.Value ?? DBNull.Value);
                }
                conn.Open();
                using (var reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // map runs while the reader sits on the current row, so it must copy out
                        // the values it needs rather than keep the record.
                        rows.Add(map(reader));
                    }
                }
            }
            return rows;
        }
    }
}
