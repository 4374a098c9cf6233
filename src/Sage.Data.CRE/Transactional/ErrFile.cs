/*
 * Empty internal class that holds only a parameterless constructor.
 */
namespace Sage.Data.CRE.Transactional
{
	internal class ErrFile
	{
		
		public ErrFile()
		{
		}
	}
}
