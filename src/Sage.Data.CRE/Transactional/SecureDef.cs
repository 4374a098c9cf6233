/*
 * Catalog row keyed by FILE_ID and SECURE_ID that stores a record number, several field and header
 * numbers, and an Indirect flag with an indirect file abbreviation and secure number.
 */
namespace Sage.Data.CRE.Transactional
{
	public struct SecureDef
	{
		[Field("FILE_ID", 1, Key=true)]
		public int FileID;
		[Field("SECURE_ID", 2, Key=true)]
		public int SecureID;
		[Field("SECURE_DESCRIPTION", 3)]
		public string SecureDescription;
		[Field("RECORD_NUM", 4)]
		public int RecordNum;
		[Field("SECURE_ID_FIELD_NUM", 5)]
		public int SecureIDFieldNum;
		[Field("ENABLED_HEADER_NUM", 6)]
		public int EnabledHeaderNum;
		[Field("ENABLED_FIELD_NUM", 7)]
		public int EnabledFieldNum;
		[Field("DESC_FIELD_NUM", 8)]
		public int DescFieldNum;
		[Field("INDIRECT", 9)]
		public bool Indirect;
		[Field("INDIRECT_SECURE_FILE_ABBR", 10)]
		public string IndirectSecureFileAbbr;
		[Field("INDIRECT_SECURE_NUM", 11)]
		public int IndirectSecureNum;
	}
}
