/*
 * The program's log: every entry is one line in log.txt of the install folder.
 */
using System;

namespace GfiLogging
{
    public enum GFILogType { Message, Error, ERROR, error, Informational, Warning, Debug, DEV, ErrorLog, log }

    public class GFILog
    {
        public static void LogEntry(GFILogType type, string message)
        {
            throw new NotImplementedException();
        }

        public static void LogEntry(GFILogType type, string format, params object[] args)
        {
            throw new NotImplementedException();
        }
    }
}
