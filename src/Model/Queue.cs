namespace NORTATRO.HWG.Model
{
    /// <summary>
    /// 患者队列记录（排队叫号的一条队列）
    /// </summary>
    public class Queue
    {
        public int QueueID { get; set; }
        public string SerialNumber { get; set; }
        public string DepartmentID { get; set; }
        public string RoomID { get; set; }
        public string CallRoomID { get; set; }
        public string RoomName { get; set; }
        public string DoctorID { get; set; }
        public string CallDoctorID { get; set; }
        public string DoctorName { get; set; }
        public string PatiInfoName { get; set; }
        public string PrintQueueNO { get; set; }
        public string RsrctypeID { get; set; }
        /// <summary>
        /// "A" outpatient, "B" technical, "E" pharmacy
        /// </summary>
        public string QueueOrderType { get; set; }
        public int StateID { get; set; }
        /// <summary>
        /// 0 for a regular patient, anything else for a temporary patient
        /// </summary>
        public int IsOrdinary { get; set; }
        public string Note { get; set; }
        public string Treatmentbegintime { get; set; }
    }
}
