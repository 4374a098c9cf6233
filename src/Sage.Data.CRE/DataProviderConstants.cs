using Sage.Data.CRE.Exceptions;

namespace Sage.Data.CRE
{
	/// <summary>
	/// Class containing all Data Provider constant definitions.
	/// 
	/// Any changes to this file must be coordinated with the
	/// Dictionaries in order to provide data access.
	/// </summary>
	/// <remarks></remarks>
	public static class DataProviderConstants
	{
        /// <summary>
        /// Syscmd Answers
        /// Command answers to Uafx syscmd calls
        /// FYI definitions:
        /// LINKS: instructions on how to link data together ;Answer includes LinkClause parameter ;Answer includes LinkDirectives parameter
        /// </summary>
        public static string LINKS
        {
            get { return ProviderConstants.LINKS; }
        }
        public static string DEFAULT_VALUES
        {
            get { return ProviderConstants.DEFAULT_VALUES; }
        }
        public static string NOTES
        {
            get { return ProviderConstants.NOTES; }
        }
	}
}
