/*
 * Filter set and clear operations inherited by both IVirtualHeader and IVirtualRecord.
 */
using System.Collections;

namespace Sage.Data.CRE.Transactional
{
	public interface IVirtualBaseRecord
	{
		void SetFilter(ArrayList filters, bool pushDown);

		void ClearFilter();
	}
}
