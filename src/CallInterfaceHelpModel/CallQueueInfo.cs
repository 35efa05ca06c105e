/*
 * Carries what a call shows on the room screen and the linked general screens, to be turned into
 * JSON. JavaScriptSerializer writes each property name as spelled, so stopTips, deptName and
 * toDevices keep their lower-case start in the output. CallPati, NextPati and toDevices start
 * non-null, so they serialize as an object or an empty array even when unset. WaitPati stays null
 * until it is assigned.
 */
using System.Collections.Generic;
using NORTATRO.HWG.Model;

namespace NORTATRO.HWG.Server.CallInterface.CallInterfaceHelpModel
{
    /// <summary>
    /// 呼叫时发给诊室屏、综合屏的队列信息（序列化为json）
    /// </summary>
    public class CallQueueInfo
    {
        public string RoomId { get; set; }
        public string RoomName { get; set; }
        public string RoomNameEn { get; set; }
        public string RoomInfo { get; set; }
        /// <summary>
        /// 状态：ProcessState
        /// </summary>
        public int RoomStatus { get; set; }
        public string stopTips { get; set; }

        public string DeptId { get; set; }
        public string deptName { get; set; }
        public string deptNameEn { get; set; }
        public string DocId { get; set; }
        public string DoctorId { get; set; }
        public string DoctorName { get; set; }
        public string DoctorNameEn { get; set; }
        public string DocName { get; set; }
        public string DocNameEn { get; set; }
        public string DocTitle { get; set; }
        public string DocTitleEn { get; set; }
        public string DocProfile { get; set; }
        public string DocImage { get; set; }

        public string CallContent { get; set; }
        public string CallContentEn { get; set; }
        public bool CallWithNext { get; set; }
        public int HideName { get; set; }

        public Patient CallPati { get; set; } = new Patient();
        public Patient NextPati { get; set; } = new Patient();
        public List<Patient> WaitPati { get; set; }
        /// <summary>
        /// 关联综合屏时，同时显示本次呼叫的诊室屏设备ID
        /// </summary>
        public List<string> toDevices { get; set; } = new List<string>();
    }

    /// <summary>
    /// 患者的姓名和排队号
    /// </summary>
    public class Patient
    {
        public string PatiName { get; set; }
        public string PatiQueueNo { get; set; }
    }

    /// <summary>
    /// 呼叫终端集合：RoomTerminals 诊室内的终端，GeneralTerminals 与之关联的综合屏
    /// </summary>
    public class CallTerminal
    {
        /// <summary>
        /// Both lists start empty rather than null, so callers can add to them or loop over them
        /// without a null check.
        /// </summary>
        public List<Terminal> RoomTerminals { get; set; } = new List<Terminal>();
        public List<Terminal> GeneralTerminals { get; set; } = new List<Terminal>();
    }
}
