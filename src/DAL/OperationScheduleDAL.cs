/*
 * Fetches the surgery schedule row for a patient's serial number and copies its columns into an
 * OperationSchedule.
 */
using System.Linq;
using NORTATRO.HWG.Model;

namespace NORTATRO.HWG.Server.DAL
{
    /// <summary>
    /// 手术排班
    /// </summary>
    public class OperationScheduleDAL
    {
        /// <summary>
        /// 患者流水号对应的手术排班，没有时返回 null
        /// </summary>
        public OperationSchedule GetPatiBySerialNumber(string serialNumber)
        {
            // The query selects every column, but the map reads them by name, so the table must
            // have each of these 21 columns. Any column that is NULL or not text comes back as
            // null through as string. When several rows share the serial number, only the first
            // returned is kept, and the query sets no order.
            return DbHelper.Query("select * from operationschedule where serialnumber = @serialNumber",
                r => new OperationSchedule
                {
                    OperationRoom = r["operationroom"] as string,
                    Department = r["department"] as string,
                    DepartmentID = r["departmentid"] as string,
                    Bed = r["bed"] as string,
                    PatientName = r["patientname"] as string,
                    Gender = r["gender"] as string,
                    Age = r["age"] as string,
                    OperationName = r["operationname"] as string,
                    Operator = r["operator"] as string,
                    Ops1 = r["ops1"] as string,
                    Ops2 = r["ops2"] as string,
                    Ops3 = r["ops3"] as string,
                    Ops4 = r["ops4"] as string,
                    Anesthesiologist = r["anesthesiologist"] as string,
                    ScrubNurse = r["scrubnurse"] as string,
                    CirculatingNurse = r["circulatingnurse"] as string,
                    Status = r["status"] as string,
                    Platform = r["platform"] as string,
                    MainknifeDoctor1 = r["mainknifedoctor1"] as string,
                    MainknifeDoctor2 = r["mainknifedoctor2"] as string,
                    RowColor = r["rowcolor"] as string
                }, ("serialNumber", serialNumber)).FirstOrDefault();
        }
    }
}
