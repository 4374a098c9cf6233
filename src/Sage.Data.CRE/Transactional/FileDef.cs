namespace Sage.Data.CRE.Transactional
{
	/// <summary>
	/// Used to identify various types of data files.
	/// </summary>
	public struct FileDef
	{
		/// <summary>
		/// The ID of the file.
		/// </summary>
		[Field("FILE_ID", 1, Key=true)]
		public int FileID;
		/// <summary>
		/// Descriptive name for the file.
		/// </summary>
		[Field("FILE_DESCRIPTION", 2)]
		public string FileDescription;
		/// <summary>
		/// The three-letter abbreviation for this file, prefixed by a
		/// two-letter application abbreviation.
		/// </summary>
		/// <remarks>
		/// For example, the Accounting General file is abbreviated "GL".
		/// When combined with the two-character Application abbreviation
		/// for Accounting, "GL" becomes "GLGL", which is the File GL
		/// for the General Ledger Application (GL).
		/// </remarks>
		[Field("APP_ABBR", 3)]
		public string AppAbbr;
		/// <summary>
		/// The version of the product this file is a part of.
		/// </summary>
		[Field("APP_VERSION", 4)]
		public string AppVersion;
		/// <summary>
		/// The type of File.
		/// </summary>
		/// <remarks>
		/// Possible values Are
		/// <list type="bullet">
		/// <item>
		/// <description>'C' - custom</description>
		/// </item>
		/// <item>
		/// <description>'S' - standard</description>
		/// </item>
		/// </list>
		/// </remarks>
		[Field("FILE_TYPE", 5)]
		public char FileType;
		/// <summary>
		/// The File code number.
		/// </summary>
		[Field("FILE_CODE", 6)]
		public int FileCode;
		/// <summary>
		/// Country ID for this file.
		/// </summary>
		[Field("COUNTRY_CODE", 7)]
		public int CountyCode;
		/// <summary>
		/// Language ID for this file.
		/// </summary>
		[Field("LANGUAGE_ID", 8)]
		public int LanguageID;
		/// <summary>
		/// Tells the system that this file contains the ERP
		/// organizational structure dictionary.
		/// </summary>
		[Field("IS_DCT_FILE", 9)]
		public bool DctFile;
		/// <summary>
		/// Not used. Not the same this as SecurityId, which is the former
		/// name of OrganizationId.
		/// </summary>
		[Field("SECURITY_ID", 10, Ignore=true)]
		public string SecurityID;
		/// <summary>
		/// Not used, as the data has been moved to the Setup Database.
		/// </summary>
		[Field("PASSWORD", 11, Ignore=true)]
		public string Password;
		/// <summary>
		/// The actual file name. This may or may not be the same as the
		/// abbreviation for this file, FILE_ID, prefixed with a
		/// two-character alphabetical application abbreviation.
		/// </summary>
		[Field("FILENAME", 12)]
		public string FileName;
		/// <summary>
		/// Not used.
		/// </summary>
		[Field("NUM_HEADERS", 13)]
		public int NumHeaders;
		/// <summary>
		/// Not used.
		/// </summary>
		[Field("NUM_RECORDS", 14)]
		public int NumRecords;
		/// <summary>
		/// Not used.
		/// </summary>
		[Field("NUM_ALT_KEYS", 15)]
		public int NumAltKeys;
		/// <summary>
		/// Not used.
		/// </summary>
		[Field("NUM_FIELDS", 16)]
		public int NumFields;
		/// <summary>
		/// Not used.
		/// </summary>
		[Field("NUM_SECURE_DEFS", 17)]
		public int NumSecureDefs;
		/// <summary>
		/// Not used.
		/// </summary>
		[Field("NUM_AUTH_DEFS", 18)]
		public int NumAuthDefs;
		/// <summary>
		/// Used during development to bypass E-Security. Should never be
		/// 1 (true) in production.
		/// </summary>
		[Field("AUTH_DEVEL_FLAGS", 19)]
		public int AuthDevelFlags;
		/// <summary>
		/// Used to ensure that this file has been initialized, may help
		/// prevent database corruption.
		/// </summary>
		[Field("INTERNAL_VERSION", 20)]
		public int InternalVersion;
	}
}
