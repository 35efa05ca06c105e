/*
 * Tests for CallBLL, run against the test database and the recording MediaService: each test
 * writes doctors, rooms, terminals and queue rows through TestHelper, runs one CallBLL or
 * CallToLEDEngine operation, and checks what comes out. Call, PreCall and GetQueueList return
 * CallOrderJson commands or queues that are checked directly. RemindCall, ProcessCall,
 * HwgSendExchangeQueueType and the LED calls instead send to MediaService, so those tests read
 * TestHelper.Received. Every test starts from empty tables because the constructor resets them.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Web.Script.Serialization;
using NORTATRO.HWG.Model;
using NORTATRO.HWG.Model.Call;
using NORTATRO.HWG.Model.LEDEngine;
using NORTATRO.HWG.Server.CallInterface.CallInterfaceHelpModel;
using NORTATRO.HWG.Server.CallInterface.WebReference;
using Xunit;

namespace NORTATRO.HWG.Server.CallInterface.Tests
{
    public class CallBLLTests
    {
        private static readonly JavaScriptSerializer json = new JavaScriptSerializer();
        /// <summary>
        /// Expected view codes found in CallJson2 of each command; Targets pairs them with the
        /// device id from CallJson1.
        /// </summary>
        private const string RoomCall = "1", QueueType = "2", PharmacyCall = "3", SurgeryDocTerminal = "4", NoView = "0";

        /// <summary>
        /// xUnit builds a new instance for each test, so every test starts with truncated tables
        /// and an empty MediaService log.
        /// </summary>
        public CallBLLTests()
        {
            TestHelper.Reset();
        }

        /// <summary>
        /// Room R1 of department D1 with a room screen T1 (code 1) and a queue screen T2 (code 2), a
        /// general screen G1, the called patient (returned) and two waiting patients.
        /// </summary>
        private static Queue SetUpRoom(string type = "A")
        {
            TestHelper.Doctor("D1", "DOC1", "张医生");
            TestHelper.Room("R1", "一诊室", "01");
            TestHelper.Terminal("T1", "1", "R1", "D1");
            TestHelper.Terminal("T2", "2", "R1", "D1");
            TestHelper.Terminal("G1", "2", null, "D1");
            // Only this row has status Call; S2 is the first Arrived row and is expected as
            // NextPati in the call payload.
            Queue called = TestHelper.Queue("S1", "D1", "R1", "王小明", "A001", type, HQueueStatus.Call);
            TestHelper.Queue("S2", "D1", "R1", "李四", "A002", type, HQueueStatus.Arrived);
            TestHelper.Queue("S3", "D1", "R1", "周五", "A003", type, HQueueStatus.Arrived);
            return called;
        }

        /// <summary>
        /// Flattens each command to "device:view" so one assertion checks both the targets and
        /// their order.
        /// </summary>
        private static IEnumerable<string> Targets(List<CallOrderJson> com)
        {
            return com.Select(c => c.CallJson1 + ":" + c.CallJson2);
        }

        private static List<LEDRoomInfo> LedMessages()
        {
            // Waits for two SendSpecialToLED calls; m[0] is the method name and m[1] the JSON
            // body, sorted by deviceId so arrival order does not matter.
            return TestHelper.Received("SendSpecialToLED", 2).Select(m => json.Deserialize<LEDRoomInfo>(m[1])).OrderBy(m => m.deviceId).ToList();
        }

        [Theory]
        [InlineData("A", "请A001号王小明到一诊室就诊")]
        [InlineData("B", "请A001号王小明到一诊室检查")]
        public void Call_SendsQueueViewToGeneralScreenAndRoomCallToRoomScreen(string type, string callText)
        {
            Queue queue = SetUpRoom(type);
            // Pairing T1 with G1 makes G1 the general screen, which takes the queue view in place
            // of T2.
            MediaService.Pair("T1", "G1");

            List<CallOrderJson> com = new CallBLL().Call(queue, OperationType.SETCALL, true);

            // The queue view goes first, then the room call, and both carry CallOrder 2 for a
            // SETCALL.
            Assert.Equal(new[] { "G1:" + QueueType, "T1:" + RoomCall }, Targets(com));
            Assert.All(com, c => Assert.Equal(2, c.CallOrder));
            // The general screen's queue view lists the room's devices T1 and T2 in toDevices,
            // while the room call has none.
            Assert.Equal(new[] { "T1", "T2" }, json.Deserialize<CallQueueInfo>(com[0].CallJson6).toDevices);
            CallQueueInfo room = json.Deserialize<CallQueueInfo>(com[1].CallJson6);
            Assert.Null(room.toDevices);
            // The call text joins the queue number, patient name and room name, and its ending
            // depends on the queue type: A and B give different texts.
            Assert.Equal(callText, room.CallContent);
            Assert.Equal("张医生", room.DocName);
            Assert.Equal("王小明", room.CallPati.PatiName);
            Assert.Equal("李四", room.NextPati.PatiName);
            Assert.Equal("A002", room.NextPati.PatiQueueNo);
        }

        [Theory]
        [InlineData("T1")]
        [InlineData("GX")]
        public void Call_DevicePairedWithItselfOrAnUnknownDeviceHasNoGeneralScreen_SoQueueScreensGetQueueView(string pairedId)
        {
            Queue queue = SetUpRoom();
            // T1 pointing at itself, or at GX, which has no terminal row, leaves no general
            // screen, so the code-2 screen T2 gets the queue view directly.
            MediaService.Pair("T1", pairedId);

            List<CallOrderJson> com = new CallBLL().Call(queue, OperationType.SETCALL, true);

            Assert.Equal(new[] { "T2:" + QueueType, "T1:" + RoomCall }, Targets(com));
        }

        /// <summary>
        /// None of these operations is a SETCALL, so CallOrder is 1 and CallContent stays empty.
        /// </summary>
        [Theory]
        [InlineData(OperationType.SETSTOPROOM, false, ProcessState.StopRoom, null)]
        [InlineData(OperationType.SetCALLINFORMATION, true, ProcessState.HidePati, null)]
        [InlineData(OperationType.SETPATIENTCALLQUESTION, true, ProcessState.CallPati, "请稍候")]
        [InlineData(OperationType.setWaitTimeandDelayReason, true, ProcessState.CallPati, null)]
        public void Call_OtherOperations_CarryRoomStatusAndTips(OperationType opType, bool isOpenRoom, ProcessState status, string tips)
        {
            Queue queue = SetUpRoom();

            List<CallOrderJson> com = new CallBLL().Call(queue, opType, isOpenRoom);

            Assert.Equal(new[] { "T2:" + QueueType, "T1:" + RoomCall }, Targets(com));
            Assert.All(com, c => Assert.Equal(1, c.CallOrder));
            CallQueueInfo room = json.Deserialize<CallQueueInfo>(com[1].CallJson6);
            Assert.Equal((int)status, room.RoomStatus);
            // Only SETPATIENTCALLQUESTION carries stopTips, and its expected value is the note
            // that TestHelper.Queue writes into every queue row.
            Assert.Equal(tips, room.stopTips);
            Assert.Null(room.CallContent);
        }

        [Fact]
        public void PharmacyCall_SendsPharmacyViewCallTextAndLedMessages()
        {
            TestHelper.Doctor("PH", "DOC1", "药师");
            TestHelper.Room("PR1", "1", "07");
            TestHelper.Terminal("PT1", "1", "PR1", "PH");
            TestHelper.Terminal("PG1", "2", null, "PH");
            MediaService.Pair("PT1", "PG1");
            // Type E marks a pharmacy queue; room PR1 is named "1" and has LED room number 07.
            Queue queue = TestHelper.Queue("E1", "PH", "PR1", "赵六", "E001", "E", HQueueStatus.Call);

            List<CallOrderJson> com = new CallBLL().Call(queue, OperationType.SETCALL, true);

            // The pharmacy view goes to the room screen, and the general screen gets view 0 with
            // plain text in CallJson6 instead of JSON.
            Assert.Equal(new[] { "PT1:" + PharmacyCall, "PG1:" + NoView }, Targets(com));
            Assert.Equal("赵六", json.Deserialize<CallQueueInfo>(com[0].CallJson6).CallPati.PatiName);
            Assert.Equal("请E001号赵六到1取药", com[1].CallJson6);
            // CallJson7 carries the room's LED room number on every command.
            Assert.All(com, c => Assert.Equal("07", c.CallJson7));
            Assert.Equal(new[] { "LED1", "LED2" }, LedMessages().Select(m => m.deviceId));

            // A stop-room call carries no patient, so there is no name to clear for the general screen.
            Assert.Equal(new[] { "PT1:" + PharmacyCall, "PG1:" + NoView }, Targets(new CallBLL().Call(queue, OperationType.SETSTOPROOM, false)));
        }

        [Fact]
        public void SurgeryCall_SendsOperationScheduleToTheCallScreens()
        {
            TestHelper.Doctor("SU", "DOC1", "刘医生");
            TestHelper.Room("SR1", "手术室一", "09");
            TestHelper.Terminal("ST1", "1", "SR1", "SU");
            TestHelper.Terminal("ST2", "2", "SR1", "SU");
            TestHelper.Terminal("ST3", "3", "SR1", "SU");
            MediaService.Pair("ST3", "GX");
            // The schedule row uses the same serial number as the queue row, and the surgery
            // payload takes its oproom and operation from it.
            TestHelper.Exec("insert into operationschedule (serialnumber, operationroom, patientname, operationname) values (@p0, @p1, @p2, @p3)",
                "SS1", "OR-1", "陈七", "阑尾切除术");
            Queue queue = TestHelper.Queue("SS1", "SU", "SR1", "陈七", "S001", "A", HQueueStatus.Call);

            List<CallOrderJson> com = new CallBLL().Call(queue, OperationType.SETCALL, true);

            // ST2 (code 2) is outside the "1,3" device codes of a surgery call.
            Assert.Equal(new[] { "ST1:" + SurgeryDocTerminal }, Targets(com));
            SurgeryModel surgery = json.Deserialize<SurgeryModel>(com[0].CallJson6);
            Assert.Equal("OR-1", surgery.oproom);
            Assert.Equal("阑尾切除术", surgery.operation);
            // The surgery call text uses the patient name and the room name.
            Assert.Equal("请陈七的家属到手术室一", surgery.callContent);
        }

        [Fact]
        public void Call_RoomWithoutScreens_MakesNoCommandsButCallsTheLedEngine()
        {
            TestHelper.Doctor("D1", "DOC1", "张医生");
            TestHelper.Room("R9", "九", "19");
            Queue queue = TestHelper.Queue("S9", "D1", "R9", "王五", "A009", "A", HQueueStatus.Call);

            // With no terminal rows for R9 the command list is empty, yet the LED engine still
            // receives the call.
            Assert.Empty(new CallBLL().Call(queue, OperationType.SETCALL, true));

            // This text has the patient name and room name but no queue number.
            Assert.All(LedMessages(), m => Assert.Equal("请王五到九号窗口取药", m.callcontent));
        }

        [Fact]
        public void PreCall_SendsPreCallToGeneralAndRoomScreens()
        {
            Queue queue = SetUpRoom();
            MediaService.Pair("T1", "G1");
            // The expected pre-call text contains this room name, so it is set on the queue here.
            queue.RoomName = "一诊室";
            string text = "请A001号王小明到一诊室门口准备";

            List<CallOrderJson> com = new CallBLL().PreCall(queue);

            // G1 appears twice: once after the queue view on T2 and once after the room screen T1.
            Assert.Equal(new[] { "T2:" + QueueType, "G1:" + NoView, "T1:" + NoView, "G1:" + NoView }, Targets(com));
            Assert.Equal(text, json.Deserialize<CallQueueInfo>(com[0].CallJson6).CallContent);
            // Only the first command wraps the text in JSON; the rest carry it as plain text. All
            // use CallOrder 3.
            Assert.All(com.Skip(1), c => Assert.Equal(text, c.CallJson6));
            Assert.All(com, c => Assert.Equal(3, c.CallOrder));
        }

        [Fact]
        public void RemindCall_ForNurse_SpeaksOnceToAGeneralScreenSharedByHerDepartments()
        {
            // Nurse N1 covers departments D1 and D2, so room screens of both are in scope.
            TestHelper.Exec("insert into mnurse values (@p0, @p1), (@p0, @p2)", "N1", "D1", "D2");
            TestHelper.Terminal("G1", "2", null, "D1");
            TestHelper.Terminal("T1", "1", "R1", "D1");
            TestHelper.Terminal("T5", "1", "R5", "D2");
            TestHelper.Terminal("T6", "1", "R6", "D2");
            TestHelper.Terminal("T7", "1", "R7", "D2");
            MediaService.Pair("T1", "G1");
            MediaService.Pair("T5", "G1");
            // T1 and T5 both point at G1, T6 has no pairing, and T7 points at GX, which has no
            // terminal row.
            MediaService.Pair("T7", "GX");

            new CallBLL().RemindCall(new VoicePlaybackModel { IsNurseCall = 1, CallNurseID = "N1", CallStr = "请按时就诊" });

            List<string[]> sent = TestHelper.Received("SendExchangeQueueType_V8", 2);
            // G1 is spoken to once for two paired devices, T6 on its own, and T7 not at all; m[6]
            // is the spoken text.
            Assert.Equal(new[] { "G1", "T6" }, sent.Select(m => m[1]));
            Assert.All(sent, m => Assert.Equal("请按时就诊", m[6]));
        }

        [Fact]
        public void RemindCall_ForRoom_SpeaksToThePairedScreenInsteadOfTheDevice()
        {
            TestHelper.Terminal("T1", "1", "R1", "D1");
            TestHelper.Terminal("T2", "2", "R1", "D1");
            TestHelper.Terminal("G1", "2", null, "D1");
            TestHelper.Terminal("T3", "1", "R1", "D1");
            MediaService.Pair("T1", "G1");
            // T3 points at GX, which has no terminal row, and no message is expected for it.
            MediaService.Pair("T3", "GX");

            new CallBLL().RemindCall(new VoicePlaybackModel { IsNurseCall = 0, CallRoomID = "R1", CallDepID = "D1", CallStr = "请按时就诊" });

            // T1 is replaced by its paired G1, T2 is spoken to directly, and T3 gets nothing. G1
            // has no room, so it is not one of R1's own devices.
            Assert.Equal(new[] { "G1", "T2" }, TestHelper.Received("SendExchangeQueueType_V8", 2).Select(m => m[1]));
        }

        [Fact]
        public void ProcessCall_SendsEveryCommandToTheMediaService_ByCallOrderThenCallTime()
        {
            // The last constructor argument is CallOrder; CallTime is set at construction, and the
            // next two commands are moved earlier relative to it.
            CallOrderJson later = new CallOrderJson("A", "1", "1", "1", "2", "a", "5", 1);
            CallOrderJson earlier = new CallOrderJson("B", "2", "1", "0", "1", "b", "", 1) { CallTime = later.CallTime.AddSeconds(-1) };
            CallOrderJson preCall = new CallOrderJson("C", "0", "1", "1", "1", "c", "1", 3) { CallTime = later.CallTime.AddSeconds(-2) };

            new CallBLL().ProcessCall(new List<CallOrderJson> { preCall, later, earlier });

            List<string[]> sent = TestHelper.Received("SendExchangeQueueType_V8", 3);
            // Sorting by CallOrder first puts B before A by time, and C last even though it is the
            // earliest, because its CallOrder is 3.
            Assert.Equal(new[] { "B", "A", "C" }, sent.Select(m => m[1]));
            // The first seven constructor strings are forwarded in order after the method name;
            // CallOrder is not sent.
            Assert.Equal(new[] { "SendExchangeQueueType_V8", "A", "1", "1", "1", "2", "a", "5" }, sent[1]);
        }

        [Fact]
        public void HwgSendExchangeQueueType_SendsAnIdenticalRequestOnce()
        {
            CallBLL bll = new CallBLL();
            // Holding the queue's lock keeps the first request waiting while the others arrive.
            object queueLock = typeof(CallBLL).GetField("exchangeQueueLock", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            lock (queueLock)
            {
                bll.HwgSendExchangeQueueType("T1", 2, 1, 1, 3, "x");
                bll.HwgSendExchangeQueueType("T1", 2, 1, 1, 3, "x");
                bll.HwgSendExchangeQueueType("T2", 2, 1, 1, 3, "x");
            }

            // Two sends are expected: the repeated T1 request is merged and T2 is kept. Received
            // also waits briefly to catch an extra one.
            List<string[]> sent = TestHelper.Received("SendExchangeQueueType", 2);
            Assert.Equal(new[] { "T1", "T2" }, sent.Select(m => m[1]).OrderBy(d => d));
            Assert.Equal(new[] { "SendExchangeQueueType", "T1", "2", "1", "1", "3", "x" }, sent.First(m => m[1] == "T1"));
        }

        [Fact]
        public void GetQueueList_ByRoom_ByDoctor_AndForTemporaryPatients()
        {
            TestHelper.Queue("S1", "D1", "R1", "甲", "1", "A", HQueueStatus.Arrived);
            TestHelper.Queue("S2", "D1", "R2", "乙", "2", "A", HQueueStatus.Arrived);
            TestHelper.Queue("S3", "D1", "R1", "丙", "3", "A", HQueueStatus.Arrived, isOrdinary: 1, doctorId: "DOC2");
            TestHelper.Queue("S4", "D2", "R1", "丁", "4", "A", HQueueStatus.Arrived);
            CallBLL bll = new CallBLL();

            // R1 with D1 leaves out S2 (other room), S3 (IsOrdinary 1) and S4 (department D2).
            Assert.Equal(new[] { "S1" }, bll.GetQueueList(new Queue { RoomID = "R1", DepartmentID = "D1" }).Select(q => q.SerialNumber));
            // Doctor DOC1 in D1 matches S1 and S2 in both rooms; S3 belongs to DOC2.
            Assert.Equal(new[] { "S1", "S2" }, bll.GetQueueList(new Queue { DoctorID = "DOC1", DepartmentID = "D1" }).Select(q => q.SerialNumber));
            // IsOrdinary 1 returns only the ordinary row S3.
            Assert.Equal(new[] { "S3" }, bll.GetQueueList(new Queue { RoomID = "R1", DepartmentID = "D1", IsOrdinary = 1 }).Select(q => q.SerialNumber));
        }

        [Fact]
        public void DoCallLedDurg_SendsTheLatestCalledPatientMaskedToEachEngine()
        {
            TestHelper.Doctor("PH", "DOC1", "药师");
            TestHelper.Room("PR1", "1", "07");
            List<Queue> queues = new List<Queue>
            {
                TestHelper.Queue("E1", "PH", "PR1", "赵六六", "E001", "E", HQueueStatus.Call, beginTime: "2026-12-13 10:05"),
                TestHelper.Queue("E2", "PH", "PR1", "孙七七", "E002", "E", HQueueStatus.Call, beginTime: "2026-12-13 10:10"),
                TestHelper.Queue("E3", "PH", "PR1", "钱八八", "E003", "E", HQueueStatus.Arrived, beginTime: "2026-12-13 10:20")
            };

            // Hides names in the default settings until the block ends, when the file is written
            // back.
            using (TestHelper.Setting("IsHideName", "1"))
            {
                new CallBLL().DoCallLedDurg(queues);

                List<LEDRoomInfo> led = LedMessages();
                Assert.Equal(new[] { "LED1:127.0.0.1", "LED2:127.0.0.2" }, led.Select(m => m.deviceId + ":" + m.ledengine));
                // E2 is the called row with the latest begin time, so it wins over E1. Its name is
                // masked to the first and last character, and area names take the 07 prefix.
                Assert.All(led, m => Assert.Equal(new[] { "07_Calling:孙*七", "07_WaitList:\n" }, m.areas.Select(a => a.name + ":" + a.content)));
                Assert.All(led, m => Assert.Equal("\n", m.callcontent));
            }
        }

        [Fact]
        public void CallToLEDEngine_WithCallFlag_SpeaksTheFullNameWhileTheAreaIsMasked()
        {
            CallQueueInfo info = new CallQueueInfo { CallPati = new Patient { PatiName = "孙七七" } };

            using (TestHelper.Setting("IsHideName", "1"))
            {
                // Passing true as the call flag puts the full name in the spoken callcontent,
                // while the displayed area stays masked.
                new CallToLEDEngine().DoCallLedDurg(new Room { RoomName = "3", LEDRoomNo = "07" }, info, true);

                Assert.All(LedMessages(), m => Assert.Equal("孙*七|请孙七七到3号窗口取药", m.areas[0].content + "|" + m.callcontent));
            }
        }
    }
}
