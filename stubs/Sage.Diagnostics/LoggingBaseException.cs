// Stand-in for Sage.Diagnostics.LoggingBaseException: an exception that names its source.
using System;
using System.Runtime.Serialization;

namespace Sage.Diagnostics
{
    [Serializable]
    public class LoggingBaseException : Exception
    {
        public LoggingBaseException() { }

        public LoggingBaseException(string source, string msg) : base(msg) { Source = source; }

        public LoggingBaseException(string source, string msg, Exception inner) : base(msg, inner) { Source = source; }

        protected LoggingBaseException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
