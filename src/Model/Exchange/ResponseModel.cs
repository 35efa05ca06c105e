namespace NORTATRO.HWG.Model.Exchange
{
    /// <summary>
    /// 信发服务端返回的结果：First 是否成功，Second 返回的值
    /// </summary>
    public class ResponseModel
    {
        public object First { get; set; }
        public object Second { get; set; }
    }
}
