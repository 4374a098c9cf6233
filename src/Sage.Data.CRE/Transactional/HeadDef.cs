namespace Sage.Data.CRE.Transactional
{
	/// <summary>
	/// Header catalog structure.
	/// </summary>
	public struct HeadDef
	{
		/// <summary>
		/// The file id portion of the primary key.
		/// </summary>
		[Field("FILE_ID", 1, Key=true)]
		public int FileID;
		/// <summary>
		/// The header id portion of the primary key.
		/// </summary>
		[Field("HEADER_ID", 2, Key=true)]
		public int HeaderID;
		/// <summary>
		/// Header description.
		/// </summary>
		[Field("HEADER_DESCRIPTION", 3)]
		public string HeaderDescription;
		[Field("START_FIELD", 4)]
		public int StartField;
		[Field("NUM_FIELDS", 5)]
		public int NumFields;
		/// <summary>
		/// If set to 1 (or true), when a user changes any field value in this
		/// header, the system will record the change in the audit trail. 
		/// </summary>
		[Field("AUDIT_TRAIL", 6)]
		public bool	AuditTrail;
		[Field("NO_REPORT", 7)]
		public bool	NoReport;
		[Field("ODBC_OPTIONS", 8)]
		public int	OdbcOptions;
		/// <summary>
		/// Not used...
		/// </summary>
		[Field("DP_OPTIONS", 9, Ignore=true)]
		public int	DpOptions;
		/// <summary>
		/// Not used...
		/// </summary>
		[Field("COUNTRY_CODE", 10)]
		public int	CountryCode;
		/// <summary>
		/// Not used...
		/// </summary>
		[Field("EXTENDED_EDITION_ONLY", 11, Ignore=true)]
		public bool ExtendedEditionOnly;
		[Field("CUSTOM_HEADER", 12)]
		public bool	CustomHeader;
		/// <summary>
		/// The table name that corresponds to this header....
		/// </summary>
		[Field("INTERNAL_TABLENAME", 1001, Internal=true)]
		public string tableName;   //not in ctree catalog..
	}
}
