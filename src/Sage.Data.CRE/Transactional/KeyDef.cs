/*
 * Catalog row describing one key of a file, with FILE_ID and KEY_ID marked Key=true so that the
 * pair identifies it. It stores the record number the key belongs to and a field count followed by
 * fixed field-number slots. It ends with range and total level counts and flags for omitted nulls,
 * duplicates, reporting, inactivity and custom keys.
 */
namespace Sage.Data.CRE.Transactional
{
	public struct KeyDef
	{
		[Field("FILE_ID", 1, Key=true)]
		public int FileID;
		[Field("KEY_ID", 2, Key=true)]
		public int KeyID;
		[Field("KEY_DESCRIPTION", 3)]
		public string KeyDescription;
		[Field("RECORD_NUM", 4)]
		public int RecordNum;
		/// <summary>
		/// Counts how many of the fixed FieldNum slots below are in use. The structure has fifteen
		/// slots, so a key with more fields cannot be described by it.
		/// </summary>
		[Field("NUM_FIELDS", 5)]
		public int NumFields;
		[Field("FIELD_NUM_1", 6)]
		public int FieldNum1;
		[Field("FIELD_NUM_2", 7)]
		public int FieldNum2;
		[Field("FIELD_NUM_3", 8)]
		public int FieldNum3;
		[Field("FIELD_NUM_4", 9)]
		public int FieldNum4;
		[Field("FIELD_NUM_5", 10)]
		public int FieldNum5;
		[Field("FIELD_NUM_6", 11)]
		public int FieldNum6;
		[Field("FIELD_NUM_7", 12)]
		public int FieldNum7;
		[Field("FIELD_NUM_8", 13)]
		public int FieldNum8;
		[Field("FIELD_NUM_9", 14)]
		public int FieldNum9;
		[Field("FIELD_NUM_10", 15)]
		public int FieldNum10;
		[Field("FIELD_NUM_11", 16)]
		public int FieldNum11;
		[Field("FIELD_NUM_12", 17)]
		public int FieldNum12;
		[Field("FIELD_NUM_13", 18)]
		public int FieldNum13;
		[Field("FIELD_NUM_14", 19)]
		public int FieldNum14;
		[Field("FIELD_NUM_15", 20)]
		public int FieldNum15;
		[Field("FILE_CODE", 21)]
		public int FileCode;
		[Field("NUM_RANGE_LEVELS", 22)]
		public int NumRangeLevels;
		[Field("NUM_TOTAL_LEVELS", 23)]
		public int NumTotalLevels;
		[Field("OMIT_NULLS", 24)]
		public bool OmitNulls;
		[Field("DUPLICATES", 25)]
		public bool Duplicates;
		[Field("NO_REPORT", 26)]
		public bool NoReport;
		/// <summary>
		/// IVirtualDataFile and IVirtualDataFolder also expose ActivateKey and IsKeyActive, which
		/// address keys by number.
		/// </summary>
		[Field("INACTIVE", 27)]
		public bool Inactive;
		[Field("CUSTOM_KEY", 28)]
		public bool CustomKey;
	}
}
