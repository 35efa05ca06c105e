/*
 * Filled by EmployeeDal.GetDepListBId from one doctor row joined to its department. Every property
 * is a string and comes back null when its column is NULL.
 */
namespace NORTATRO.HWG.Model
{
    /// <summary>
    /// 医生出诊信息：医生与所在科室的名称、职称和简介
    /// </summary>
    public class RoomDuty
    {
        public string DepartmentID { get; set; }
        public string DepartmentName { get; set; }
        public string DepartmentNameEn { get; set; }
        public string DoctorID { get; set; }
        public string DoctorName { get; set; }
        public string DoctorNameEn { get; set; }
        public string DoctorTitle { get; set; }
        public string DoctorTitleEn { get; set; }
        public string DoctorIntroduction { get; set; }
    }
}
