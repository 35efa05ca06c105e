/*
 * Wraps the whole message body in a single string property, content.
 */
namespace NORTATRO.HWG.Server.CallInterface.Netmq
{
    /// <summary>
    /// 新呼叫机制发布到NetMQ主题上的消息
    /// </summary>
    public class QueueCallDataMsg
    {
        public string content { get; set; }
    }
}
