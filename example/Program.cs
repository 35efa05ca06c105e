/*
 * Runs one call end to end from the command line. It checks the room through RoomDAL, lists the
 * room's queue from CallBLL.GetQueueList and picks the first patient whose state is Arrived. It
 * asks CallBLL.Call for that patient's commands, prints them and hands the same list to
 * ProcessCall. It then polls MediaService.Received, which returns a copy of the commands recorded
 * so far, and prints them. The exit code is 2 for wrong usage, 1 for an unknown room or an empty
 * waiting list, and 0 once the received commands are printed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using NORTATRO.HWG.Model;
using NORTATRO.HWG.Model.Call;
using NORTATRO.HWG.Server.CallInterface.WebReference;
using NORTATRO.HWG.Server.DAL;

namespace NORTATRO.HWG.Server.CallInterface.Example
{
    /// <summary>
    /// Runs one call on the library, as the queue-calling server does: prints the room's queue, calls
    /// the first waiting patient, prints and sends the commands, and shows what the media service
    /// received. Usage: Example.exe roomId departmentId
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.WriteLine("usage: Example.exe <roomId> <departmentId>");
                return 2;
            }
            string roomId = args[0], deptId = args[1];
            if (new RoomDAL().GetByCallRoomId(roomId) == null)
            {
                Console.WriteLine("Room " + roomId + " is unknown.");
                return 1;
            }

            CallBLL bll = new CallBLL();
            List<Queue> queue = bll.GetQueueList(new Queue { RoomID = roomId, DepartmentID = deptId });
            foreach (Queue q in queue)
            {
                Console.WriteLine("queue: " + q.PrintQueueNO + " " + q.PatiInfoName + " (" + (HQueueStatus)q.StateID + ")");
            }
            // Arrived is the enum's first member, so this matches StateID 0. FirstOrDefault keeps
            // the list's order, so the earliest such entry wins.
            Queue next = queue.FirstOrDefault(q => q.StateID == (int)HQueueStatus.Arrived);
            if (next == null)
            {
                Console.WriteLine("Nobody is waiting in room " + roomId + " of department " + deptId + ".");
                return 1;
            }

            Console.WriteLine("calling " + next.PrintQueueNO + " " + next.PatiInfoName);
            List<CallOrderJson> commands = bll.Call(next, OperationType.SETCALL, true);
            foreach (CallOrderJson c in commands)
            {
                Console.WriteLine("command: device " + c.CallJson1 + ", view " + c.CallJson2 + ", data " + c.CallJson6);
            }
            bll.ProcessCall(commands);

            // Waits at most 10 seconds, checking every 50 ms, until the service holds at least as
            // many commands as were built. On timeout it prints whatever arrived.
            DateTime deadline = DateTime.Now.AddSeconds(10);
            while (MediaService.Received().Count < commands.Count && DateTime.Now < deadline)
            {
                Thread.Sleep(50);
            }
            foreach (string[] received in MediaService.Received())
            {
                Console.WriteLine("media service received: " + string.Join(" | ", received));
            }
            return 0;
        }
    }
}
