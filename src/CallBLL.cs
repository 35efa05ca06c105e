/*
 * Builds and sends call commands for clinic, pharmacy and surgery waiting rooms. Call and PreCall
 * look up the terminals linked to a call room, build a JSON or text payload for each terminal, and
 * return the commands as CallOrderJson lists. RemindCall builds voice reminder commands and sends
 * them itself through ProcessCall. Terminals come from TerminalDAL plus the media web service held
 * in ser, which reports whether each device is paired with another screen; payloads come from
 * GetRoomCallInfo or GetSurgeryCallInfo, which read queue, room, doctor and schedule data and fill
 * text from Config templates. ProcessCall orders a command list and sends it over CallSocket or
 * through the web service on a background task, while HwgSendExchangeQueueType keeps a static,
 * lock-guarded set of pending sends that one task at a time drains.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Linq.Expressions;
using NORTATRO.HWG.Model;
using NORTATRO.HWG.Server.Common;
using NORTATRO.HWG.Server.DAL;
using System.Web.Script.Serialization;
using NORTATRO.HWG.Server.CallInterface.CallInterfaceHelpModel;
using System.Net.Sockets;
using NORTATRO.HWG.Server.CallInterface.WebReference;
using NORTATRO.HWG.Model.Exchange;
using NORTATRO.HWG.Model.Call;
using NORTATRO.HWG.Server.CallInterface.Netmq;
using NORTATRO.HWG.Model.CallSocket;

namespace NORTATRO.HWG.Server.CallInterface
{
    /// <summary>
    /// Each instance holds its own web service client, while the pending-send dictionary and its
    /// flag are static and shared by all instances.
    /// </summary>
    public class CallBLL
    {
        /// <summary>
        /// Used for every pairing lookup and for both web service send paths; the constructor
        /// configures it before any method can reach it.
        /// </summary>
        private MediaService ser = new MediaService();//安卓webservice接口
          
        /// <summary>
        /// 构造函数
        /// </summary>
        public CallBLL()
        {           
            // The security header and endpoint must be set here because every terminal lookup and
            // the web service sends go through ser; the URL is read from configuration on each
            // construction.
            ser.SecurityHeaderValue = new SecurityHeader();
            ser.SecurityHeaderValue.UserID = "YOUR_USER_ID";
            ser.SecurityHeaderValue.Password = "YOUR_PASSWORD";
            ser.Url = Config.MediaServiceURL();
        }
      
        #region 呼叫调用
        /// <summary>
        /// 开始呼叫
        /// </summary>
        /// <param name="queue"></param>
        /// <param name="opType"></param>
        /// <param name="IsOpenRoom"></param>
        /// <returns>返回呼叫指令集，用于发送呼叫指令时记录状态</returns>
        public List<CallOrderJson> Call(Queue queue, OperationType opType, bool IsOpenRoom)
        {
            // Commands are only collected here and never sent by Call, so the caller must pass the
            // list on (for example to ProcessCall) and can record their status from it.
            List<CallOrderJson> com = new List<CallOrderJson>();
            // ipType is the last argument of every command this method builds: 2 for SETCALL and 1
            // for any other operation. PreCall and RemindCall pass 3 in that place.
            int ipType = (opType == OperationType.SETCALL) ? 2 : 1;
            try
            {              
                CallTerminal callterm = new CallTerminal();
                // Surgery departments use the overload that filters devices by DeviceCode ("1,3"
                // for calls); other departments take every device in the room.
                if (Config.SurgerySetup(queue.DepartmentID))
                {
                    callterm = GetCallTerminal(queue.CallRoomID, queue.DepartmentID, true);
                }
                else
                {
                    callterm = GetCallTerminal(queue.CallRoomID);//根据呼叫诊室查找对应呼叫终端
                }
                
                //呼叫从屏与专属app终端均不存在
                if (callterm.RoomTerminals.Count() == 0 && callterm.GeneralTerminals.Count() == 0)
                {
                    //确保仅led触发呼叫时，也能记录呼叫日志
                    RoomDAL roomDal = new RoomDAL();
                    Room roomInfo = roomDal.GetByCallRoomId(queue.CallRoomID);
                    CallInterfaceHelpModel.CallQueueInfo callQueueInfo = GetRoomCallInfo(queue, opType, IsOpenRoom);
                    CallToLEDEngine callLed = new CallToLEDEngine();
                    if (Config.IsCallLEDEngine() == 1)
                    {
                        callLed.DoCallLedDurg(roomInfo, callQueueInfo, true);
                    }
                    return com;
                }
                //根据呼叫诊室查找诊室信息
                RoomDAL roomdal = new RoomDAL();
                Room room1 = roomdal.GetByCallRoomId(queue.CallRoomID);
                // RoomName is copied onto the queue before any payload is built because
                // GetRoomCallInfo and GetSurgeryCallInfo pass queue.RoomName into the
                // Config.CallWord templates.
                queue.RoomName = room1.RoomName;
                
                string QueueInfo = string.Empty;
                // Created empty so the branches below can read callQueue even when the surgery
                // path fills only QueueInfo.
                CallInterfaceHelpModel.CallQueueInfo callQueue = new CallInterfaceHelpModel.CallQueueInfo();

                if (Config.SurgerySetup(queue.DepartmentID))
                {
                    SurgeryModel Surgery = GetSurgeryCallInfo(queue, opType, IsOpenRoom);
                    // Surgery screens receive the schedule model as JSON in place of the room call
                    // model.
                    QueueInfo = new JavaScriptSerializer().Serialize(Surgery);
                }
                else
                {
                    callQueue = GetRoomCallInfo(queue, opType, IsOpenRoom);
                    // The room name taken here from the call-room record replaces the name
                    // GetRoomCallInfo found through GetByRoomId.
                    callQueue.RoomInfo = room1.RoomIntroduction;
                    callQueue.RoomId = room1.RoomID;
                    callQueue.RoomName = room1.RoomName;
                    //呼叫从屏终端处理
                    if (callterm.GeneralTerminals.Count() > 0)
                    {
                        // When at least one general screen is linked, the DeviceId of every room
                        // terminal goes into toDevices of the payload; with no general screen the
                        // list stays as constructed.
                        for (int i = 0; i < callterm.RoomTerminals.Count(); i++)
                        {
                            callQueue.toDevices.Add(callterm.RoomTerminals[i].DeviceId);
                        }
                    }
                    // An empty list is replaced by null so the serialised JSON carries null in
                    // place of an empty array.
                    if (callQueue.toDevices.Count() == 0)
                    {
                        callQueue.toDevices = null;
                    }
                    
                    // QueueInfo is serialised at this point with the patient and toDevices still
                    // set; commands built from this string keep it even if callQueue is changed
                    // and serialised again later.
                    QueueInfo = new JavaScriptSerializer().Serialize(callQueue);
                }
               

                //药房叫号和综合呼叫做出区别。20150325
                //针对药房优化，修改呼叫指令生成方式
                if (queue.QueueOrderType == "E")//药房
                {
                    //房间呼叫信息
                    int IsrmCall = Config.IsRoomCall(queue.DepartmentID);
                    // Both room-call values are also used for the general screen commands in this
                    // branch, and each is sent as a string.
                    int rmCallCount= Config.RoomCallCount(queue.DepartmentID);
                    foreach (Terminal term in callterm.RoomTerminals)
                    {
                        // Every room terminal, whatever its DeviceCode, gets the full JSON under
                        // the PharmacyCall view type.
                        com.Add(new CallOrderJson(term.DeviceId, ((int)HWGWorkViewType.PharmacyCall).ToString(), "1", IsrmCall.ToString(), rmCallCount.ToString(), QueueInfo, room1.LEDRoomNo, ipType));
                    }
                    //综合呼叫信息
                    if (callterm.GeneralTerminals.Count() > 0)
                    {
                        // The general screens get CallContent text with the patient name cleared.
                        // The room screens above already got QueueInfo, which was serialised with
                        // the name still in it. Operations other than a call carry no patient.
                        if (callQueue.CallPati != null)
                            callQueue.CallPati.PatiName = "";//综合呼叫不呼叫病人姓名
                        QueueInfo = new JavaScriptSerializer().Serialize(callQueue);
                        foreach (Terminal term in callterm.GeneralTerminals)
                        {
                            // General screens receive callQueue.CallContent as their content with
                            // view type none, not a JSON payload.
                            com.Add(new CallOrderJson(term.DeviceId, ((int)HWGWorkViewType.none).ToString(), "1", IsrmCall.ToString(), rmCallCount.ToString(), callQueue.CallContent, room1.LEDRoomNo, ipType));
                        }
                    }

                    // The LED engine receives callQueue in its current state, so when general
                    // screens exist and a patient is set it sees PatiName already cleared.
                    CallToLEDEngine callLed = new CallToLEDEngine();
                    if (Config.IsCallLEDEngine() == 1)
                    {
                        callLed.DoCallLedDurg(room1, callQueue,true);
                    }
                }
                else//非药房
                {
                    // Non-pharmacy calls use the comprehensive-call settings for the general
                    // screen and DeviceCode "2" commands, and the room-call settings for
                    // DeviceCode "1" terminals further down.
                    int isrmCall = Config.IsComprehensiveCall(queue.DepartmentID);
                    int rmCallCount = Config.ComprehensiveCallCount(queue.DepartmentID);
                    //综合呼叫信息
                    if (callterm.GeneralTerminals.Count() > 0)
                    {
                        string viewType = string.Empty;
                        if (Config.SurgerySetup(queue.DepartmentID))
                        {
                            viewType = ((int)HWGWorkViewType.SurgeryDocTerminal).ToString();
                        }
                        else
                        {
                            // The device code of the first linked general screen picks the view
                            // type for the whole command: "1" gives RoomCall and anything else
                            // gives QueueType. Only GeneralTerminals[0] is sent a command, even
                            // when more are linked.
                            if (callterm.GeneralTerminals[0].DeviceCode == "1")
                            {
                                viewType = ((int)HWGWorkViewType.RoomCall).ToString();
                            }
                            else
                            {
                                viewType = ((int)HWGWorkViewType.QueueType).ToString();
                            }
                        }
                        // This single general screen command carries the QueueInfo serialised
                        // above, toDevices included.
                        com.Add(new CallOrderJson(callterm.GeneralTerminals[0].DeviceId, viewType, "1", isrmCall.ToString(), rmCallCount.ToString(), QueueInfo, room1.LEDRoomNo, ipType));
                    }
                    //从屏关联综呼终端：当前的terminal2实际为呼叫从屏，text字段为从屏关联的综合呼终端ID使用时根据从屏ID查询text字段则为综呼终端ID  ADD 8.6.5
                    else
                    {
                        // Without a linked general screen, room terminals with DeviceCode "2" take
                        // the comprehensive role; each gets the JSON payload as QueueType, or
                        // SurgeryDocTerminal in surgery departments.
                        if (callterm.RoomTerminals.Where(a => a.DeviceCode == "2").ToList().Count() > 0)
                        {
                            foreach (Terminal term in callterm.RoomTerminals.Where(a => a.DeviceCode == "2").ToList())
                            {
                                com.Add(new CallOrderJson(term.DeviceId,
                                    (Config.SurgerySetup(queue.DepartmentID)) ? ((int)HWGWorkViewType.SurgeryDocTerminal).ToString() : ((int)HWGWorkViewType.QueueType).ToString(),
                                    "1", isrmCall.ToString(), rmCallCount.ToString(), QueueInfo, room1.LEDRoomNo, ipType));
                            }
                        }
                    }

                    // toDevices is cleared before the second serialisation, so the alarm, nurse
                    // station and monitor screens never get the screen list. Surgery departments
                    // keep the schedule JSON for their SurgeryDocTerminal screens.
                    callQueue.toDevices = null;
                    //呼叫报警终端、护士站、监控屏传输信息             
                    if (!Config.SurgerySetup(queue.DepartmentID))
                        QueueInfo = new JavaScriptSerializer().Serialize(callQueue);
                    // Terminals with DeviceCode "1" get the RoomCall view (SurgeryDocTerminal in
                    // surgery departments) with the room-call settings, added after the general
                    // and "2" commands.
                    if (callterm.RoomTerminals.Where(a => a.DeviceCode == "1").ToList().Count() > 0)
                    {
                        int rmCall = Config.IsRoomCall(queue.DepartmentID);
                        int rmCallNum = Config.RoomCallCount(queue.DepartmentID);
                        foreach (Terminal term in callterm.RoomTerminals.Where(a => a.DeviceCode == "1").ToList())
                        {
                            com.Add(new CallOrderJson(term.DeviceId,
                                (Config.SurgerySetup(queue.DepartmentID)) ? ((int)HWGWorkViewType.SurgeryDocTerminal).ToString() : ((int)HWGWorkViewType.RoomCall).ToString(),
                                "1", rmCall.ToString(), rmCallNum.ToString(), QueueInfo, room1.LEDRoomNo, ipType));
                        }
                    }
                }
                // Example: a non-surgery room with one general screen and two room terminals coded
                // "1" and "2" yields the general screen command plus one RoomCall command for the
                // "1" terminal; the "2" terminal gets nothing because the else branch is skipped.
                return com;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 呼叫预叫
        /// </summary>
        /// <param name="queue"></param>
        /// <returns></returns>
        public List<CallOrderJson> PreCall(Queue queue)
        {
            // Like Call, PreCall only returns its commands and sends nothing itself.
            List<CallOrderJson> com = new List<CallOrderJson>();
            try
            {
                CallTerminal callterm = new CallTerminal();
                if (Config.SurgerySetup(queue.DepartmentID))
                {
                    // IsCall false selects devices coded "2" or "3" for surgery pre-calls.
                    callterm = GetCallTerminal(queue.CallRoomID, queue.DepartmentID, false);
                }
                else
                {
                    callterm = GetCallTerminal(queue.CallRoomID);//根据呼叫诊室查找对应呼叫终端
                }
                // Unlike Call, a room with no terminals produces no LED output here; the empty
                // list is returned.
                if (callterm.RoomTerminals.Count() == 0 && callterm.GeneralTerminals.Count() == 0)
                {
                    return com;
                }
                RoomDAL roomdal = new RoomDAL();
                Room room = roomdal.GetByCallRoomId(queue.CallRoomID);
                //综合预叫Pad文件大全播报
                if (Config.IsComprehensivePreCall(queue.DepartmentID) == 1)
                {
                    string QueueInfo = string.Empty;
                    CallInterfaceHelpModel.CallQueueInfo callQueue = new CallInterfaceHelpModel.CallQueueInfo();
                    if (Config.SurgerySetup(queue.DepartmentID))
                    {
                        // SETALERT with IsOpenRoom true makes the payload use the pre-call
                        // templates and, on the room path, keep the called patient.
                        SurgeryModel Surgery = GetSurgeryCallInfo(queue, OperationType.SETALERT, true);
                        QueueInfo = new JavaScriptSerializer().Serialize(Surgery);
                    }
                    else
                    {
                        callQueue = GetRoomCallInfo(queue, OperationType.SETALERT, true);
                        callQueue.RoomInfo = room.RoomIntroduction;
                        QueueInfo = new JavaScriptSerializer().Serialize(callQueue);
                    }
                    //综合预叫 文件大全播报（data参数）
                    foreach (Terminal term in callterm.RoomTerminals.Where(a => a.DeviceCode == "2").ToList())
                    {
                        // Every pre-call command uses "1" for its three settings fields and 3 as
                        // its last argument, in place of the department counts that Call sends.
                        com.Add(new CallOrderJson(term.DeviceId, Config.SurgerySetup(queue.DepartmentID) ? ((int)HWGWorkViewType.SurgeryDocTerminal).ToString() : ((int)HWGWorkViewType.QueueType).ToString(), "1", "1", "1", QueueInfo, room.LEDRoomNo, 3));
                    }
                   //综合预叫 文字播报（callcontent参数）
                    foreach (Terminal term in callterm.GeneralTerminals)
                    {
                        com.Add(new CallOrderJson(term.DeviceId, ((int)HWGWorkViewType.none).ToString(), "1", "1", "1", callQueue.CallContent, room.LEDRoomNo, 3));
                    }
                }
                //诊室预叫
                if (Config.IsRoomPreCall(queue.DepartmentID) == 1)
                {   
                    // The room pre-call text is built straight from the PreCallWord template with
                    // the queue's own fields, not through GetRoomCallInfo, so surgery and
                    // non-surgery departments get the same text.
                    string roomContent = Config.CallWord(Config.PreCallWord(queue.DepartmentID), queue.PatiInfoName, queue.RoomName, queue.DoctorName, queue.PrintQueueNO,queue.RsrctypeID);
                    //生成的内容直接播放
                    foreach (Terminal term in callterm.RoomTerminals.Where(a => a.DeviceCode == "1").ToList())
                    {
                        // Room terminals coded "1" and every general screen receive this text as
                        // it is, with view type none.
                        com.Add(new CallOrderJson(term.DeviceId, ((int)HWGWorkViewType.none).ToString(), "1", "1", "1", roomContent, room.LEDRoomNo, 3));
                    }
                    foreach (Terminal term in callterm.GeneralTerminals)
                    {
                        com.Add(new CallOrderJson(term.DeviceId, ((int)HWGWorkViewType.none).ToString(), "1", "1", "1", roomContent, room.LEDRoomNo, 3));
                    }
                }
                return com;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Builds voice reminder commands for either a nurse's departments or one call room, then
        /// sends them through ProcessCall; nothing is returned to the caller.
        /// </summary>
        public void RemindCall(VoicePlaybackModel voicePlaybackModel)//语音消息通知消息（语音消息促患）
        {
            try
            {
                List<Terminal> terminals = new List<Terminal>();
                //发送呼叫
                List<CallOrderJson> com = new List<CallOrderJson>();
                // IsNurseCall 1 fans out over every department linked to the nurse; any other
                // value uses the terminals of one call room.
                if (voicePlaybackModel.IsNurseCall == 1)
                {
                    MNurseDAL mnurseDal = new MNurseDAL();
                    List<MNurse> mNurses = mnurseDal.GetByNurseId(voicePlaybackModel.CallNurseID);//根据nurseID查看科室列表
                    //循环科室列表，拿到呼叫终端
                    foreach (MNurse mnurse in mNurses)
                    {
                        // terminals is reused for each department, so it is cleared first, while
                        // com gathers commands across all departments.
                        terminals.Clear();
                        // GetCallTerminalByDeptID puts the paired screen in place of a paired
                        // device and does not de-duplicate, so one screen shared by several
                        // devices can appear more than once.
                        terminals.AddRange(GetCallTerminalByDeptID(mnurse.DeptID));
                        if (terminals.Count() > 0)
                        {
                            if (Config.VoicePlay5(mnurse.DeptID) == 1)//综合预叫语音关联续呼，一诊一综语音只播放一次
                            {
                                int ispreCall = Config.ComprehensivePreCallCount(mnurse.DeptID);
                                // Only terminals coded "2" get the comprehensive reminder, and a
                                // device already in com, from this or an earlier department, is
                                // skipped so its voice plays once. Example: devices A and B both
                                // paired to screen S coded "2" list S twice, but only the first S
                                // adds a command.
                                foreach (Terminal term in terminals.Where(a => a.DeviceCode == "2").ToList())
                                {
                                    if (com.Count() > 0)//判断已添加终端是否含本次同一终端
                                    {
                                        if (com.Where(s => s.CallJson1 == term.DeviceId).Count() > 0)
                                        {
                                            continue;
                                        }
                                        com.Add(new CallOrderJson(term.DeviceId, ((int)HWGWorkViewType.none).ToString(), "1", "1", ispreCall.ToString(), voicePlaybackModel.CallStr, "1", 3));
                                    }
                                    else
                                    {
                                        com.Add(new CallOrderJson(term.DeviceId, ((int)HWGWorkViewType.none).ToString(), "1", "1", ispreCall.ToString(), voicePlaybackModel.CallStr, "1", 3));
                                    }
                                }
                            }
                            if (Config.VoicePlay6(mnurse.DeptID) == 1)//诊室预叫,一诊一综语音会播放两次
                            {
                                int rmpreCall = Config.RoomPreCallCount(mnurse.DeptID);
                                // Terminals coded "1" are not checked against com, so a device
                                // listed twice here gets two commands.
                                foreach (Terminal term in terminals.Where(a => a.DeviceCode == "1").ToList())
                                {
                                    com.Add(new CallOrderJson(term.DeviceId, ((int)HWGWorkViewType.none).ToString(), "1", "1", rmpreCall.ToString(), voicePlaybackModel.CallStr, "1", 3));
                                }
                            }
                        }

                    }
                }
                else
                {
                    //获取语音促患终端集合
                    terminals.AddRange(GetRemindCallTerminal(voicePlaybackModel.CallRoomID));
                    // GetRemindCallTerminal adds each DeviceId at most once, so this branch has no
                    // com check.
                    if (terminals.Count() > 0)
                    {
                        // The single-room path reads VoicePlay7 and VoicePlay8 with CallDepID,
                        // while the nurse path reads VoicePlay5 and VoicePlay6 per department;
                        // both take their counts from the same pre-call settings.
                        if (Config.VoicePlay7(voicePlaybackModel.CallDepID) == 1)//综合预叫语音关联续呼，一诊一综语音只播放一次
                        {
                            int ispreCall = Config.ComprehensivePreCallCount(voicePlaybackModel.CallDepID);
                            foreach (Terminal term in terminals.Where(a => a.DeviceCode == "2").ToList())
                            {
                                com.Add(new CallOrderJson(term.DeviceId, ((int)HWGWorkViewType.none).ToString(), "1", "1", ispreCall.ToString(), voicePlaybackModel.CallStr, "1", 3));
                            }
                        }
                        if (Config.VoicePlay8(voicePlaybackModel.CallDepID) == 1)//诊室预叫
                        {
                            int rmpreCall = Config.RoomPreCallCount(voicePlaybackModel.CallDepID);
                            foreach (Terminal term in terminals.Where(a => a.DeviceCode == "1").ToList())
                            {
                                com.Add(new CallOrderJson(term.DeviceId, ((int)HWGWorkViewType.none).ToString(), "1", "1", rmpreCall.ToString(), voicePlaybackModel.CallStr, "1", 3));
                            }
                        }
                    }
                }

                // ProcessCall runs even when com is empty; the new mechanism then sends nothing,
                // and the older one starts a task that finds the list already empty.
                ProcessCall(com);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 获取呼叫终端集合
        /// </summary>
        /// <param name="RoomId"></param>
        /// <returns></returns>
        private CallTerminal GetCallTerminal(string RoomId)
        {
            try
            {
                // Every device in the room goes into RoomTerminals whether or not it is paired;
                // one web service call per device decides which general screens are added.
                CallTerminal callterm = new CallTerminal();
                TerminalDAL termdal = new TerminalDAL();
                foreach (Terminal term in termdal.GetTerminalByRoomID(RoomId))
                {
                    callterm.RoomTerminals.Add(term);

                    // The web service says whether this device is paired with another one. If the
                    // paired ID differs from this device, that device is a linked general screen
                    // and goes into GeneralTerminals. A device paired with itself is left out.
                    var result = JsonHelper.DeserializeObject<ResponseModel>(ser.FindSyncMedicalPlayersByDeviceId(term.DeviceId));
                    // First is read as the pairing flag and Second as the paired device ID;
                    // Convert.ToBoolean throws if First holds a value it cannot convert, and the
                    // catch rethrows it to the caller.
                    if (Convert.ToBoolean(result.First))
                    {
                        if (result.Second.ToString() != term.DeviceId)
                        {
                            // A paired ID with no terminal record is left out, as later code reads
                            // GeneralTerminals by DeviceCode and DeviceId.
                            Terminal linked = termdal.GetTerminalByDeviceID(result.Second.ToString());
                            if (linked != null) callterm.GeneralTerminals.Add(linked);
                        }
                    }
                }
                // Two room devices paired to the same screen add that screen twice; the pharmacy
                // branch of Call then sends it the text twice, while the non-pharmacy branch uses
                // only index 0.
                return callterm;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 查找需要呼叫的终端集合
        /// </summary>
        /// <param name="RoomId"></param>
        /// <param name="DepID"></param>
        /// <returns></returns>
        private CallTerminal GetCallTerminal(string RoomId, string DepID, bool IsCall)
        {
            try
            {
                // The filter goes to the DAL as one comma-separated string: "1,3" for calls and
                // "2,3" for pre-calls.
                string DeviceCode = string.Empty;
                if (IsCall)
                    DeviceCode = "1,3";
                else
                    DeviceCode = "2,3";

                CallTerminal callterm = new CallTerminal();
                TerminalDAL termdal = new TerminalDAL();
                foreach (Terminal term in termdal.GetTerminalByRoomID(RoomId, DeviceCode))
                {
                    // Apart from the DeviceCode filter this works like the single-argument
                    // overload: every matching device is a room terminal, and paired IDs that
                    // differ from it become general screens.
                    callterm.RoomTerminals.Add(term);

                    var result = JsonHelper.DeserializeObject<ResponseModel>(ser.FindSyncMedicalPlayersByDeviceId(term.DeviceId));
                    if (Convert.ToBoolean(result.First))
                    {
                        if (result.Second.ToString() != term.DeviceId)
                        {
                            // A paired ID with no terminal record is left out.
                            Terminal linked = termdal.GetTerminalByDeviceID(result.Second.ToString());
                            if (linked != null) callterm.GeneralTerminals.Add(linked);
                        }
                    }
                }
                return callterm;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private List<Terminal> GetRemindCallTerminal(string RoomId)
        {
            try
            {
                // Unlike GetCallTerminal this returns one flat list, in which a paired device is
                // replaced by its partner and an unpaired one stands for itself.
                List<Terminal> terminal = new List<Terminal>();
                TerminalDAL termdal = new TerminalDAL();
                foreach (Terminal term in termdal.GetTerminalByRoomID(RoomId))
                {
                    var response = JsonHelper.DeserializeObject<ResponseModel>(ser.FindSyncMedicalPlayersByDeviceId(term.DeviceId));
                    if (Convert.ToBoolean(response.First))
                    {
                        //去重
                        if (terminal.Where(a => a.DeviceId == response.Second.ToString()).ToList().Count() == 0)
                        {
                            // A paired ID with no terminal record is left out.
                            Terminal linked = termdal.GetTerminalByDeviceID(response.Second.ToString());
                            if (linked != null) terminal.Add(linked);
                        }
                    }
                    else
                    {
                        if (terminal.Where(a => a.DeviceId == term.DeviceId).ToList().Count() == 0)
                        {
                            // The device's own record is looked up again by DeviceId instead of
                            // reusing term.
                            terminal.Add(termdal.GetTerminalByDeviceID(term.DeviceId));
                        }
                    }
                }
                return terminal;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 获取呼叫终端集合
        /// </summary>
        /// <param name="DeptID"></param>
        /// <returns></returns>
        private List<Terminal> GetCallTerminalByDeptID(string DeptID)
        {
            try
            {
                // Gives one entry per department device with no de-duplication: paired devices
                // contribute their partner and unpaired ones themselves, in the order the DAL
                // returns them.
                List<Terminal> Terminals = new List<Terminal>();
                TerminalDAL termdal = new TerminalDAL();
                foreach (Terminal term in termdal.GetTerminalByDeptID(DeptID))
                {
                    var result = JsonHelper.DeserializeObject<ResponseModel>(ser.FindSyncMedicalPlayersByDeviceId(term.DeviceId));
                    if (Convert.ToBoolean(result.First))
                    {
                        // The partner is added here even when its ID equals the device's own, so a
                        // device paired with itself is included, unlike in GetCallTerminal.
                        Terminal linked = termdal.GetTerminalByDeviceID(result.Second.ToString());
                        if (linked != null) Terminals.Add(linked);
                    }
                    else
                    {
                        Terminal ownTerminal = termdal.GetTerminalByDeviceID(term.DeviceId);
                        // Paired and unpaired devices are added only if a terminal record exists
                        // for them.
                        if (ownTerminal != null)
                        {
                            Terminals.Add(ownTerminal);
                        }

                    }
                }
                return Terminals;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 手术麻醉多类型呼叫使用
        /// </summary>
        /// <param name="queue"></param>
        /// <param name="IsOpenRoom"></param>
        /// <returns></returns>
        private SurgeryModel GetSurgeryCallInfo(Queue queue, OperationType opType, bool IsOpenRoom)
        {
            // Fields are copied one to one from the schedule row found by the queue's
            // SerialNumber; when no row is found, only roomId, docId and the call text or state
            // are set.
            SurgeryModel callQueue = new SurgeryModel();

            /*新增sqlserver中获取手术排班信息*/
            OperationScheduleDAL scheduleDal = new OperationScheduleDAL();
            OperationSchedule op = scheduleDal.GetPatiBySerialNumber(queue.SerialNumber);
            if (op != null)
            {
                callQueue.oproom = op.OperationRoom;
                callQueue.dept = op.Department;
                callQueue.bed = op.Bed;
                callQueue.name = op.PatientName;
                callQueue.sex = op.Gender;
                callQueue.operation = op.OperationName;
                //最多4名医生
                callQueue.operationdoc = op.Operator;
                callQueue.ops1 = op.Ops1;
                callQueue.ops2 = op.Ops2;
                callQueue.ops3 = op.Ops3;
                callQueue.ops4 = op.Ops4;

                callQueue.anestor = op.Anesthesiologist;
                callQueue.xs_nurse = op.ScrubNurse;
                callQueue.xh_nurse = op.CirculatingNurse;
                callQueue.status = op.Status;

                callQueue.platform = op.Platform;
                callQueue.mainknifedoctor1 = op.MainknifeDoctor1;
                callQueue.mainknifedoctor2 = op.MainknifeDoctor2;
                callQueue.age = op.Age;
                callQueue.deptId = op.DepartmentID;
                callQueue.rowcolor = op.RowColor;
            }

                // Room and doctor IDs always come from the queue, whether or not a schedule row
                // exists.
                callQueue.roomId = queue.CallRoomID;
                callQueue.docId = queue.CallDoctorID;
                // SETCALL and SETALERT get call text from the surgery call or pre-call template;
                // every other operation leaves callContent unset and may set callState instead.
                if (opType == OperationType.SETCALL)//呼叫
                {                   
                    //显示呼叫内容
                    callQueue.callContent = Config.CallWord(Config.SurgeryCallWord(queue.DepartmentID),
                        queue.PatiInfoName, queue.RoomName, queue.DoctorName, queue.PrintQueueNO, queue.RsrctypeID);
                }
                else if (opType == OperationType.SETALERT)
                {
                    //显示呼叫内容
                    callQueue.callContent = Config.CallWord(Config.SurgeryPreCallWord(queue.DepartmentID),
                        queue.PatiInfoName, queue.RoomName, queue.DoctorName, queue.PrintQueueNO, queue.RsrctypeID);
                }
                else//其他无内容的呼叫操作
                {
                    #region
                    // Stop-room, patient-question and call-information operations always hide the
                    // patient; any other operation hides it only when IsOpenRoom is false.
                    // Example: another operation with IsOpenRoom true leaves callState at its
                    // default.
                    switch (opType)
                    {
                        case OperationType.SETSTOPROOM:
                        case OperationType.SETPATIENTCALLQUESTION:
                        case OperationType.SetCALLINFORMATION:
                            callQueue.callState = (int)ProcessState.HidePati;
                            break;
                        default:
                            if (!IsOpenRoom)
                                callQueue.callState = (int)ProcessState.HidePati;
                            break;
                    }
                    #endregion
                }
                return callQueue;
        }

        /// <summary>
        /// 根据队列生成相应json模型
        /// </summary>
        /// <param name="queue"></param>
        /// <returns></returns>
        private CallInterfaceHelpModel.CallQueueInfo GetRoomCallInfo(Queue queue, OperationType opType, bool IsOpenRoom)
        {
            try
            {
            // Builds the room call model in stages: common room and doctor fields first, then call
            // text, the called patient and the next patient, depending on opType.
            CallInterfaceHelpModel.CallQueueInfo callQueue = new CallInterfaceHelpModel.CallQueueInfo();
            RoomDAL roomdal = new RoomDAL();

            #region 公共信息
            callQueue.RoomName = queue.RoomName;
            // SetCALLINFORMATION always hides the patient; otherwise an open room shows the call
            // state and a closed room shows the stop state.
            if (opType == OperationType.SetCALLINFORMATION)
            {
                callQueue.RoomStatus = (int)ProcessState.HidePati;
                Log.Debug("入参RoomStatus为：" + callQueue.RoomStatus.ToString());
            }
            else
            {
                callQueue.RoomStatus = IsOpenRoom ? (int)ProcessState.CallPati : (int)ProcessState.StopRoom;//判断是否需要显示停诊信息
            }
            //根据医生id关联排班表查询医生科室等信息
                EmployeeDal emdal = new EmployeeDal();
                // Duty info is looked up by the calling doctor and department; when nothing is
                // found, the doctor and department fields keep their defaults.
                var roomDutyInfo = emdal.GetDepListBId(queue.CallDoctorID, queue.DepartmentID);
            //根据呼叫诊室id查询诊室信息
                Room room = roomdal.GetByRoomId(queue.CallRoomID);
                if (roomDutyInfo != null)
                {
                    callQueue.DeptId = roomDutyInfo.DepartmentID;
                    callQueue.DocId = roomDutyInfo.DoctorID;
                    callQueue.deptName = roomDutyInfo.DepartmentName;
                    callQueue.deptNameEn = roomDutyInfo.DepartmentNameEn;
                    callQueue.DoctorId = roomDutyInfo.DoctorID;//20150625
                    callQueue.DoctorName = roomDutyInfo.DoctorName;//20150625
                    callQueue.DoctorNameEn = roomDutyInfo.DoctorNameEn;//20150625
                    callQueue.DocName = roomDutyInfo.DoctorName;
                    callQueue.DocNameEn = roomDutyInfo.DoctorNameEn;
                    callQueue.DocTitle = roomDutyInfo.DoctorTitle;
                    callQueue.DocTitleEn = roomDutyInfo.DoctorTitleEn;
                    callQueue.DocProfile = roomDutyInfo.DoctorIntroduction;
                    // DocImage is a fixed path: the configured image server URL, then
                    // /opt/resources/doctor/, then the calling doctor ID and .png.
                    callQueue.DocImage = Config.ImageServerURL() + "/opt/resources/doctor/" + queue.CallDoctorID + ".png";
                }

                if (room != null)
                {
                    callQueue.RoomName = room.RoomName;
                    callQueue.RoomNameEn = room.RoomNameEn;
                }
            #endregion

                // Waiting-time and patient-question operations carry only room and doctor data,
                // plus stopTips for the question, with no call text and no next patient.
                if (opType == OperationType.setWaitTimeandDelayReason || opType == OperationType.SETPATIENTCALLQUESTION)
                {    
                    if (opType == OperationType.SETPATIENTCALLQUESTION)
                    {
                        callQueue.stopTips = queue.Note;
                    }
                }
                else
                {
                    #region 呼叫播报模式为直接读出content内容
                    //呼叫时才设置 呼叫续呼标记
                    callQueue.CallWithNext = Config.IsRemindNext(queue.DepartmentID) == 1;

                    //匿名处理姓名
                    callQueue.HideName = Config.IsHideName(queue.DepartmentID);

                    //显示呼叫内容（呼叫屏、护士站、报警器直接读出来）
                    if (opType == OperationType.SETCALL)//呼叫
                    {
                        if (Config.SurgerySetup(queue.DepartmentID))
                        {
                            callQueue.CallContent = Config.CallWord(Config.SurgeryCallWord(queue.DepartmentID),
                                queue.PatiInfoName, queue.RoomName, callQueue.DocName, queue.PrintQueueNO, queue.RsrctypeID);
                        }
                        else
                        {
                            //向呼叫从屏、LED输出内容
                            if (queue.QueueOrderType == "A")
                            {
                                callQueue.CallContent = Config.CallWord(Config.OutpatientCallWord(queue.DepartmentID),
                                    queue.PatiInfoName, queue.RoomName, callQueue.DocName, queue.PrintQueueNO,queue.RsrctypeID);

                                callQueue.CallContentEn = Config.CallWord(Config.OutpatientCallWordEn(queue.DepartmentID),
                                        queue.PatiInfoName, callQueue.RoomNameEn, callQueue.DocName, queue.PrintQueueNO, queue.RsrctypeID);
                            }
                            else if (queue.QueueOrderType == "B")
                            {
                                callQueue.CallContent = Config.CallWord(Config.TechnicalCallWord(queue.DepartmentID),
                                    queue.PatiInfoName, queue.RoomName, callQueue.DocName, queue.PrintQueueNO,queue.RsrctypeID);

                                callQueue.CallContentEn = Config.CallWord(Config.TechnicalCallWordEn(queue.DepartmentID),
                                        queue.PatiInfoName, callQueue.RoomNameEn, callQueue.DocName, queue.PrintQueueNO, queue.RsrctypeID);
                            }
                            else if (queue.QueueOrderType == "E")
                            {
                                callQueue.CallContent = Config.CallWord(Config.PharmacyCallWord(queue.DepartmentID),
                                    queue.PatiInfoName, queue.RoomName, callQueue.DocName, queue.PrintQueueNO,queue.RsrctypeID);

                                callQueue.CallContentEn = Config.CallWord(Config.PharmacyCallWordEn(queue.DepartmentID),
                                        queue.PatiInfoName, callQueue.RoomNameEn, callQueue.DocName, queue.PrintQueueNO, queue.RsrctypeID);
                            }
                        }
                    }
                    else if (opType == OperationType.SETALERT)
                    {
                        // Pre-call text uses queue.DoctorName, whereas the call text above uses
                        // DocName from the duty lookup.
                        if (!Config.SurgerySetup(queue.DepartmentID))
                        {
                            callQueue.CallContent = Config.CallWord(Config.PreCallWord(queue.DepartmentID),
                                queue.PatiInfoName, queue.RoomName, queue.DoctorName, queue.PrintQueueNO, queue.RsrctypeID);
                        }
                        else
                        {
                            callQueue.CallContent = Config.CallWord(Config.SurgeryPreCallWord(queue.DepartmentID),
                                queue.PatiInfoName, queue.RoomName, queue.DoctorName, queue.PrintQueueNO, queue.RsrctypeID);
                        }
                    }
                    #endregion

                    #region 设置播报状态
                    if (opType == OperationType.SETCALL || opType == OperationType.SETALERT)
                    {
                        // SETCALL and SETALERT carry the called patient. For any other operation
                        // CallPati is set to null.
                        callQueue.CallPati.PatiName = queue.PatiInfoName;
                        callQueue.CallPati.PatiQueueNo = queue.PrintQueueNO;
                    }
                    else//其他无内容的呼叫操作
                    {
                     callQueue.CallPati = null;
                    }

                    //查找下一患者信息
                    List<Queue> lstWaitPati = GetQueueList(queue).Where(a => a.StateID == (int)HQueueStatus.Arrived && a.SerialNumber != queue.SerialNumber).ToList();
                    // With room appointments enabled the list is rebuilt from a second
                    // GetQueueList call that also admits Appointment status.
                    if (Config.IsRoomAppointment(queue.DepartmentID) == 1)//诊室包含约号患者
                        lstWaitPati = GetQueueList(queue).Where(a => (a.StateID == (int)HQueueStatus.Arrived ||
                            a.StateID == (int)HQueueStatus.Appointment) && a.SerialNumber != queue.SerialNumber).ToList();
                    // WaitPati is filled from lstWaitPati and NextPati is the first waiting
                    // patient. WaitPati is then cleared so it is left out of the serialised JSON.
                    callQueue.WaitPati = lstWaitPati.Select(a => new Patient { PatiName = a.PatiInfoName, PatiQueueNo = a.PrintQueueNO }).ToList();
                    // Example: waiting patients [P7, P9] in list order give NextPati P7's name and
                    // number; with no waiting patient NextPati keeps its default.
                    if (callQueue.WaitPati != null && callQueue.WaitPati.Count() > 0)
                    {
                        callQueue.NextPati.PatiName = callQueue.WaitPati[0].PatiName;
                        callQueue.NextPati.PatiQueueNo = callQueue.WaitPati[0].PatiQueueNo;
                    }
                    callQueue.WaitPati = null;
                #endregion
                }

                return callQueue; 
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 根据呼叫科室获取队列
        /// </summary>
        /// <param name="queue"></param>
        /// <returns></returns>
        public List<Queue> GetQueueList(Queue queue)
        {
            try
            {
                QueueDAL qdal = new QueueDAL();
                // IsOrdinary 0 marks a regular patient: the room queue is used when RoomID is set,
                // else the doctor's queue, both within the department. Any other value returns the
                // department's temporary-patient queue.
                if (queue.IsOrdinary == 0)//常规患者
                {
                    if (string.IsNullOrEmpty(queue.RoomID))
                        return qdal.GetQueueByDoctorID(queue.DoctorID, queue.DepartmentID);
                    return qdal.GetQueueByRoomID(queue.RoomID, queue.DepartmentID);
                }
                return qdal.GetOrdinaryQueueByDepId(queue.DepartmentID);//临时患者
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        #endregion

        #region Android terminal sending

        /// <summary>
        /// Pending web service sends keyed by their six parameters joined with '$'; only the keys
        /// carry data and the values are empty strings. Being static, it is shared by every
        /// instance and by the drain task.
        /// </summary>
        private static Dictionary<string, string> exchangeQueue = new Dictionary<string, string>();
        /// <summary>
        /// Guards exchangeQueue and isAddTask together, so both are only read or changed while this
        /// lock is held.
        /// </summary>
        private static object exchangeQueueLock = new object();
        /// <summary>
        /// True while no drain task is running, so the next caller should start one.
        /// </summary>
        private static bool isAddTask = true;


        /// <summary>
        /// 
        /// </summary>
        /// <param name="deviceId"></param>
        /// <param name="exchangeQueueType"></param>
        /// <param name="VersionCode"></param>
        /// <param name="iscall"></param>
        /// <param name="CallTimes"></param>
        /// <param name="data"></param>
        public void HwgSendExchangeQueueType(string deviceId, int exchangeQueueType, int VersionCode, int iscall, int CallTimes, string data)
        {
            // Decided under the lock and acted on outside it, so only one caller sees true between
            // resets.
            bool startTask;
            lock (exchangeQueueLock)
            {
                // Example: device D1, type 3, version 1, iscall 1, CallTimes 2 and data "abc" give
                // key D1$3$1$1$2$abc. An identical command still pending is not added again, so it
                // is sent once.
                var key = $"{deviceId}${exchangeQueueType}${VersionCode}${iscall}${CallTimes}${data}";
                if (!exchangeQueue.ContainsKey(key))
                {
                    exchangeQueue.Add(key, "");
                }

                // Only one drain task runs at a time: the first caller starts it and later callers
                // just add keys for it to pick up. The flag, like the dictionary, is only used
                // under exchangeQueueLock.
                startTask = isAddTask;
                isAddTask = false;
            }

            if (startTask)
            {
                // The task sends every key with this instance's ser, including keys added through
                // other instances.
                Task.Factory.StartNew(() =>
                {
                    try
                    {
                        // The loop keeps sending until the dictionary is empty, so keys added
                        // while it runs are sent by the same task. The flag is reset in the same
                        // lock that finds the dictionary empty, so a key added as the loop ends
                        // starts a new task.
                        while (true)
                        {
                            string key;
                            lock (exchangeQueueLock)
                            {
                                if (exchangeQueue.Count == 0) { isAddTask = true; break; }
                                // The chosen key stays in the dictionary while it is being sent,
                                // so an identical command queued meanwhile collapses into it and
                                // is not sent a second time.
                                key = exchangeQueue.First().Key;
                            }
                            // Split yields six parts only when data holds no '$'. Any extra '$'
                            // leaves the tail of data out of fields[5].
                            var fields = key.Split('$');
                            var deviceIdTemp = fields[0];
                            // int.Parse throws on a malformed part; that reaches the outer catch,
                            // which drops every pending key.
                            var exchangeQueueTypeTemp = int.Parse(fields[1]);
                            var VersionCodeTemp = int.Parse(fields[2]);
                            var iscallTemp = int.Parse(fields[3]);
                            var CallTimesTemp = int.Parse(fields[4]);
                            var dataTemp = fields[5];

                            try
                            {
                                // Sends run one at a time on this task, so a slow call delays
                                // every key still pending.
                                ser.SendExchangeQueueType(deviceIdTemp, exchangeQueueTypeTemp, VersionCodeTemp, iscallTemp, CallTimesTemp, dataTemp);
                                Log.Debug("SendExchangeQueueType()推送数据,dataTemp:" + dataTemp);
                            }
                            catch (Exception ex)
                            {
                                // A failed send is logged and only its own key is dropped, so the
                                // commands queued for other devices are still sent.
                                Log.Error("SendExchangeQueueType()推送失败,deviceId:" + deviceIdTemp + ",dataTemp:" + dataTemp + "," + ex.ToString());
                            }
                            lock (exchangeQueueLock)
                            {
                                // The key is removed only after the send returns.
                                exchangeQueue.Remove(key);
                            }

                        }
                    }
                    catch
                    {
                        // Any other failure clears every pending key and lets the next call start
                        // a new drain task.
                        lock (exchangeQueueLock)
                        {
                            exchangeQueue.Clear();
                            isAddTask = true;
                        }
                    }


                });

            }
        }

        //把呼叫指令组合后排序，便于按时间顺序发送（避免上次守候很久，导致下次呼叫在看上去排在序列前面而导致报相隔时间超过最大时间的错误）
        public void ProcessCall(List<CallOrderJson> CallList)
        {
            // The new mechanism sends on the caller's thread through CallSocket; the older one
            // hands the list to a background task and returns at once.
            if (Config.NewCallMechanism())
            {
                JsonHelper jsonHelper = new JsonHelper();
                string currentDeviceId = string.Empty;
                try
                {
                    // A sorted copy is used, ordered by CallOrder and then CallTime, so the
                    // caller's list keeps its own order; both paths sort the same way.
                    List<CallOrderJson> callJsonlist = new List<CallOrderJson>(CallList).OrderBy(a => a.CallOrder).ThenBy(a => a.CallTime).ToList();
                    foreach (var item in callJsonlist)
                    {
                        DataQueueModel queueMsg = new DataQueueModel();
                        // CallJson2 to CallJson5 must hold numeric text; Convert.ToInt32 throws
                        // otherwise, and the catch below stops the remaining sends.
                        queueMsg.Type = Convert.ToInt32(item.CallJson2);
                        queueMsg.VersionCode = Convert.ToInt32(item.CallJson3);
                        queueMsg.IsCall = Convert.ToInt32(item.CallJson4);
                        queueMsg.CallTimes = Convert.ToInt32(item.CallJson5);
                        queueMsg.Content = item.CallJson6;
                        if (string.IsNullOrEmpty(item.CallJson7))//控制为0使用先生成的文件，而不使用callJsonlist.CallJson7;应该讲=0和=1的情况归为一类
                        {
                            queueMsg.subType = 1;
                        }
                        else
                        {
                            // subType rules: empty gives 1, a positive number is used as it is,
                            // and zero, a negative or a non-numeric value gives 1. Example: "5"
                            // gives 5, "0" gives 1, "A3" gives 1.
                            int intVoicePath;
                            if (int.TryParse(item.CallJson7, out intVoicePath))//若能把值换为int
                            {
                                if (intVoicePath > 0)
                                    queueMsg.subType = intVoicePath;
                                else//若为0，属于没取到对应诊室呼叫文件，此时等同于1
                                    queueMsg.subType = 1;
                            }
                            else
                                queueMsg.subType = 1;
                        }



                        // The queue message is serialised and then wrapped as the content string
                        // of a second JSON object, so the device receives JSON nested inside a
                        // string field.
                        QueueCallDataMsg netMQMsg = new QueueCallDataMsg()
                        {
                            content = jsonHelper.SerializeObject(queueMsg)
                        };
                        // Recorded before the send so the log below names the device whose send
                        // failed.
                        currentDeviceId = item.CallJson1;
                        CallSocket.SendCallMessage(item.CallJson1, jsonHelper.SerializeObject(netMQMsg));
                    }
                }
                catch (Exception ex)
                {
                    // One failure ends the loop: commands after it in sorted order are not sent,
                    // and nothing is retried.
                    Log.Error("安卓新呼叫机制NetMQ消息发送异常：ProcessCall()方法出错，主题（设备ID）=" + currentDeviceId + "，" + ex.ToString());
                }

            }
            else
            {
                List<CallOrderJson> callJsonlist = new List<CallOrderJson>(CallList).OrderBy(a => a.CallOrder).ThenBy(a => a.CallTime).ToList();
                Task.Factory.StartNew(() =>
                {
                    try
                    {
                        // Items are taken from the front and removed only after their send
                        // returns, so the list drains in sorted order; a failure clears everything
                        // still left.
                        while (callJsonlist.Count > 0)
                        {
                            CallOrderJson ComModel = callJsonlist[0];
                            // The older path passes CallJson7 through as text; the subType
                            // defaulting above applies only to the new mechanism.
                            ser.SendExchangeQueueType_V8(ComModel.CallJson1, Convert.ToInt32(ComModel.CallJson2), Convert.ToInt32(ComModel.CallJson3), Convert.ToInt32(ComModel.CallJson4), Convert.ToInt32(ComModel.CallJson5), ComModel.CallJson6, ComModel.CallJson7);

                            Log.Debug("SendExchangeQueueType()推送数据deviceId=" + ComModel.CallJson1 + ",viewtype=" + ComModel.CallJson2 + ",VersionCode=" + ComModel.CallJson3 + ",iscall=" + ComModel.CallJson4 + ",CallTimes=" + ComModel.CallJson5 + ",data" + ComModel.CallJson6 + ",subType=" + ComModel.CallJson7);
                            callJsonlist.Remove(ComModel);

                        }
                    }
                    catch (Exception ex)
                    {
                        callJsonlist.Clear();
                        Log.Error("传输报错：" + ex.ToString());
                    }
                });
            }
        }

        #endregion

        /// <summary>
        /// 执行led呼叫播报
        /// </summary>
        /// <param name="queue"></param>
        public void DoCallLedDurg(List<Queue> queue)
        {
            // Runs only when the LED engine is enabled and the list has items; the first item's
            // QueueOrderType decides, and only pharmacy lists ("E") produce output.
            if (Config.IsCallLEDEngine() == 1 && queue != null && queue.Count > 0)
            {
                if (queue[0].QueueOrderType == "E")
                {
                    // Picks the called entry with the latest Treatmentbegintime, breaking ties by
                    // the higher QueueID. Example: two called entries with equal begin times and
                    // QueueID 5 and 8 give the one with 8.
                    Queue queueCurr = queue.Where(a => a.StateID == (int)HQueueStatus.Call).OrderByDescending(a => Convert.ToDateTime(a.Treatmentbegintime)).ThenByDescending(a => a.QueueID).FirstOrDefault();
                    if (queueCurr == null)
                    {
                        // With no called entry the first item is used with its name and number
                        // blanked, so the LED shows the room without a patient.
                        queueCurr = queue[0];
                        queueCurr.PatiInfoName = null;                   
                        queueCurr.PrintQueueNO = "";
                    }
                    RoomDAL roomdal = new RoomDAL();
                    // CallRoomID is used when it is set; RoomID is used only when CallRoomID is
                    // null or empty.
                    Room room = roomdal.GetByCallRoomId(!string.IsNullOrEmpty(queueCurr.CallRoomID) ? queueCurr.CallRoomID : queueCurr.RoomID);
                    // Built as an open-room SETCALL so the pharmacy template fills the text; the
                    // LED engine is then given false where Call passes true.
                    CallInterfaceHelpModel.CallQueueInfo callQueues = GetRoomCallInfo(queueCurr, OperationType.SETCALL, true);
                    CallToLEDEngine callLed = new CallToLEDEngine();
                    callLed.DoCallLedDurg(room, callQueues,false);
                }
            }

        }

    }
}
