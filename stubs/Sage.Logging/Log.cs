// Stand-in for the Sage.Logging application log: writes each entry, with its type and severity, to the trace listeners.
using System.Diagnostics;

namespace Sage.Logging
{
    public enum LogType { Error, Inquiry }

    public enum LogSeverity { Severe }

    public static class Log
    {
        public static void CreateEntry(string message, LogType type, LogSeverity severity)
        {
            Trace.WriteLine(type + " (" + severity + "): " + message);
        }
    }
}
