/*
 * Declares an empty internal class with only a parameterless constructor.
 */
namespace Sage.Data.CRE.Transactional
{
    internal class LogFile
    {
        public LogFile()
        {
        }
    }
}
