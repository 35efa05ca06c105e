/*
 * Looks up a room by ID in the room table and returns the first match, or null.
 */
using System.Linq;
using NORTATRO.HWG.Model;

namespace NORTATRO.HWG.Server.DAL
{
    /// <summary>
    /// 诊室
    /// </summary>
    public class RoomDAL
    {
        /// <summary>
        /// 按呼叫诊室ID查诊室，没有时返回 null
        /// </summary>
        public Room GetByCallRoomId(string roomId)
        {
            // A call room ID is matched against the same roomid column as a room ID, so both
            // lookups give the same result.
            return GetByRoomId(roomId);
        }

        /// <summary>
        /// 按诊室ID查诊室，没有时返回 null
        /// </summary>
        public Room GetByRoomId(string roomId)
        {
            return DbHelper.Query("select roomid, roomname, roomnameen, roomintroduction, ledroomno from room where roomid = @roomId",
                r => new Room
                {
                    RoomID = r["roomid"] as string,
                    RoomName = r["roomname"] as string,
                    RoomNameEn = r["roomnameen"] as string,
                    RoomIntroduction = r["roomintroduction"] as string,
                    LEDRoomNo = r["ledroomno"] as string
                }, ("roomId", roomId)).FirstOrDefault();
        }
    }
}
