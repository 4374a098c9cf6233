/*
 * Declares setting a filter from an ArrayList with a push-down flag, and clearing it.
 */
using System.Collections;
using System.Runtime;

namespace Sage.Data.CRE.Transactional
{
	public interface IDataFilter
	{
		void SetFilter(ArrayList filterList, bool pushDown);
		
		void ClearFilter();
	}
}
