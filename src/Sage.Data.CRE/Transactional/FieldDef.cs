namespace Sage.Data.CRE.Transactional
{

	/// <summary>
	/// Field catalog structure.
	/// </summary>
	public struct FieldDef
	{
		/// <summary>
		/// The file id portion of the primary key.
		/// </summary>
		[Field("FILE_ID", 1, Key=true)]
		public int	FileId;
		/// <summary>
		/// The field id portion of the primary key.
		/// </summary>
		[Field("FIELD_ID", 2, Key=true)]
		public int FieldId;
		/// <summary>
		/// Field name.
		/// </summary>
		[Field("FIELD_NAME", 3)]
		public string FieldName;
		/// <summary>
		/// Field description.
		/// </summary>
		[Field("FIELD_DESCRIPTION", 4)]
		public string FieldDescription;
		/// <summary>
		/// Defines which class the field is to be placed in.
		/// </summary>
		/// <remarks>
		/// Possible values:
		/// <list type="bullet">
		/// <item>
		/// <description>1 - Attribute</description>
		/// </item>
		/// <item>
		/// <description>2 - Element</description>
		/// </item>
		/// </list>
		/// </remarks>
		[Field("CLASS_TYPE", 5)]
		public int ClassType;
		/// <summary>
		/// Number of the class the field is to be placed on. Changing this field effectively moves a field to another class.
		/// </summary>
		[Field("CLASS_NUM", 6)]
		public int ClassNum;
		/// <summary>
		/// The type of field being defined.
		/// </summary>
		/// <remarks>
		/// Valid Values:
		/// <list type="bullet">
		/// <item>
		/// <description>A - Alphabetic</description>
		/// </item>
		/// <item>
		/// <description>E - Enumerated</description>
		/// </item>
		/// <item>
		/// <description>N - Numeric</description>
		/// </item>
		/// <item>
		/// <description>D - Date (Month/Year)</description>
		/// </item>
		/// <item>
		/// <description>M - Month (Name)</description>
		/// </item>
		/// <item>
		/// <description>O - Month (Number)</description>
		/// </item>
		/// <item>
		/// <description>I - Date (Stamp)</description>
		/// </item>
		/// <item>
		/// <description>T - Time</description>
		/// </item>
		/// <item>
		/// <description>Y - Time (Stamp)</description>
		/// </item>
		/// </list>
		/// </remarks>
		[Field("FIELD_TYPE", 7)]
		public string FieldType;
		/// <summary>
		/// Specifies the maximum character length of the field.
		/// </summary>
		[Field("FIELD_LENGTH", 8)]
		public int FieldLength;
		/// <summary>
		/// Delperately important... if this is a primary key field, this will be true, otherwise it
		/// will be false. 
		/// </summary>
		[Field("PRIMARY_KEY_FIELD", 9)]
		public bool PrimaryKeyField;
		/// <summary>
		/// Specifies the possibilities for correspondence.
		/// </summary>
		/// <remarks>
		/// Possibile Values:
		/// <list type="bullet">
		/// <item>
		/// <description>0 - None</description>
		/// </item>
		/// <item>
		/// <description>1 - Optional</description>
		/// </item>
		/// <item>
		/// <description>2 - Required</description>
		/// </item>
		/// </list>
		/// </remarks>
		[Field("CORRESPONDENCE_CODE", 10)]
		public int CorrespondenceCode;
		/// <summary>
		/// Formatted... 
		/// </summary>
		[Field("FORMATTED", 11)]
		public bool Formatted;
		/// <summary>
		/// No idea what this field is used for....
		/// </summary>
		[Field("SECTION_NUM", 12)]
		public int SectionNumber;
		/// <summary>
		/// Miscellaneous... 
		/// </summary>
		[Field("MISCELLANEOUS", 13)]
		public bool Miscellaneous;
		/// <summary>
		/// Plural description, not reported, and not used by anything being converted.. 
		/// </summary>
		[Field("PLURAL_DESCRIPTION", 14)]
		public bool PluralDescription;
		/// <summary>
		/// No idea what this field is used for....
		/// </summary>
		[Field("DESCRIPTION_BREAK", 15)]
		public int DescriptionBreak;
		/// <summary>
		/// Not used...
		/// </summary>
		[Field("DEFAULT_WIDTH", 16)]
		public int DefaultWidth;
		/// <summary>
		/// Not used.... 
		/// </summary>
		[Field("MIN_HEAD_WIDTH", 17)]
		public int MinHeadWidth;
		/// <summary>
		/// Not used... 
		/// </summary>
		[Field("COUNTRY_CODE", 18)]
		public int CountryCode;
		/// <summary>
		/// Instructs report writer not to report this field....
		/// </summary>
		[Field("NO_REPORT", 19)]
		public bool NoReport;
		/// <summary>
		/// Not used...
		/// </summary>
		[Field("ODBC_OPTIONS", 20)]
		public int OdbcOptions;
		/// <summary>
		/// If set to 1 (or true), when a user changes the field value,
		/// the system will record the change in the audit trail. 
		/// </summary>
		[Field("AUDIT_REQUIRED", 21)]
		public bool AuditRequired;
		/// <summary>
		/// Instructs report writer not to allow this field to be deleted....
		/// </summary>
		[Field("NO_DELETE", 22)]
		public bool NoDelete;
		/// <summary>
		/// Not sure which conversions, if any, require this. But, Verify
		/// instructs the system to display a message based on the Verify
		/// Message storeds in the TEXT_GENERAL table.
		/// </summary>
		[Field("VERIFY", 23)]
		public bool Verify;
		/// <summary>
		/// Setting the value to true will instruct the system that this
		/// field is required. 
		/// </summary>
		[Field("REQUIRED", 24)]
		public bool Required;
		/// <summary>
		/// Not used...
		/// </summary>
		[Field("EXTENDED_EDITION_ONLY", 25)]
		public bool ExtendedEditionOnly;
		/// <summary>
		/// Not used...
		/// </summary>
		[Field("ALPHA_TEXT_TYPE", 26)]
		public int AlphaTextType;
		/// <summary>
		/// Not used...
		/// </summary>
		[Field("ALPHA_RIGHT_JUSTIFY", 27)]
		public bool AlphaRightJustify;
		/// <summary>
		/// Not used...
		/// </summary>
		[Field("ALPHA_CAPITALS", 28)]
		public bool AlphaCapitals;
		/// <summary>
		/// Not used, no conversions
		/// are using...
		/// </summary>
		[Field("ALPHA_SWITCH_NAME", 29)]
		public bool AlphaSwitchName;
		/// <summary>
		/// Not used.. 
		/// </summary>
		[Field("ALPHA_CHOICE", 30)]
		public bool AlphaChoice;
		/// <summary>
		/// Used in a couple fields related to "Date Changed" -
		/// one of the list of fields a user can report on.
		/// </summary>
		[Field("ALPHA_OPERATOR_STAMP", 31)]
		public bool AlphaOperatorStamp;
		/// <summary>
		/// Used on fields that use decimals, such as
		/// amount fields in AR Invoice, etc.
		/// </summary>
		[Field("NUMERIC_DECIMAL_PLACES", 32)]
		public int NumericDecimalPlaces;
		/// <summary>
		/// Not used...
		/// </summary>
		[Field("NUMERIC_SUPPRESS_PLACES", 33)]
		public int NumericSuppressPlaces;
		/// <summary>
		/// Not used...
		/// </summary>
		[Field("NUMERIC_SIGNED", 34)]
		public bool NumericSigned;
		/// <summary>
		/// Not used...
		/// </summary>
		[Field("NUMERIC_PERCENT", 35)]
		public bool NumericPercent;
		/// <summary>
		/// Not used...
		/// </summary>
		[Field("NUMERIC_TOTAL", 36)]
		public bool NumericTotal;
		/// <summary>
		/// Not used...
		/// </summary>
		[Field("NUMERIC_COMMAS", 37)]
		public bool NumericCommas;
		/// <summary>
		/// Not used...
		/// </summary>
		[Field("NUMERIC_PRINT_ZERO", 38)]
		public bool NumericPrintZero;
		/// <summary>
		/// Not used...
		/// </summary>
		[Field("NUMERIC_NON_ZERO", 39)]
		public bool NumericNonZero;
		/// <summary>
		/// Not used...
		/// </summary>
		[Field("DATE_MONTH_YEAR", 40)]
		public bool DateMonthYear;
		/// <summary>
		/// Not used...
		/// </summary>
		[Field("DATE_STAMP", 41)]
		public bool DateStamp;
		/// <summary>
		/// Not used...
		/// </summary>
		[Field("TIME_ELAPSED", 42)]
		public bool TimeElapsed;
		/// <summary>
		/// Not used...
		/// </summary>
		[Field("TIME_STAMP", 43)]
		public bool TimeStamp;
		/// <summary>
		/// Not used...
		/// </summary>
		[Field("NUM_ITEMS", 44)]
		public int NumItems;
		/// <summary>
		/// Not used...
		/// </summary>
		[Field("INITIAL_VALUE", 45)]
		public int InitialValue;
		/// <summary>
		/// Not used...
		/// </summary>
		[Field("BYTES", 46)]
		public int Bytes;
		/// <summary>
		/// Not used...
		/// </summary>
		[Field("CUSTOM_FIELD", 47)]
		public bool CustomField;
		/// <summary>
		/// Not used...
		/// </summary>
		[Field("ENCRYPTED", 48)]
		public bool Encrypted;
		/// <summary>
		/// Not used...
		/// </summary>
		[Field("SORT_FLAG", 49)]
		public int SortFlag;
		/// <summary>
		/// Internal reference to the file manager for the field.
		/// </summary>
		[Field("INTERNAL_IFileManager", 1001, Internal=true)]
		public object	FileManager;
		/// <summary>
		/// Internal reference to the data type for the field,
		/// based on FIELD_TYPE.
		/// </summary>
		[Field("INTERNAL_DataType", 1002, Internal=true)]
		public System.Type DataType;
	}
}
