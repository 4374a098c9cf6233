/*
 * Declares argument-free insert, update and delete operations that act on the implementer's own
 * state.
 */
namespace Sage.Data.CRE.Transactional
{
	public interface IDataChange
	{
		void Insert();
		void Update();
		void Delete();
	}
}
