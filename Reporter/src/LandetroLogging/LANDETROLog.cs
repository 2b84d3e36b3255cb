/*
 * The second logging API that EditFilterDialog uses; it writes to the program's log.
 */
using System;
using GfiLogging;

namespace LandetroLogging
{
    public enum LANDETROLogType { Debug }

    public class LANDETROLog
    {
        public static void LogEntry(LANDETROLogType type, string message)
        {
            GFILog.Write(type.ToString(), message);
        }

        public static void LogEntry(LANDETROLogType type, string format, params object[] args)
        {
            GFILog.Write(type.ToString(), String.Format(format, args));
        }
    }
}
