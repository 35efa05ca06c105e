/*
 * Lists terminals by room, by room and device codes, or by department, or fetches one by device
 * ID. Each row is reduced to its device ID and code, and the lists are ordered by deviceid.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using NORTATRO.HWG.Model;

namespace NORTATRO.HWG.Server.DAL
{
    /// <summary>
    /// 呼叫终端
    /// </summary>
    public class TerminalDAL
    {
        private const string Columns = "select deviceid, devicecode from terminal ";

        /// <summary>
        /// 诊室内的全部终端
        /// </summary>
        public List<Terminal> GetTerminalByRoomID(string roomId)
        {
            return DbHelper.Query(Columns + "where roomid = @roomId order by deviceid", Map, ("roomId", roomId));
        }

        /// <summary>
        /// 诊室内设备类型在 deviceCodes（逗号分隔，如 "1,3"）中的终端
        /// </summary>
        public List<Terminal> GetTerminalByRoomID(string roomId, string deviceCodes)
        {
            // The codes are split on commas into an array for any(), with no trimming. So "1,3"
            // matches codes 1 and 3, but "1, 3" looks for " 3". An empty string matches only an
            // empty code, and null throws before the query runs.
            return DbHelper.Query(Columns + "where roomid = @roomId and devicecode = any(@deviceCodes) order by deviceid",
                Map, ("roomId", roomId), ("deviceCodes", deviceCodes.Split(',')));
        }

        /// <summary>
        /// 按设备ID查终端，没有时返回 null
        /// </summary>
        public Terminal GetTerminalByDeviceID(string deviceId)
        {
            return DbHelper.Query(Columns + "where deviceid = @deviceId", Map, ("deviceId", deviceId)).FirstOrDefault();
        }

        /// <summary>
        /// 科室的全部终端
        /// </summary>
        public List<Terminal> GetTerminalByDeptID(string deptId)
        {
            return DbHelper.Query(Columns + "where departmentid = @deptId order by deviceid", Map, ("deptId", deptId));
        }

        private static Terminal Map(IDataRecord r)
        {
            return new Terminal { DeviceId = r["deviceid"] as string, DeviceCode = r["devicecode"] as string };
        }
    }
}
