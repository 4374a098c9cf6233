/*
 * Integer codes for table kinds, with zero meaning unknown.
 */
namespace Sage.Data.CRE.Transactional
{
    internal enum TableTypes : int
    {
        Unknown = 0,
        Header = 1,
        Record = 2
    }
}
