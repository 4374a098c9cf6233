// Stand-in for the Sage.Logging application log: a log entry is written as one XML element per line to the file
// named by the SAGE_LOG_FILE setting (environment), default Enterprise.log in the temporary folder.
using System;
using System.IO;
using System.Xml.Linq;

namespace Sage.Logging
{
    public enum LogType { Information, Error, Inquiry }

    public enum LogSeverity { Information, Error, Severe }

    public class LoggingException : Exception
    {
        public LoggingException(string message, Exception inner) : base(message, inner) { }
    }

    public static class LogDetailsStyleSheet
    {
        public const string AuditSetup = "AuditSetup";
    }

    public class LogEntry
    {
        public LogEntry() { }

        public LogEntry(string message, LogType logType, LogSeverity severity)
        {
            Message = message;
            LogType = logType;
            Severity = severity;
        }

        public string Message { get; set; }
        public LogType LogType { get; set; }
        public LogSeverity Severity { get; set; }
        public string Task { get; set; }
        public string Details { get; set; }
        public string DetailsStyleSheetId { get; set; }

        public static string LogFile
        {
            get { return Environment.GetEnvironmentVariable("SAGE_LOG_FILE") ?? Path.Combine(Path.GetTempPath(), "Enterprise.log"); }
        }

        public void Create()
        {
            XElement entry = new XElement("LogEntry",
                new XAttribute("Time", DateTime.Now.ToString("s")), new XAttribute("Type", LogType), new XAttribute("Severity", Severity),
                new XElement("Task", Task ?? ""), new XElement("Message", Message ?? ""),
                new XElement("Details", new XAttribute("StyleSheet", DetailsStyleSheetId ?? ""), Details ?? ""));
            try
            {
                File.AppendAllText(LogFile, entry.ToString(SaveOptions.DisableFormatting) + Environment.NewLine);
            }
            catch (IOException e)
            {
                throw new LoggingException("The log entry could not be written to " + LogFile, e);
            }
        }
    }
}
