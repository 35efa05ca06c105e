/*
 * Holds one command for a terminal as seven strings plus an order number and a timestamp.
 * VoicePlaybackModel carries a voice prompt message with its room, department, nurse and text.
 */
using System;

namespace NORTATRO.HWG.Model.Call
{
    /// <summary>
    /// 一条呼叫指令：发给一个终端的参数，以及排序用的发送顺序和生成时间
    /// </summary>
    public class CallOrderJson
    {
        /// <summary>
        /// The arguments land in CallJson1 to CallJson7 in parameter order, from deviceId to
        /// subType. ipType becomes CallOrder. CallTime is stamped with local time when the object
        /// is built, not when it is sent.
        /// </summary>
        public CallOrderJson(string deviceId, string viewType, string versionCode, string isCall, string callTimes, string data, string subType, int ipType)
        {
            CallJson1 = deviceId;
            CallJson2 = viewType;
            CallJson3 = versionCode;
            CallJson4 = isCall;
            CallJson5 = callTimes;
            CallJson6 = data;
            CallJson7 = subType;
            CallOrder = ipType;
            CallTime = DateTime.Now;
        }

        public string CallJson1 { get; set; }
        public string CallJson2 { get; set; }
        public string CallJson3 { get; set; }
        public string CallJson4 { get; set; }
        public string CallJson5 { get; set; }
        public string CallJson6 { get; set; }
        public string CallJson7 { get; set; }
        public int CallOrder { get; set; }
        public DateTime CallTime { get; set; }
    }

    /// <summary>
    /// 语音促患消息
    /// </summary>
    public class VoicePlaybackModel
    {
        public int IsNurseCall { get; set; }
        public string CallNurseID { get; set; }
        public string CallRoomID { get; set; }
        public string CallDepID { get; set; }
        public string CallStr { get; set; }
    }
}
