/*
 * The program's log: every entry is one line in log.txt of the install folder.
 */
using System;
using System.IO;

namespace GfiLogging
{
    public enum GFILogType { Message, Error, ERROR, error, Informational, Warning, Debug, DEV, ErrorLog, log }

    public class GFILog
    {
        private static readonly object sync = new object();

        public static void LogEntry(GFILogType type, string message)
        {
            Write(type.ToString(), message);
        }

        public static void LogEntry(GFILogType type, string format, params object[] args)
        {
            Write(type.ToString(), String.Format(format, args));
        }

        /// <summary>Appends one line to log.txt; a log that cannot be written never stops the program.</summary>
        internal static void Write(string type, string message)
        {
            try
            {
                lock (sync)
                    File.AppendAllText(Path.Combine(reporterCRMI.Config.InstallFolder, "log.txt"),
                        DateTime.Now.ToString("s") + " [" + type + "] " + message + Environment.NewLine);
            }
            catch (IOException)
            {
            }
        }
    }
}
