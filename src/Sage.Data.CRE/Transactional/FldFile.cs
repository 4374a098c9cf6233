/*
 * Declares an empty internal class with no members or behavior.
 */
namespace Sage.Data.CRE.Transactional
{
    class FldFile
    {
    }
}
