/*
 * Declares a numbered record with its dictionary and NumRecords, keyed navigation, locking,
 * insert, update and delete, notes and links attachments, field access by number, and switches for
 * record-level security. Compared with IVirtualHeader, it adds positional fetches, record locking
 * and attachment handling.
 */
using System.Collections;

namespace Sage.Data.CRE.Transactional
{
	public interface IVirtualRecord : IVirtualBaseRecord
	{
		int RecordNum
		{
			get;
		}
		
		IVirtualDictionary Dictionary
		{
			get;
		}
		
		int NumRecords
		{
			get;
		}

		bool IsCustom();

		/// <summary>
		/// Every fetch except FetchDefaults takes the key number to navigate by and a doLock flag.
		/// </summary>
		bool FetchFirst(int keyNum, bool doLock);

		bool FetchNext(int keyNum, bool doLock);

		bool FetchPrevious(int keyNum, bool doLock);

		bool FetchLast(int keyNum, bool doLock);

		bool FetchCurrent(int keyNum, bool doLock);

		bool FetchEQ(int keyNum, bool doLock);

		bool FetchGT(int keyNum, bool doLock);

		bool FetchGE(int keyNum, bool doLock);

		bool FetchDefaults();

		bool LockRecord();

		bool UnlockAllRecords();

		void Clear();

		void Insert();

		void Update();

		void Delete();

		ArrayList GetNotes(bool doLock);

		void PutNotes(string notes);

		void FreeNotes();

		ArrayList GetLinks(bool doLock);

		void PutLinks(string links);

		void FreeLinks();

		bool HasAttachments();

		object GetField(int fieldNum);

		void PutField(int fieldNum, object val);

		void EnableRLS(ArrayList listOfFileAndAuthNumbers);

		void DisableRLS(ArrayList listOfFileAndAuthNumbers);
		
		string Description();

		string FileName();
	}
}
