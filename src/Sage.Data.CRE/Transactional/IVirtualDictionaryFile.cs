/*
 * Base of IVirtualDataFile: a file opened by name and mode that exposes its number and its
 * dictionary.
 */
namespace Sage.Data.CRE.Transactional
{
	public interface IVirtualDictionaryFile
	{
		string FileName
		{
			get;
		}
		
		CursorMode Mode
		{
			get;
		}
		
		int FileNum
		{
			get;
		}
		
		IVirtualDictionary Dictionary
		{
			get;
		}
		
		void Open(string filename, CursorMode mode);
		
		void Close();
	}
}
