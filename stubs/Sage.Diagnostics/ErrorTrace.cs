// Stand-in for Sage.Diagnostics.ErrorTrace: writes an error line, with its sender, to the trace listeners.
using System.Diagnostics;

namespace Sage.Diagnostics
{
    public static class ErrorTrace
    {
        public static void WriteLine(object sender, string message)
        {
            Trace.WriteLine((sender == null ? "" : sender.GetType().FullName + ": ") + message);
        }
    }
}
