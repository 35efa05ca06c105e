/*
 * Holds one surgery schedule row as read by OperationScheduleDAL, with one string property per
 * table column, including Age. Values keep whatever text the database returns, and a column that
 * is NULL or not text arrives as null. Nothing here converts or checks them.
 */
namespace NORTATRO.HWG.Model
{
    /// <summary>
    /// 手术排班信息
    /// </summary>
    public class OperationSchedule
    {
        public string OperationRoom { get; set; }
        public string Department { get; set; }
        public string DepartmentID { get; set; }
        public string Bed { get; set; }
        public string PatientName { get; set; }
        public string Gender { get; set; }
        public string Age { get; set; }
        public string OperationName { get; set; }
        public string Operator { get; set; }
        public string Ops1 { get; set; }
        public string Ops2 { get; set; }
        public string Ops3 { get; set; }
        public string Ops4 { get; set; }
        public string Anesthesiologist { get; set; }
        public string ScrubNurse { get; set; }
        public string CirculatingNurse { get; set; }
        public string Status { get; set; }
        public string Platform { get; set; }
        public string MainknifeDoctor1 { get; set; }
        public string MainknifeDoctor2 { get; set; }
        public string RowColor { get; set; }
    }
}
