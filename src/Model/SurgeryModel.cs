/*
 * Holds surgery call data for a terminal as lower-case properties, all strings except callState.
 * The first 21 properties follow the same order as the 21 properties of OperationSchedule. After
 * them come roomId, docId, callContent and callState.
 */
namespace NORTATRO.HWG.Model
{
    /// <summary>
    /// 手术麻醉呼叫发给终端的数据
    /// </summary>
    public class SurgeryModel
    {
        public string oproom { get; set; }
        public string dept { get; set; }
        public string deptId { get; set; }
        public string bed { get; set; }
        public string name { get; set; }
        public string sex { get; set; }
        public string age { get; set; }
        public string operation { get; set; }
        public string operationdoc { get; set; }
        public string ops1 { get; set; }
        public string ops2 { get; set; }
        public string ops3 { get; set; }
        public string ops4 { get; set; }
        public string anestor { get; set; }
        public string xs_nurse { get; set; }
        public string xh_nurse { get; set; }
        public string status { get; set; }
        public string platform { get; set; }
        public string mainknifedoctor1 { get; set; }
        public string mainknifedoctor2 { get; set; }
        public string rowcolor { get; set; }
        public string roomId { get; set; }
        public string docId { get; set; }
        public string callContent { get; set; }
        public int callState { get; set; }
    }
}
