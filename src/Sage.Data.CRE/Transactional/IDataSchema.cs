/*
 * Declares a schema that exposes its connection, can be refreshed, and lists tables through a
 * cursor.
 */
namespace Sage.Data.CRE.Transactional
{
	public interface IDataSchema
	{
		IDataConnection	Connection
		{
			get;
		}

		void Refresh();

		IDataCursor Tables();
	}
}
