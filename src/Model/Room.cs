/*
 * Holds a room row as RoomDAL reads it: RoomID, RoomName, RoomNameEn, RoomIntroduction and
 * LEDRoomNo.
 */
namespace NORTATRO.HWG.Model
{
    /// <summary>
    /// 诊室（呼叫诊室）
    /// </summary>
    public class Room
    {
        public string RoomID { get; set; }
        public string RoomName { get; set; }
        public string RoomNameEn { get; set; }
        public string RoomIntroduction { get; set; }
        public string LEDRoomNo { get; set; }
    }
}
