/*
 * Declares internal string constants, some upper-case codes and some mixed-case names, that other
 * code can refer to instead of repeating the literals.
 */
namespace Sage.Data.CRE
{
	internal sealed class InternalConstants
	{
		public const string FileName = "FILENAME";
		public const string FileId = "FILE_ID";
		public const string Extension = "EXTENSION";
		
		// correspondence fields.
		public const string SectionPunctuation = "CNPUNCT";
		public const string Section = "SECTION";
		public const string SectionLength = "CSLEN";
		public const string FieldCode = "FLDCODE";
		/// <summary>
		/// Unlike the upper-case codes above, these values are mixed-case, so an ordinal or default
		/// string comparison against them is case-sensitive.
		/// </summary>
		public const string CorrespondenceCode = "CorrespondenceCode";
		public const string Formatted = "Formatted";
		public const string SectionNumber = "SectionNumber";

        public const string Description = "DESCRIPTION";

		public const string AlphaChoice = "AlphaChoice";
	}
}
