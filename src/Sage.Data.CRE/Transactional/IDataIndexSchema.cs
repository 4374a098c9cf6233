/*
 * Describes indexes: a count, ordinal-to-number mapping, lookups by name or number, and each
 * index's field names or numbers.
 */
namespace Sage.Data.CRE.Transactional
{
	public interface IDataIndexSchema
	{
		int IndexCount
		{
			get;
		}

		int GetIndexNumByOrdinal(int ord);

		string GetIndexName(int num);
		
		int GetIndexNum(string name);
		
		string[] GetIndexFieldNames(int num);

		int[] GetIndexFieldNumbers(int num);
	}
}
