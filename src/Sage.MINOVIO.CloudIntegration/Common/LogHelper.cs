using System;

using Sage.Logging;

namespace Sage.MINOVIO.CloudIntegration.Common
{
    /// <summary>
    /// This is a helper class to wrapper logger 
    /// </summary>
    public static class LogHelper
    {
        /// <summary>
        /// Record log with task and message only
        /// </summary>
        public static void CreateEntry(string task, string message)
        {
            CreateEntry(task, message, null);
        }

        /// <summary>
        /// Record log with task, message, and exception
        /// </summary>
        public static void CreateEntry(string task, string message, Exception ex)
        {
            LogEntry entry = new LogEntry();
            entry.LogType = LogType.Error;
            entry.Severity = LogSeverity.Error;
            entry.Task = task;
            entry.Message = message;

            if (ex != null)
            {
                entry.Details = ex.Message + Environment.NewLine + ex.StackTrace;
            }

            entry.Create();
        }
    }
}
