// Stand-in for the Sage.Logging application log: each entry goes to the log file as a LogEntry does it.
namespace Sage.Logging
{
    public static class Log
    {
        public static void CreateEntry(string message, LogType type, LogSeverity severity)
        {
            new LogEntry(message, type, severity).Create();
        }
    }
}
