namespace Sage.Data.CRE.Transactional
{
	/// <summary>
	/// Record catalog structure.
	/// </summary>
	public struct RecordDef
	{
		/// <summary>
		/// The file id portion of the primary key.
		/// </summary>
		[Field("FILE_ID", 1, Key=true)]
		public int FileID;
		/// <summary>
		/// The record id portion of the primary key.
		/// </summary>
		[Field("RECORD_ID", 2, Key=true)]
		public int RecordID;
		/// <summary>
		/// Record description.
		/// </summary>
		[Field("RECORD_DESCRIPTION", 3)]
		public string RecordDescription;
		[Field("KEY_DESCRIPTION", 4)]
		public string KeyDescription;
		[Field("FILE_CODE", 5)]
		public int FileCode;
		/// <summary>
		/// The record number, part of the primary key in the CTREE catalog.
		/// </summary>
		[Field("RECORD_NUM", 6)]
		public int RecordNum;
		[Field("NUM_RANGE_LEVELS", 7)]
		public int NumRangeLevels;
		[Field("NUM_TOTAL_LEVELS", 8)]
		public int NumTotalLevels;
		/// <summary>
		/// When set to 1 (or true), will cause the conversion to write audit trail records
		/// when rows are added, deleted, or updated.
		/// </summary>
		[Field("AUDIT_TRAIL", 9)]
		public bool	AuditTrail;
		[Field("ATTACHMENTS", 10)]
		public bool	Attachments;
		/// <summary>
		/// When set to 1 (or true), will cause data written to this record to not
		/// be shown on reports (reports cannot access the information).
		/// </summary>
		[Field("NO_REPORT", 11)]
		public bool	NoReport;
		/// <summary>
		/// Not used.
		/// </summary>
		[Field("ODBC_OPTIONS", 12)]
		public int	OdbcOptions;
		/// <summary>
		/// Not used.
		/// </summary>
		[Field("DP_OPTIONS", 13)]
		public int	DpOptions;
		/// <summary>
		/// Not used.
		/// </summary>
		[Field("COUNTRY_CODE", 14)]
		public int	CountryCode;
		/// <summary>
		/// True if this record is used only in the Extended edition.
		/// </summary>
		[Field("EXTENDED_EDITION_ONLY", 15)]
		public bool	ExtendedEditionOnly;
		[Field("CUSTOM_RECORD", 16)]
		public bool	CustomRecord;
		[Field("START_FIELD", 17)]
		public int	StartField;
		[Field("NUM_FIELDS", 18)]
		public int	NumFields;
		[Field("NUM_KEY_FIELDS", 19)]
		public int	NumKeyFields;
		[Field("NUM_DATA_FIELDS", 20)]
		public int	NumDataFields;
		[Field("WRITE_OPTIMIZE", 21)]
		public int	WriteOptimize;
		/// <summary>
		/// The table name that corresponds to this record....
		/// </summary>
		[Field("INTERNAL_TABLENAME", 1001, Internal=true)]
		public string tableName;   //not in ctree catalog..
	}
}
