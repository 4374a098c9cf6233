/*
 * A numbered header with dictionary access, fetch with optional lock, release, per-field get and
 * put by number, and Update.
 */
namespace Sage.Data.CRE.Transactional
{
	public interface IVirtualHeader : IVirtualBaseRecord
	{
		int HeaderNum
		{
			get;
		}

		IVirtualDictionary Dictionary
		{
			get;
		}

		bool FetchCurrent(bool doLock);

		void ReleaseCurrent();

		void Update();

		object GetField(int fieldNum);

		void PutField(int fieldNum, object val);
	}
}
