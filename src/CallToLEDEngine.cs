/*
 * Pushes the current call and the waiting list for one room to every LED engine device listed in
 * configuration. DoCallLedDurg pairs device ids and IPs by position in two comma-separated
 * settings. For each pair it builds a LEDRoomInfo with GetRoomCallInfo, serializes it to JSON and
 * hands it to the MediaService web service on a background task. The caller gets an empty string
 * back whether or not anything was sent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Script.Serialization;
using System.Threading.Tasks;
using NORTATRO.HWG.Model;
using NORTATRO.HWG.Model.LEDEngine;
using NORTATRO.HWG.Server.Common;
using NORTATRO.HWG.Server.DAL;

namespace NORTATRO.HWG.Server.CallInterface
{
    public class CallToLEDEngine
    {
        /// <summary>
        /// One web service proxy per instance, shared by all the tasks started from DoCallLedDurg.
        /// </summary>
        private WebReference.MediaService ser = new WebReference.MediaService();
        public CallToLEDEngine()
        {
            // Credentials go into the security header attached to calls made through ser.
            ser.SecurityHeaderValue = new WebReference.SecurityHeader();
            ser.SecurityHeaderValue.UserID = "<USER_ID>";
            ser.SecurityHeaderValue.Password = "<PASSWORD>";
            ser.Url = Config.MediaServiceURL("");
        }
        public string DoCallLedDurg(Room callRoom, CallInterface.CallInterfaceHelpModel.CallQueueInfo callInfo, bool Callflag)
        {
            try
            {
                List<string> LEDEngineDeviceIds = new List<string>(Config.LEDEngineDeviceId("").Split(','));
                List<string> LEDEngineIps = new List<string>(Config.LEDEngineIp("").Split(','));
                for (int i = 0; i < LEDEngineDeviceIds.Count(); i++)
                {
                    LEDRoomInfo callInfoPar = GetRoomCallInfo(callRoom, callInfo, LEDEngineDeviceIds[i], LEDEngineIps[i], Callflag);
                    JavaScriptSerializer jsSerializer = new JavaScriptSerializer();
                    string callJson = jsSerializer.Serialize(callInfoPar);
                    // callJson is declared inside the loop, so each task captures its own payload.
                    // The tasks are not awaited, and their results are not checked.
                    Task.Factory.StartNew(() =>
                    {
                        ser.SendSpecialToLED(callJson);
                    });
                }
                return "";
            }
            catch
            {
                return "";
            }
        }
        public LEDRoomInfo GetRoomCallInfo(Room callRoom, CallInterface.CallInterfaceHelpModel.CallQueueInfo callInfo, string deviceId, string Ip, bool Callflag)
        {
            QueueDAL queueDAL = new QueueDAL();
            LEDRoomInfo lEDRoomInfo = new LEDRoomInfo();
            List<LEDEngineModel> areas = new List<Model.LEDEngine.LEDEngineModel>();
            LEDEngineModel ledInfo = new LEDEngineModel();
            ledInfo.name = callRoom.LEDRoomNo + "_Calling";
            if (Config.IsHideName("") == 1)
            {
                // With name hiding on, the second character is replaced by "*": "ABC" becomes
                // "A*C" and "AB" becomes "A*". A null patient or a null name yields "\n".
                ledInfo.content = callInfo.CallPati == null ? "\n" : callInfo.CallPati.PatiName == null ? "\n" : (callInfo.CallPati.PatiName.Substring(0, 1) + "*" + callInfo.CallPati.PatiName.Substring(2));
            }
            else
            {
                ledInfo.content = callInfo.CallPati == null ? "\n" : callInfo.CallPati.PatiName == null ? "\n" : callInfo.CallPati.PatiName;
            }
            areas.Add(ledInfo);
            LEDEngineModel waitListInfo = new LEDEngineModel();
            string waitpati = "";
            if (callInfo.WaitPati != null && callInfo.WaitPati.Count() > 0)
            {
                foreach (CallInterface.CallInterfaceHelpModel.Patient patiName in callInfo.WaitPati)
                {
                    // Every waiting name is followed by a full-width comma, the last one included,
                    // for example "A，B，".
                    waitpati += patiName.PatiName + "，";
                }
            }
            waitListInfo.name = callRoom.LEDRoomNo + "_WaitList";
            // "\n" stands in for empty content, as it does for the calling area.
            waitListInfo.content = String.IsNullOrEmpty(waitpati) ? "\n" : waitpati;
            areas.Add(waitListInfo);

            lEDRoomInfo.ledengine = Ip;
            lEDRoomInfo.deviceId = deviceId;
            // Only a call (Callflag true) sets the call text, which asks the patient to go to
            // window RoomName to collect medicine. Otherwise the call text is "\n".
            if (Callflag)
            {
                lEDRoomInfo.callcontent = callInfo.CallPati == null ? "\n" : callInfo.CallPati.PatiName == null ? "\n" : string.Format("请{0}到{1}号窗口取药", callInfo.CallPati.PatiName, callRoom.RoomName);
            }
            else
            {
                lEDRoomInfo.callcontent = "\n";
            }
            lEDRoomInfo.areas = areas;
            return lEDRoomInfo;
        }
    }
}
