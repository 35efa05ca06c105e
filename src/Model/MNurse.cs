namespace NORTATRO.HWG.Model
{
    /// <summary>
    /// 护士关联的科室
    /// </summary>
    public class MNurse
    {
        public string DeptID { get; set; }
    }
}
