// Stand-in for the record engine's error: an engine status code with its message.
using System.Data;

namespace Sage.Data.CRE.Transactional
{
    public class TSMarshalDataException : DataException
    {
        tsErrorCodes _code;

        public TSMarshalDataException(tsErrorCodes code, string message) : base(message) { _code = code; }

        public tsErrorCodes GetErrorCode() { return _code; }
    }
}
