/*
 * Shapes a message for the LED engine: one device and its call text, plus a list of named areas,
 * each with its content. All property names are lower case.
 */
using System.Collections.Generic;

namespace NORTATRO.HWG.Model.LEDEngine
{
    /// <summary>
    /// 发给LED引擎的一条诊室消息
    /// </summary>
    public class LEDRoomInfo
    {
        public string ledengine { get; set; }
        public string deviceId { get; set; }
        public string callcontent { get; set; }
        public List<LEDEngineModel> areas { get; set; }
    }

    /// <summary>
    /// LED屏上的一个区域及其内容
    /// </summary>
    public class LEDEngineModel
    {
        public string name { get; set; }
        public string content { get; set; }
    }
}
