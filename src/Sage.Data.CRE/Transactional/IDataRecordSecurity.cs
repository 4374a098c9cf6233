/*
 * Declares EnableRLS and DisableRLS, each given an ArrayList of file and auth numbers.
 */
using System.Collections;

namespace Sage.Data.CRE.Transactional
{
	public interface IDataRecordSecurity
	{
		void EnableRLS(ArrayList listOfFileAndAuthNumbers);

		void DisableRLS(ArrayList listOfFileAndAuthNumbers);
	}
}
