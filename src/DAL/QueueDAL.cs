/*
 * Reads patient queue rows by room, by doctor or by department, all through one column list and
 * one Map, ordered by queueid. The isordinary column splits the lists: the room and doctor queries
 * take only rows where it is 0, and the department query takes only the others.
 */
using System;
using System.Collections.Generic;
using System.Data;
using NORTATRO.HWG.Model;

namespace NORTATRO.HWG.Server.DAL
{
    /// <summary>
    /// 患者队列
    /// </summary>
    public class QueueDAL
    {
        /// <summary>
        /// Ends with a space so a where clause can be appended directly. RoomName isn't among these
        /// columns, so Map leaves it null.
        /// </summary>
        private const string Columns = "select queueid, serialnumber, departmentid, roomid, callroomid, doctorid, calldoctorid, doctorname, " +
            "patiinfoname, printqueueno, rsrctypeid, queueordertype, stateid, isordinary, note, treatmentbegintime from queue ";

        /// <summary>
        /// 诊室的常规患者队列
        /// </summary>
        public List<Queue> GetQueueByRoomID(string roomId, string deptId)
        {
            return DbHelper.Query(Columns + "where roomid = @roomId and departmentid = @deptId and isordinary = 0 order by queueid",
                Map, ("roomId", roomId), ("deptId", deptId));
        }

        /// <summary>
        /// 医生的常规患者队列
        /// </summary>
        public List<Queue> GetQueueByDoctorID(string doctorId, string deptId)
        {
            return DbHelper.Query(Columns + "where doctorid = @doctorId and departmentid = @deptId and isordinary = 0 order by queueid",
                Map, ("doctorId", doctorId), ("deptId", deptId));
        }

        /// <summary>
        /// 科室的临时患者队列
        /// </summary>
        public List<Queue> GetOrdinaryQueueByDepId(string deptId)
        {
            return DbHelper.Query(Columns + "where departmentid = @deptId and isordinary <> 0 order by queueid",
                Map, ("deptId", deptId));
        }

        /// <summary>
        /// queueid, stateid and isordinary go through Convert.ToInt32, so a NULL in any of them
        /// throws InvalidCastException and fails the whole query. The text columns turn NULL into
        /// null instead.
        /// </summary>
        private static Queue Map(IDataRecord r)
        {
            return new Queue
            {
                QueueID = Convert.ToInt32(r["queueid"]),
                SerialNumber = r["serialnumber"] as string,
                DepartmentID = r["departmentid"] as string,
                RoomID = r["roomid"] as string,
                CallRoomID = r["callroomid"] as string,
                DoctorID = r["doctorid"] as string,
                CallDoctorID = r["calldoctorid"] as string,
                DoctorName = r["doctorname"] as string,
                PatiInfoName = r["patiinfoname"] as string,
                PrintQueueNO = r["printqueueno"] as string,
                RsrctypeID = r["rsrctypeid"] as string,
                QueueOrderType = r["queueordertype"] as string,
                StateID = Convert.ToInt32(r["stateid"]),
                IsOrdinary = Convert.ToInt32(r["isordinary"]),
                Note = r["note"] as string,
                Treatmentbegintime = r["treatmentbegintime"] as string
            };
        }
    }
}
