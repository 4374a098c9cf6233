/*
 * Lets a cursor be interrupted through a single Break call.
 */
namespace Sage.Data.CRE.Transactional
{
    internal interface IBreakableCursor
    {
        void Break();
    }
}
