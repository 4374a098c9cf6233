// Stand-in for the Sage.Diagnostics event log writer: writes each logged exception to the trace listeners.
using System;
using System.Diagnostics;

namespace Sage.Diagnostics
{
    public static class EventLogger
    {
        public static void LogException(Exception e)
        {
            Trace.WriteLine(e.GetType().FullName + ": " + e.Message);
        }
    }
}
