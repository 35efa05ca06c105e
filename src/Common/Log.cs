/*
 * Appends one line per message, with a millisecond timestamp and level, to CallInterface.log
 * beside the library. The lock keeps writes from this process's threads from interleaving. Each
 * call opens and closes the file, and an I/O error from AppendAllText reaches the caller.
 */
using System;
using System.IO;

namespace NORTATRO.HWG.Server.Common
{
    /// <summary>
    /// 日志：每条消息一行，带时间和级别，追加到库文件旁边的 CallInterface.log
    /// </summary>
    public static class Log
    {
        private static readonly object _lockWrite = new object();

        public static void Debug(string message) { Write("DEBUG", message); }

        public static void Error(string message) { Write("ERROR", message); }

        private static void Write(string level, string message)
        {
            lock (_lockWrite)
            {
                File.AppendAllText(Path.Combine(Config.LibraryDirectory, "CallInterface.log"),
                    DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " [" + level + "] " + message + Environment.NewLine);
            }
        }
    }
}
