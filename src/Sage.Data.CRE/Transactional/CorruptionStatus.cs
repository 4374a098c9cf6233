/*
 * Integer-backed codes, starting at zero, for three corruption status kinds.
 */
namespace Sage.Data.CRE.Transactional
{
    internal enum CorruptionStatus : int
    {
        NoPVData = 0,
        NoDataDictionary = 1,
        NoGateway = 2
    }
}
