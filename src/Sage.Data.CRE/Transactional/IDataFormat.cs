/*
 * Declares conversion between stored and formatted text for a field code and section number, plus
 * section extraction and counting.
 */
namespace Sage.Data.CRE.Transactional
{
	public interface IDataFormat
	{
		string FormatField(int fieldcode, int sectionnumber, string data);
		
		string UnformatField(int fieldcode, int sectionnumber, string data);
		
		string GetSection(int fieldcode, int sectionnumber, int section, string data);
		
		short GetNumSections(int fieldcode);
	}
}
