namespace Sage.Data.CRE.Transactional
{
	/// <summary>
	/// The authdef structure is a model encapsulation of the authorization manager's
	/// interface.
	/// </summary>
	public struct AuthDef
	{
		/// <summary>
		/// AuthDef.FileID.
		/// </summary>
		[Field("FILE_ID", 1, Key = true)]
		public int FileID;

		/// <summary>
		/// AuthDef.AuthID.
		/// </summary>
		[Field("AUTH_ID", 2, Key = true)]
		public int AuthID;

		/// <summary>
		/// AuthDef.AuthDescription.
		/// </summary>
		[Field("AUTH_DESCRIPTION", 3)]
		public string AuthDescription;

		/// <summary>
		/// AuthDef.RecordNum.
		/// </summary>
		[Field("RECORD_NUM", 4)]
		public int RecordNum;

		/// <summary>
		/// AuthDef.FileCode.
		/// </summary>
		[Field("FILE_CODE", 5)]
		public int FileCode;

		/// <summary>
		/// AuthDef.AuthType.
		/// </summary>
		[Field("AUTH_TYPE", 6)]
		public int AuthType;

		/// <summary>
		/// AuthDef.SecFileAbbr.
		/// </summary>
		[Field("SEC_FILE_ABBR", 7)]
		public string SecFileAbbr;

		/// <summary>
		/// AuthDef.SecNum.
		/// </summary>
		[Field("SEC_NUM", 8)]
		public int SecNum;

		/// <summary>
		/// AuthDef.NumFields.
		/// </summary>
		[Field("NUM_FIELDS", 9)]
		public int NumFields;

		/// <summary>
		/// AuthDef.FieldNum1.
		/// </summary>
		[Field("FIELD_NUM_1", 10)]
		public int FieldNum1;

		/// <summary>
		/// AuthDef.FieldNum2.
		/// </summary>
		[Field("FIELD_NUM_2", 11)]
		public int FieldNum2;

		/// <summary>
		/// AuthDef.FieldNum3.
		/// </summary>
		[Field("FIELD_NUM_3", 12)]
		public int FieldNum3;

		/// <summary>
		/// AuthDef.FieldNum4.
		/// </summary>
		[Field("FIELD_NUM_4", 13)]
		public int FieldNum4;

		/// <summary>
		/// AuthDef.FieldNum5.
		/// </summary>
		[Field("FIELD_NUM_5", 14)]
		public int FieldNum5;

		/// <summary>
		/// AuthDef.FieldNum6.
		/// </summary>
		[Field("FIELD_NUM_6", 15)]
		public int FieldNum6;

		/// <summary>
		/// AuthDef.FieldNum7.
		/// </summary>
		[Field("FIELD_NUM_7", 16)]
		public int FieldNum7;

		/// <summary>
		/// AuthDef.FieldNum8.
		/// </summary>
		[Field("FIELD_NUM_8", 17)]
		public int FieldNum8;

		/// <summary>
		/// AuthDef.FieldNum9.
		/// </summary>
		[Field("FIELD_NUM_9", 18)]
		public int FieldNum9;

		/// <summary>
		/// AuthDef.FieldNum10.
		/// </summary>
		[Field("FIELD_NUM_10", 19)]
		public int FieldNum10;

		/// <summary>
		/// AuthDef.MultipleAuthRows.
		/// </summary>
		[Field("MULTIPLE_AUTH_ROWS", 20)]
		public bool MultipleAuthRows;

		/// <summary>
		/// AuthDef.PassAuthAllRows.
		/// </summary>
		[Field("PASS_AUTH_ALL_ROWS", 21)]
		public bool PassAuthAllRows;
	}
}
