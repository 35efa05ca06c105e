// Stand-in for the signage server's web service (MediaService), which commands the screens and the
// LED engine and is not part of this project. It records every command it receives, in order,
// shared by all instances, and logs each one. FindSyncMedicalPlayersByDeviceId answers from a
// pairing table that its caller fills with Pair (device ID -> the general screen it is synced with).

using System.Collections.Generic;
using System.Linq;
using NORTATRO.HWG.Model.Exchange;
using NORTATRO.HWG.Server.Common;

namespace NORTATRO.HWG.Server.CallInterface.WebReference
{
    public class SecurityHeader
    {
        public string UserID { get; set; }
        public string Password { get; set; }
    }

    public class MediaService
    {
        private static readonly List<string[]> received = new List<string[]>();
        private static readonly Dictionary<string, string> pairings = new Dictionary<string, string>();

        public SecurityHeader SecurityHeaderValue { get; set; }
        public string Url { get; set; }

        /// <summary>
        /// Pairs a device with the general screen that it is synced with.
        /// </summary>
        public static void Pair(string deviceId, string syncedDeviceId)
        {
            lock (pairings) pairings[deviceId] = syncedDeviceId;
        }

        /// <summary>
        /// The commands received so far, in order: the method name, then its arguments.
        /// </summary>
        public static List<string[]> Received()
        {
            lock (received) return received.ToList();
        }

        /// <summary>
        /// Forgets the received commands and the pairings.
        /// </summary>
        public static void Reset()
        {
            lock (received) received.Clear();
            lock (pairings) pairings.Clear();
        }

        public void SendSpecialToLED(string json)
        {
            Record("SendSpecialToLED", json);
        }

        public void SendExchangeQueueType(string deviceId, int exchangeQueueType, int versionCode, int isCall, int callTimes, string data)
        {
            Record("SendExchangeQueueType", deviceId, exchangeQueueType.ToString(), versionCode.ToString(), isCall.ToString(), callTimes.ToString(), data);
        }

        public void SendExchangeQueueType_V8(string deviceId, int exchangeQueueType, int versionCode, int isCall, int callTimes, string data, string subType)
        {
            Record("SendExchangeQueueType_V8", deviceId, exchangeQueueType.ToString(), versionCode.ToString(), isCall.ToString(), callTimes.ToString(), data, subType);
        }

        /// <summary>
        /// The JSON of a ResponseModel: First true and Second the synced device ID when the device is
        /// paired, First false otherwise.
        /// </summary>
        public string FindSyncMedicalPlayersByDeviceId(string deviceId)
        {
            string synced;
            bool paired;
            lock (pairings) paired = pairings.TryGetValue(deviceId, out synced);
            return new JsonHelper().SerializeObject(new ResponseModel { First = paired, Second = synced });
        }

        private static void Record(params string[] command)
        {
            lock (received) received.Add(command);
            Log.Debug("MediaService received: " + string.Join(" | ", command));
        }
    }
}
