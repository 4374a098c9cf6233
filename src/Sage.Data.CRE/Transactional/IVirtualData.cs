/*
 * Gives access to a data file's virtual headers and records by number.
 */
namespace Sage.Data.CRE.Transactional
{
	public interface IVirtualData
	{
		IVirtualHeader GetHeader(int num);

		IVirtualRecord GetRecord(int num);
	}
}
