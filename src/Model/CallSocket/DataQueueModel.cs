/*
 * Plain data holder whose numeric fields are ints and whose payload is the Content string. subType
 * alone is spelled in lower case.
 */
namespace NORTATRO.HWG.Model.CallSocket
{
    /// <summary>
    /// 新呼叫机制通过NetMQ发给设备的呼叫数据
    /// </summary>
    public class DataQueueModel
    {
        public int Type { get; set; }
        public int VersionCode { get; set; }
        public int IsCall { get; set; }
        public int CallTimes { get; set; }
        public int subType { get; set; }
        public string Content { get; set; }
    }
}
