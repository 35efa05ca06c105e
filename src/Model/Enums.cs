/*
 * Declares the call enums. None sets explicit values, so each member takes its position starting
 * from 0. Casts between these enums and stored integers such as StateID and RoomStatus rely on
 * that member order.
 */
namespace NORTATRO.HWG.Model
{
    /// <summary>
    /// 呼叫操作类型
    /// </summary>
    public enum OperationType
    {
        SETCALL,
        SETALERT,
        SETSTOPROOM,
        SETPATIENTCALLQUESTION,
        SetCALLINFORMATION,
        setWaitTimeandDelayReason
    }

    /// <summary>
    /// 终端显示的视图类型
    /// </summary>
    public enum HWGWorkViewType
    {
        none,
        RoomCall,
        QueueType,
        PharmacyCall,
        SurgeryDocTerminal
    }

    /// <summary>
    /// 队列状态
    /// </summary>
    public enum HQueueStatus
    {
        Arrived,
        Appointment,
        Call
    }

    /// <summary>
    /// 诊室显示状态
    /// </summary>
    public enum ProcessState
    {
        CallPati,
        StopRoom,
        HidePati
    }
}
