/*
 * Extends a dictionary file with a transaction group, header and record data, creation, an Open
 * overload that takes a group, a mode and an incompatibility flag, and key activation.
 */
namespace Sage.Data.CRE.Transactional
{
	public interface IVirtualDataFile : IVirtualDictionaryFile
	{
		int TransactionGroup
		{
			get;
		}

		IVirtualData Data
		{
			get;
		}

		void Create(string filename, string dictname, int languageID, int fileCode, int transactionGroup, CursorMode mode);
		
		void Open(string filename, int tranGroup, CursorMode mode, bool open_incompatible);
		
		int ActivateKey(int keyNumber, bool activate);
		
		int IsKeyActive(int keynumber, out bool result);		
	}
}
