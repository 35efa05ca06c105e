/*
 * Looks up one doctor joined to the department named by the doctor's departmentid, and builds a
 * RoomDuty from the first row.
 */
using System.Linq;
using NORTATRO.HWG.Model;

namespace NORTATRO.HWG.Server.DAL
{
    /// <summary>
    /// 医生
    /// </summary>
    public class EmployeeDal
    {
        /// <summary>
        /// 医生在该科室出诊时的医生与科室信息，没有时返回 null
        /// </summary>
        public RoomDuty GetDepListBId(string doctorId, string deptId)
        {
            // Both the doctor ID and the department must match, so a doctor listed under another
            // department gives null. Each column is read with as string, so a NULL or non-text
            // value becomes null rather than throwing.
            return DbHelper.Query("select p.departmentid, p.departmentname, p.departmentnameen, d.doctorid, d.doctorname, d.doctornameen, " +
                "d.doctortitle, d.doctortitleen, d.doctorintroduction from doctor d join department p on p.departmentid = d.departmentid " +
                "where d.doctorid = @doctorId and d.departmentid = @deptId",
                r => new RoomDuty
                {
                    DepartmentID = r["departmentid"] as string,
                    DepartmentName = r["departmentname"] as string,
                    DepartmentNameEn = r["departmentnameen"] as string,
                    DoctorID = r["doctorid"] as string,
                    DoctorName = r["doctorname"] as string,
                    DoctorNameEn = r["doctornameen"] as string,
                    DoctorTitle = r["doctortitle"] as string,
                    DoctorTitleEn = r["doctortitleen"] as string,
                    DoctorIntroduction = r["doctorintroduction"] as string
                }, ("doctorId", doctorId), ("deptId", deptId)).FirstOrDefault();
        }
    }
}
