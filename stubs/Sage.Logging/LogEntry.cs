// Stand-in for the suite's log (Sage.Logging): a log entry is written to the trace listeners.
using System.Diagnostics;

namespace Sage.Logging
{
    public enum LogType { Information, Warning, Error }

    public enum LogSeverity { Information, Warning, Error, Severe }

    public class LogEntry
    {
        public LogType LogType { get; set; }
        public LogSeverity Severity { get; set; }
        public string Task { get; set; }
        public string Message { get; set; }
        public string Details { get; set; }

        public void Create()
        {
            Trace.WriteLine(string.Format("{0} {1} [{2}] {3}: {4}", LogType, Severity, Task, Message, Details));
        }
    }
}
