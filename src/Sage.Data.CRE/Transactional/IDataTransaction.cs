/*
 * Declares a transaction that exposes its connection and mode and offers Commit and Rollback.
 */
namespace Sage.Data.CRE.Transactional
{
	public interface IDataTransaction
	{
		IDataConnection Connection
		{
			get;
		}

		TransactionMode Mode
		{
			get;
		}

		void Commit();

		void Rollback();
	}
}
