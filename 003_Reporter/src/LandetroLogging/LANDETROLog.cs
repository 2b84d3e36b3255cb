/*
 * The second logging API that EditFilterDialog uses; it writes to the program's log.
 */
using System;

namespace LandetroLogging
{
    public enum LANDETROLogType { Debug }

    public class LANDETROLog
    {
        public static void LogEntry(LANDETROLogType type, string message)
        {
            throw new NotImplementedException();
        }

        public static void LogEntry(LANDETROLogType type, string format, params object[] args)
        {
            throw new NotImplementedException();
        }
    }
}
