/*
 * Reads every setting by loading server.config from the library's directory and picking an add
 * element whose key matches. The typed getters below are thin wrappers over Get, GetInt and
 * GetBool. Because the file is loaded on each call, code that reads many settings parses it many
 * times. A missing or malformed file makes XDocument.Load throw in whichever getter runs first.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace NORTATRO.HWG.Server.Common
{
    /// <summary>
    /// 读取库文件旁边的 server.config：&lt;add key="..." value="..."/&gt;。
    /// 带 dept 属性的同名项覆盖该科室的值，没有科室项时取默认项；缺少的键读作 "" / 0 / false。
    /// 每次调用都重新读文件，修改配置后即时生效。
    /// </summary>
    public static class Config
    {
        /// <summary>
        /// 库文件所在的目录（影子复制时仍取原始位置）
        /// </summary>
        public static string LibraryDirectory
        {
            // CodeBase is a file URI, so it goes through Uri.LocalPath to become a path before its
            // directory is taken.
            get { return Path.GetDirectoryName(new Uri(typeof(Config).Assembly.CodeBase).LocalPath); }
        }

        /// <summary>
        /// Take one IsRoomCall entry with dept D1 and value 2, and another with no dept and value
        /// 1. Then deptId "D1" gives "2", deptId "D2" gives "1", and an empty deptId skips the dept
        /// match and also gives "1". If only dept-marked entries exist and none match, the result
        /// is the empty string.
        /// </summary>
        private static string Get(string key, string deptId = "")
        {
            var entries = XDocument.Load(Path.Combine(LibraryDirectory, "server.config")).Descendants("add")
                .Where(a => (string)a.Attribute("key") == key).ToList();
            var entry = entries.FirstOrDefault(a => !string.IsNullOrEmpty(deptId) && (string)a.Attribute("dept") == deptId)
                ?? entries.FirstOrDefault(a => a.Attribute("dept") == null);
            // An entry without a value attribute, or no entry at all, reads as the empty string,
            // never null.
            return (string)entry?.Attribute("value") ?? "";
        }

        private static int GetInt(string key, string deptId = "")
        {
            int value;
            // Anything int.TryParse rejects reads as 0, such as "", "abc", "2.5" or a number
            // beyond the int range.
            return int.TryParse(Get(key, deptId), out value) ? value : 0;
        }

        private static bool GetBool(string key, string deptId = "")
        {
            string value = Get(key, deptId);
            // Only "1" and "true" in any letter case count as true; "yes", "0" and "" are all
            // false.
            return value == "1" || value.Equals("true", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// 用模板生成呼叫内容，占位符 {0}~{4} 依次为：患者姓名、诊室名称、医生姓名、排队号、号别
        /// </summary>
        public static string CallWord(string template, string patiName, string roomName, string doctorName, string queueNo, string rsrctypeId)
        {
            // With template "{3} {0}, please go to {1}", patient "Pat", room "Room 3" and queue
            // number "A012", the result is "A012 Pat, please go to Room 3". A placeholder above
            // {4} makes string.Format throw FormatException, and literal braces in the template
            // must be doubled.
            return string.Format(template, patiName, roomName, doctorName, queueNo, rsrctypeId);
        }

        public static string ConnectionString() { return Get("ConnectionString"); }
        public static string NetMQTcpIp() { return Get("NetMQTcpIp"); }
        public static int NetMQTcpPort() { return GetInt("NetMQTcpPort"); }
        public static bool NewCallMechanism() { return GetBool("NewCallMechanism"); }
        public static string MediaServiceURL(string deptId = "") { return Get("MediaServiceURL", deptId); }
        public static string ImageServerURL() { return Get("ImageServerURL"); }

        public static int IsCallLEDEngine() { return GetInt("IsCallLEDEngine"); }
        /// <summary>
        /// The key is read as LEDEngineDviceId, so server.config must use exactly that spelling.
        /// </summary>
        public static string LEDEngineDeviceId(string deptId) { return Get("LEDEngineDviceId", deptId); }
        public static string LEDEngineIp(string deptId) { return Get("LEDEngineIp", deptId); }
        public static int IsHideName(string deptId) { return GetInt("IsHideName", deptId); }
        public static bool SurgerySetup(string deptId) { return GetBool("SurgerySetup", deptId); }

        public static int IsRoomCall(string deptId) { return GetInt("IsRoomCall", deptId); }
        public static int RoomCallCount(string deptId) { return GetInt("RoomCallCount", deptId); }
        public static int IsComprehensiveCall(string deptId) { return GetInt("IsComprehensiveCall", deptId); }
        public static int ComprehensiveCallCount(string deptId) { return GetInt("ComprehensiveCallCount", deptId); }
        public static int IsComprehensivePreCall(string deptId) { return GetInt("IsComprehensivePreCall", deptId); }
        public static int IsRoomPreCall(string deptId) { return GetInt("IsRoomPreCall", deptId); }
        public static int ComprehensivePreCallCount(string deptId) { return GetInt("ComprehensivePreCallCount", deptId); }
        public static int RoomPreCallCount(string deptId) { return GetInt("RoomPreCallCount", deptId); }
        public static int VoicePlay5(string deptId) { return GetInt("VoicePlay5", deptId); }
        public static int VoicePlay6(string deptId) { return GetInt("VoicePlay6", deptId); }
        public static int VoicePlay7(string deptId) { return GetInt("VoicePlay7", deptId); }
        public static int VoicePlay8(string deptId) { return GetInt("VoicePlay8", deptId); }
        public static int IsRemindNext(string deptId) { return GetInt("IsRemindNext", deptId); }
        public static int IsRoomAppointment(string deptId) { return GetInt("IsRoomAppointment", deptId); }

        public static string OutpatientCallWord(string deptId) { return Get("OutpatientCallWord", deptId); }
        public static string OutpatientCallWordEn(string deptId) { return Get("OutpatientCallWordEn", deptId); }
        public static string TechnicalCallWord(string deptId) { return Get("TechnicalCallWord", deptId); }
        public static string TechnicalCallWordEn(string deptId) { return Get("TechnicalCallWordEn", deptId); }
        public static string PharmacyCallWord(string deptId) { return Get("PharmacyCallWord", deptId); }
        public static string PharmacyCallWordEn(string deptId) { return Get("PharmacyCallWordEn", deptId); }
        public static string PreCallWord(string deptId) { return Get("PreCallWord", deptId); }
        public static string SurgeryCallWord(string deptId) { return Get("SurgeryCallWord", deptId); }
        public static string SurgeryPreCallWord(string deptId) { return Get("SurgeryPreCallWord", deptId); }
    }
}
