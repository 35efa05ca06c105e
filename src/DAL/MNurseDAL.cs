/*
 * Lists a nurse's departments as MNurse rows sorted by deptid. An unknown nurse gives an empty
 * list, not null.
 */
using System.Collections.Generic;
using NORTATRO.HWG.Model;

namespace NORTATRO.HWG.Server.DAL
{
    /// <summary>
    /// 护士与科室的关联
    /// </summary>
    public class MNurseDAL
    {
        /// <summary>
        /// 护士关联的全部科室
        /// </summary>
        public List<MNurse> GetByNurseId(string nurseId)
        {
            return DbHelper.Query("select deptid from mnurse where nurseid = @nurseId order by deptid",
                r => new MNurse { DeptID = r["deptid"] as string }, ("nurseId", nurseId));
        }
    }
}
