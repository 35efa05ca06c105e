/*
 * Holds a terminal's device ID and device code as TerminalDAL reads them.
 */
namespace NORTATRO.HWG.Model
{
    /// <summary>
    /// 呼叫终端（诊室屏、综合屏）
    /// </summary>
    public class Terminal
    {
        public string DeviceId { get; set; }
        public string DeviceCode { get; set; }
    }
}
