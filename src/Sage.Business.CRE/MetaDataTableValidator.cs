using System;
using System.Data;
using System.Xml;
using System.Xml.Serialization;
using System.Reflection;
using System.Threading;
using System.Collections;
using System.Collections.Specialized;
using System.Resources;
using Sage.Data.CRE;
using Sage.Data.MetaData;
using System.ComponentModel;
using Sage.AOF;
using Sage.Messaging;
using Sage.Diagnostics;

namespace Sage.Business.CRE
{
	#region MetaData Validation Class

	/// <summary>
	/// This class can check that every field in a CRE data table is of the correct datatype
	/// and length and that every required field is present.
	/// </summary>
    internal class MetaDataTableValidator
	{
        // Special returns from Attributes Service field types
        private const string X_SOCSEC = "X_SOCSEC";
		// The table from which to retrieve metadata
		private string _sourceTableName;
		// A cache of fields we can't find in metadata
		private StringCollection _bogusFieldCache = new StringCollection();
		// Required fields that are not defined as such in Application Dictionary Manager
		private StringCollection _additionalRequiredFields = new StringCollection();
		// Allow for the setting of signed numeric values
		private Hashtable _signedNumericOverrides = new Hashtable();
		private Hashtable _minimumValueOverrides = new Hashtable();
		private Hashtable _maximumValueOverrides = new Hashtable();
		// Our resource manager
		ResourceManager _resourceManager;
		// Our metadata loader
        private MetaDataLoader _metaDataLoader = new MetaDataLoader();
		// Our instance of the formatting logic
		private FormattingService _formattingService;
		
		/// <summary>
		/// constructor
		/// </summary>
		public MetaDataTableValidator()
		{
		}
		/////////////////////////// Public Methods /////////////////////////
		/// <summary>
		/// Validates every changed field of a datarow according to its table definition.
		/// </summary>
		/// <param name="row">The row to validate.</param>
		public void ValidateAllDirtyFields(DataRow row)
		{
			foreach (DataColumn c in row.Table.Columns)
			{
				if(ColumnHasChanged(row, c))
				{
					if (GetMetaDataField(c.ColumnName) != null)
					{
						ValidateColumn(row, c, row[c, DataRowVersion.Current]);
					}
				}
			}
		}
		/// <summary>
		/// This method validates a proposed column value against the column's metadata.
		/// </summary>
		/// <param name="row">The row being validated.</param>
		/// <param name="col">The column being validated.</param>
		/// <param name="proposedValue">The value to check.</param>
		public void ValidateColumn(DataRow row, DataColumn col, object proposedValue)
		{
			IDataField field = GetMetaDataField(col.ColumnName);
			if (field != null)
			{
				if (field.DataType == typeof(string))
				{
					ValidateStringField(field, row, col, proposedValue);
					return;
				}
				if (field.DataType == typeof(UInt16) ||
					field.DataType == typeof(UInt32) ||
					field.DataType == typeof(Int16) ||
					field.DataType == typeof(Int32) ||
					field.DataType == typeof(byte) ||
					field.DataType == typeof(sbyte))
				{
					ValidateIntegerField(field, row, col, proposedValue);
					return;
				}
				if (field.DataType == typeof(Double))
				{
					ValidateDoubleField(field, row, col, proposedValue);
					return;
				}
			}
		}
		/// <summary>
		/// This method validates that a column is allowed to be changed.
		/// </summary>
		/// <param name="row">The row being validated.</param>
		/// <param name="col">The column being validated.</param>
		/// <param name="proposedValue">The value to check.</param>
		public void ValidateColumnCanChange(DataRow row, DataColumn col, object proposedValue)
		{
            IDataField field = GetMetaDataField(col.ColumnName);
            if ((field != null) && (proposedValue != null) && field.IsKeyColumn)
            {
                if (row.RowState == DataRowState.Unchanged || row.RowState == DataRowState.Modified)
                {
                    if (!proposedValue.Equals(row[col, DataRowVersion.Original]))
                    {
                        ReportError(row, col, GetResourceString("ValidateColumnCanChangeError"), DataRowAction.Nothing, Sage.Data.AOF.RowColumnException.MessageHint.ProceedCancel);
                    }
                }
            }
		}
		/// <summary>
		/// Checks that a string fits in a field, that its case is correct, and that its value is valid
		/// if the field is an alpha.  If errors are detected, throws a RowColumnException.
		/// </summary>
		/// <param name="field">The metadata field.</param>
		/// <param name="row">The row being validated.</param>
		/// <param name="col">The column being validated.</param>
		/// <param name="proposedValue">The value to check.</param>
		private void ValidateStringField(IDataField field, DataRow row, DataColumn col, object proposedValue)
		{
			string strError = "";
			if (proposedValue != DBNull.Value)
			{
				string proposedString = proposedValue.ToString();
				if (field.CorrespondenceCode != 0)
				{
					if (field.AlphaChoice)
					{
						try
						{
							DataTable table = Formatter.GetCustomListForFieldCode(field.CorrespondenceCode);
							if (table != null && !StringInCustomList(proposedString, table.Rows))
							{
								if (proposedString.Equals(string.Empty))
								{
									if (FieldIsRequired(field, col))
									{
										strError = string.Format(GetResourceString("ValidateAlphaChoiceError"), proposedString);
									}
								}
								else
								{
									strError = string.Format(GetResourceString("ValidateAlphaChoiceError"), proposedString);
								}
							}
						}
						catch { }
					}
					else
					{
						int fieldLength = field.ColumnSize;
						try
						{
							fieldLength = Formatter.GetSectionLength(field.CorrespondenceCode, field.SectionNumber);
							if (fieldLength == 0)
								fieldLength = field.ColumnSize;
							else
								fieldLength += Formatter.GetSectionCount(field.BaseTableName, field.FieldName);
						}
						catch { }
						if (proposedString.Length > fieldLength)
						{
							strError = string.Format(GetResourceString("ValidateStringLengthError"), proposedString, fieldLength);
						}
					}
				}
				else
				{
					int charLength = field.AlphaTextType == 0 ? field.ColumnSize : field.FieldLength;

					if (proposedString.Length > charLength)
					{
						strError = string.Format(GetResourceString("ValidateStringLengthError"),
							proposedString.Substring(0, charLength), charLength);
					}
				}
				if (strError.Length == 0)
				{
					if (field.AlphaCapitals)
					{
						bool bLower = false;
						foreach (char c in proposedString)
						{
							if (Char.IsLower(c))
							{
								bLower = true;
								break;
							}
						}
						if (bLower)
						{
							strError = string.Format(GetResourceString("ValidateStringCaseError"), proposedString);
						}
					}
				}
			}
			ReportError(row, col, strError, DataRowAction.Nothing);
		}
		/// <summary>
		/// Validates an integer field. Throws a RowColumnException if something is wrong.
		/// </summary>
		/// <param name="field">The metadata field.</param>
		/// <param name="row">The row being validated.</param>
		/// <param name="col">The column being validated.</param>
		/// <param name="proposedValue">The value to check.</param>
		private void ValidateIntegerField(IDataField field, DataRow row, DataColumn col, object proposedValue)
		{
			string strError = "";
			if (proposedValue != DBNull.Value)
			{
				if (field.NumItems > 0)
				{
					DataSet dataSet = field.ListData;
					if (dataSet != null)
					{
						DataTable table = dataSet.Tables[0];
						if (table != null)
						{
							DataRow[] rows = table.Select(string.Format("Id='{0}'", proposedValue));
							if (rows.Length <= 0)
							{
								strError = string.Format(GetResourceString("ValidateIntegerItemsError"), proposedValue.ToString().Length == 0 ? "Blank" : proposedValue);
							}
						}
					}
				}
				else
				{
					// This check will take care of some of the N0 checks
					Int64 newValue = Convert.ToInt64(proposedValue);

					string sMin = "";
					string sMax = "";
					Int64 nMin = GetLongMin(field, ref sMin);
					Int64 nMax = GetLongMax(field, ref sMax);
					if (newValue < nMin || newValue > nMax)
					{
						strError = string.Format(GetResourceString("ValueOutOfRange"), sMin, sMax);
					}
				}
			}
			ReportError(row, col, strError, DataRowAction.Nothing);
		}
		/// <summary>
		/// Validates a double field. Throws a RowColumnException if something is wrong.
		/// </summary>
		/// <param name="field">The metadata field.</param>
		/// <param name="row">The row being validated.</param>
		/// <param name="col">The column being validated.</param>
		/// <param name="proposedValue">The value to check.</param>
		private void ValidateDoubleField(IDataField field, DataRow row, DataColumn col, object proposedValue)
		{
			string strError = "";
			if (proposedValue != DBNull.Value)
			{
				double tempValue = Convert.ToDouble(proposedValue);
				double newValue = Math.Round(tempValue, field.NumericDecimalPlaces);
				string sMin="";
				string sMax="";
				double dMin = GetDoubleMin(field, ref sMin);
				double dMax = GetDoubleMax(field, ref sMax);
				if (newValue < dMin || newValue > dMax)
				{
					strError = string.Format(GetResourceString("ValueOutOfRange"), sMin, sMax);
				}
			}
			ReportError(row, col, strError, DataRowAction.Nothing);
		}
		/////////////////////////////////// Required Field Checks ////////////////////////////////
		/// <summary>
		/// Check each of the fields of the row for a required field data problem.
		/// </summary>
		/// <param name="row">The row to check.</param>
		/// <param name="action">The row action reported with any error.</param>
		public void CheckRequiredFields(DataRow row, DataRowAction action)
		{
			foreach (DataColumn c in row.Table.Columns)
			{
				CheckRequiredField(GetMetaDataField(c.ColumnName), c, row, action);
			}
		}
		/// <summary>
		/// Check for required status on a single field.
		/// </summary>
		/// <param name="field">The metadata field, or null.</param>
		/// <param name="column">The column to check.</param>
		/// <param name="row">The row to check.</param>
		/// <param name="action">The row action reported with any error.</param>
		private void CheckRequiredField(IDataField field, DataColumn column, DataRow row, DataRowAction action)
		{
			if (FieldIsRequired(field, column))
			{
				if (!ExistingColumnIsUnchanged(row, column))
				{
					if (column.DataType == typeof(string))
					{
						RequireStringField(column, row, action);
						return;
					}
					if (column.DataType == typeof(UInt16) ||
						column.DataType == typeof(UInt32) ||
						column.DataType == typeof(Int16) ||
						column.DataType == typeof(Int32) ||
						column.DataType == typeof(byte) ||
						column.DataType == typeof(sbyte))
					{
						RequireIntegerField(column, row, action);
						return;
					}
					if (column.DataType == typeof(Double))
					{
						RequireDoubleField(column, row, action);
						return;
					}
					if (column.DataType == typeof(DateTime))
					{
						RequireDateTimeField(column, row, action);
						return;
					}
					if (column.DataType == typeof(bool))
					{
						RequireBooleanField(column, row, action);
						return;
					}
				}
			}
		}
		private static bool ExistingColumnIsUnchanged(DataRow row, DataColumn column)
		{
			bool unchanged = false;
			if (row.RowState == DataRowState.Unchanged || row.RowState == DataRowState.Modified)
			{
				if (row.HasVersion(DataRowVersion.Original))
				{
					unchanged = row[column].Equals(row[column, DataRowVersion.Original]);
				}
			}
			return unchanged;
		}
		private bool FieldIsRequired(IDataField field, DataColumn column)
		{
			bool required = false;
			
			if (field != null)
			{
				required = field.Required || field.NumItems > 0;
			}
			if (!required)
			{
				required = _additionalRequiredFields.Contains( column.ColumnName);
			}
			return required;
		}
		/// <summary>
		/// Check for required status on a string field.
		/// </summary>
		/// <param name="column">The column to check.</param>
		/// <param name="row">The row to check.</param>
		/// <param name="action">The row action reported with any error.</param>
		private void RequireStringField(DataColumn column, DataRow row, DataRowAction action)
		{
			string strError = "";
			if (row[column] == DBNull.Value)
			{
				strError = GetResourceString("RequiredFieldError");
			}
			else
			{
				string s = Convert.ToString(row[column]);
				if (s.Length == 0)
				{
					strError = GetResourceString("RequiredFieldError");
				}
			}
			ReportError(row, column, strError, action);
		}
		/// <summary>
		/// Checks for required status on an integer field.
		/// </summary>
		/// <param name="column">The column to check.</param>
		/// <param name="row">The row to check.</param>
		/// <param name="action">The row action reported with any error.</param>
		private void RequireIntegerField(DataColumn column, DataRow row, DataRowAction action)
		{
			string strError = "";
			if (row[column] == DBNull.Value)
			{
				strError = GetResourceString("RequiredFieldError");
			}
			else
			{
				Decimal dValue = Convert.ToDecimal(row[column]);
				if (dValue == 0)
				{
					strError = GetResourceString("RequiredFieldError");
				}
			}
			ReportError(row, column, strError, action);
		}
		/// <summary>
		/// Checks for required status on a double field.
		/// </summary>
		/// <param name="column">The column to check.</param>
		/// <param name="row">The row to check.</param>
		/// <param name="action">The row action reported with any error.</param>
		private void RequireDoubleField(DataColumn column, DataRow row, DataRowAction action)
		{
			string strError = "";
			if (row[column] == DBNull.Value)
			{
				strError = GetResourceString("RequiredFieldError");
			}
			else
			{
				Decimal dValue = Convert.ToDecimal(row[column]);
				if (dValue == 0)
				{
					strError = GetResourceString("RequiredFieldError");
				}
			}
			ReportError(row, column, strError, action);
		}
		/// <summary>
		/// Check for required status on a datetime field.
		/// </summary>
		/// <param name="column">The column to check.</param>
		/// <param name="row">The row to check.</param>
		/// <param name="action">The row action reported with any error.</param>
		private void RequireDateTimeField(DataColumn column, DataRow row, DataRowAction action)
		{
			string strError = "";
			if (row[column] == DBNull.Value)
			{
				strError = GetResourceString("RequiredFieldError");
			}
			ReportError(row, column, strError, action);
		}
		/// <summary>
		/// Check for required status on a boolean field.
		/// </summary>
		/// <param name="column">The column to check.</param>
		/// <param name="row">The row to check.</param>
		/// <param name="action">The row action reported with any error.</param>
		private void RequireBooleanField(DataColumn column, DataRow row, DataRowAction action)
		{
			string strError = "";
			if (row[column] == DBNull.Value)
			{
				strError = GetResourceString("RequiredFieldError");
			}
			ReportError(row, column, strError, action);
		}
		/////////////////////// Internal Property And Method Access ////////////////////////////
		// The table from whose metadata we are validating data
        /// <summary>
        /// Gets or sets the name of the source table.
        /// </summary>
        /// <value>The name of the source table.</value>
		public string SourceTableName
		{
            get { return _sourceTableName; }
			set 
			{ 
				if ( _sourceTableName != value )
				{
                    _bogusFieldCache.Clear();
				}
                _sourceTableName = value;
			}
		}
		// Get the list of additional required fields we have.
		public StringCollection AdditionalRequiredFields
		{
			get
			{
				return _additionalRequiredFields;
			}
		}
		public Hashtable SignedNumericOverrides
		{
			get
			{
				return _signedNumericOverrides;
			}
		}
		public Hashtable MinimumValueOverrides
		{
			get
			{
				return _minimumValueOverrides;
			}
		}
		public Hashtable MaximumValueOverrides
		{
			get
			{
				return _maximumValueOverrides;
			}
		}
		// Fire off an exception
		private static void ReportError(DataRow row, DataColumn column, string strError, DataRowAction action)
		{
			if (strError.Length > 0)
			{
				WorkingSet ws = new WorkingSet();
				Sage.Data.AOF.RowColumnException rce = new Sage.Data.AOF.RowColumnException(row, column.ColumnName, strError, action);
				ws.MessageBoard().SendMessage(new MessageTypeDescriptor("Validator").Xml, rce);
				throw rce;
			}
		}

		private static void ReportError(DataRow row, DataColumn column, string strError, DataRowAction action, Sage.Data.AOF.RowColumnException.MessageHint eHint)
		{
			if (strError.Length > 0)
			{
				WorkingSet ws = new WorkingSet();
				Sage.Data.AOF.RowColumnException rce = 
					new Sage.Data.AOF.RowColumnException(row, column.ColumnName, strError, action, 
					Sage.Data.AOF.RowColumnException.MessageType.Error, eHint);
				ws.MessageBoard().SendMessage(new MessageTypeDescriptor("Validator").Xml, rce);
				throw rce;
			}
		}
		// Get the dictionary data field or null
		private IDataField GetMetaDataField(string fieldName)
		{
			IDataField field = null;
			if (!_bogusFieldCache.Contains(fieldName))
			{
				try
				{
                    IMetaDataTable metaData = _metaDataLoader.GetMetaData(SourceTableName, MetaDataLoader.ConnectionType.BestEffort);
                    if (metaData == null)
                    {
                        throw new ArgumentException(string.Format("No metadata could be located for {0}", SourceTableName));
                    }
                    field = metaData[fieldName];
				}
				catch (DataException)
				{
					_bogusFieldCache.Add(fieldName);
				}
			}
			return field;
		}
		// Resource manager convenience function
		private System.Resources.ResourceManager Resources
		{
			get
			{
				if (_resourceManager == null)
				{
					_resourceManager = new ResourceManager("Sage.Business.CRE.MetaDataTableValidatorErrorStrings", 
						System.Reflection.Assembly.GetAssembly(typeof(MetaDataTableValidator)));
				}
				return _resourceManager;
			}
		}
		private FormattingService Formatter
		{
			get
			{
				if (_formattingService == null)
				{
					_formattingService = new FormattingService();
				}
				return _formattingService;
			}
		}
		/// <summary>
		/// Retrieves resource strings from the resource string table for the current locale.
		/// </summary>
		/// <param name="resourceID">The key of the resource string.</param>
		/// <returns>The localized string.</returns>
		private string GetResourceString(string resourceID)
		{
			return Resources.GetString(resourceID, Thread.CurrentThread.CurrentCulture);
		}
		// Bound manipulation convenience function
		private Int64 GetLongMin(IDataField field, ref string strMin)
		{
			if (_minimumValueOverrides.Contains(field.ColumnName))
			{
				strMin = _minimumValueOverrides[field.ColumnName].ToString();
				return Convert.ToInt64(strMin);
			}
			else 
            {
                if ((field.FieldType == X_SOCSEC) || !NumericIsSigned(field))
			    {
                    strMin = "0";
                    return 0;
			    }
                else
                {
                    strMin = Get9sString(field.FieldLength, 0, true);
                    return Convert.ToInt64(strMin);
                }
			}
		}

		private Int64 GetLongMax(IDataField field, ref string strMax)
		{
			if (_maximumValueOverrides.Contains(field.ColumnName))
			{
				strMax = _maximumValueOverrides[field.ColumnName].ToString();
				return Convert.ToInt64(strMax);
			}
            else
            {
                if (field.FieldType == X_SOCSEC)
                {
                    strMax = Get9sString(9, 0, false);
                }
                else
                {
				    strMax = Get9sString(field.FieldLength, 0, false);
                }
                return Convert.ToInt64(strMax);
            }
		}

		private double GetDoubleMin(IDataField field, ref string strMin)
		{
			if (_minimumValueOverrides.Contains(field.ColumnName))
			{
				strMin = _minimumValueOverrides[field.ColumnName].ToString();
				return Convert.ToDouble(strMin);
			}
			else
			{
				if (!NumericIsSigned(field))
				{
					strMin = "0";
					return 0;
				}
				else
				{
					double dMin = Double.MinValue;
					strMin = dMin.ToString();
					if (field.DataType == typeof(Double))
					{
						strMin = Get9sString(field.FieldLength - field.NumericDecimalPlaces, field.NumericDecimalPlaces, true);
						dMin = Convert.ToDouble(strMin);
					}
					return dMin;
				}
			}
		}


		private double GetDoubleMax(IDataField field, ref string strMax)
		{
			if (_maximumValueOverrides.Contains(field.ColumnName))
			{
				strMax = _maximumValueOverrides[field.ColumnName].ToString();
				return Convert.ToDouble(strMax);
			}
			else
			{
				double dMax = Double.MaxValue;
				strMax = dMax.ToString();
				if (field.DataType == typeof(Double))
				{
					// I'd just prefer to use the metadata returned value, but this may be better than
					// the alternative of double.MaxValue
					strMax = Get9sString(field.FieldLength - field.NumericDecimalPlaces, field.NumericDecimalPlaces, false);
					dMax = Convert.ToDouble(strMax);
				}
				return dMax;
			}
		}

		private static string Get9sString(int preDecimalDigits, int postDecimalDigits, bool bNegative)
		{
			string s = "";
			string integerPortion = "0";
			if (preDecimalDigits > 0)
				integerPortion =  new string ('9', preDecimalDigits);
			string decimalPortion = "";
			if (postDecimalDigits > 0)
				decimalPortion = new string ('9', postDecimalDigits);
			if (bNegative)
			{
				if (decimalPortion.Length > 0)
					s = string.Format("-{0}.{1}", integerPortion, decimalPortion);
				else
					s = string.Format("-{0}", integerPortion);
			}
			else
			{
				if (decimalPortion.Length > 0)
					s = string.Format("{0}.{1}", integerPortion, decimalPortion);
				else
					s = string.Format("{0}", integerPortion);
			}
			return s;
		}
		private bool NumericIsSigned(IDataField field)
		{
			if (_signedNumericOverrides.Contains(field.ColumnName))
			{
				return Convert.ToBoolean(_signedNumericOverrides[field.ColumnName]);
			}
			else
			{
				if (field.DataType == typeof(byte) ||
					field.DataType == typeof(sbyte) ||
					field.DataType == typeof(UInt16) ||
					field.DataType == typeof(UInt32))
				{
					return false;
				}
			}
			return field.NumericSigned;
		}
		private static bool ColumnHasChanged(DataRow row, DataColumn c)
		{
			bool changed = false;
			if (row.RowState == DataRowState.Added)
			{
				changed = !object.Equals(row[c], c.DefaultValue);
			}
			else
			{
				if (row.HasVersion(DataRowVersion.Original))
				{
					object originalValue = row[c, DataRowVersion.Original];
					object currentValue = row[c];
					if (currentValue != null)
					{
						changed = !(currentValue.Equals(originalValue));
					}
					else
					{
						changed = true;
					}
				}
			}
			return changed;
		}
		private static bool StringInCustomList(string sValue, DataRowCollection rows)
		{
			bool bInList = false;
			foreach (DataRow row in rows)
			{
				if (string.Compare((string)row["Description"], sValue, true /*ignoreCase*/) == 0)
				{
					bInList = true;
					break;
				}
			}
			return bInList;
		}
	}
	#endregion
	
	#region Metadata Validation Agent
	/// <summary>
	/// This agent validates every changed field of the added and modified rows in the table it loops over.
	/// Errors are packaged into RowColumnExceptions.
	/// </summary>
	[Description("Validates all fields in the specified table against metadata for the database table on agent activation")]
    public class MetaDataTableValidatorAgent : Agent , Sage.Business.AOF.IEntityRulesAgent
	{
		private string _dataSetName = "";
		private string _dataTableName = "";
        private MetaDataTableValidator _validator = new MetaDataTableValidator();
		/// <summary>
		/// constructor
		/// </summary>
		public MetaDataTableValidatorAgent() : base()
		{
		}
		/// <summary>
		/// constructor with parameters
		/// </summary>
		/// <param name="sourceTableName">The database table whose metadata is used.</param>
		/// <param name="dataSetName">The optional data set name in the working set.</param>
		/// <param name="dataTableName">The data table name in the working set or data set.</param>
		public MetaDataTableValidatorAgent(string sourceTableName, string dataSetName, string dataTableName) : base()
		{
			SourceTableName = sourceTableName;
			_dataSetName = dataSetName;
			_dataTableName = dataTableName;
		}
		/// <summary>
		/// Activation method. Validates the changed fields of all added and modified rows in the table.
		/// </summary>
		protected override void OnActivate()
		{
            ArgumentValidator.ValidateNonEmptyString(DataTableName, "DataTableName", GetType().Name);
            ArgumentValidator.ValidateNonEmptyString(SourceTableName, "SourceTableName", GetType().Name);
			// Get the table we are to check
			DataTable dataTable = GetDataTable();
            foreach (DataRow row in dataTable.Rows)
            {
                if (row.RowState == DataRowState.Added || row.RowState == DataRowState.Modified )
                {
                    _validator.ValidateAllDirtyFields(row);
                }
            }
		}
		/////////////////////////////// Private Methods ///////////////////////////
		private DataTable GetDataTable()
		{
			DataTable dataTable = null;
			if (DataSetName.Length > 0)
			{
				DataSet dataSet = (DataSet) workingSet.GetValue(DataSetName);
				dataTable = dataSet.Tables[DataTableName];
			}
			else
			{
				dataTable = (DataTable) workingSet.GetValue(DataTableName);
			}
			return dataTable;
		}
		/////////////////////////// Public Properties And Events ////////////////////
		[Description("Optional: The name of a data set to be found in the working set")]
		public string DataSetName
		{
			get { return _dataSetName; }
			set { _dataSetName = value; }
		}
		[Description("The name of a data table to be found in the working set or data set")]
		public string DataTableName
		{
			get { return _dataTableName; }
			set { _dataTableName = value; }
		}
		[Description("The name of the database table whose metadata will be used in validating the DataTable")]
		public string SourceTableName
		{
            get { return _validator.SourceTableName; }
            set { _validator.SourceTableName = value; }
		}

		[Description("Require additional fields beyond what the dictionary says is required")]
		[XmlIgnore]
		[Browsable(false)]
		public StringCollection AdditionalRequiredFields
		{
            get { return _validator.AdditionalRequiredFields; }
		}
		[XmlIgnore]
		[Browsable(false)]
		[Description("Clients can override dictionary settings for signed/unsigned nature of numeric fields")]
		public Hashtable SignedNumericOverrides
		{
            get { return _validator.SignedNumericOverrides; }
		}
		[XmlIgnore]
		[Browsable(false)]
		[Description("override the minimum value for a numeric field")]
		public Hashtable MinimumValueOverrides
		{
            get { return _validator.MinimumValueOverrides; }
		}
		[XmlIgnore]
		[Browsable(false)]
		[Description("override the maximum value for a numeric field")]
		public Hashtable MaximumValueOverrides
		{
            get { return _validator.MaximumValueOverrides; }
		}
		////////////////////////// Working Set Issues ////////////////////////////
	

		protected void SetProperties(WorkingSet workingSet, object theObject)
		{
			Type type = theObject.GetType();
			if (workingSet.Contains("Configuration"))
			{
				string s = ((object)workingSet.GetValue("Configuration")).ToString();
				if (s.Length > 0)
				{
					System.IO.MemoryStream memStream = new System.IO.MemoryStream();
					System.IO.StreamWriter writer = new System.IO.StreamWriter(memStream);
					writer.Write(s);
					writer.Flush();
					memStream.Seek(0, System.IO.SeekOrigin.Begin);
					XmlSerializer reader = new XmlSerializer(type);
					XmlTextReader xmlReader = new XmlTextReader(memStream);
					xmlReader.XmlResolver = null;
					object obj =  reader.Deserialize(xmlReader);
					xmlReader.Close();
					PropertyInfo[] properties = obj.GetType().GetProperties();
					foreach (PropertyInfo info in properties)
					{
						if (info.GetCustomAttributes(typeof(System.Xml.Serialization.XmlIgnoreAttribute), true).Length == 0)
						{
							theObject.GetType().GetProperty(info.Name).SetValue(theObject, info.GetValue(obj, null), null);
						}
					}
				}
			}
		}

		#region EntityRuleAgent Members

		void Sage.Business.AOF.IEntityRulesAgent.Activate(WorkingSet workingSet, DataTable table)
		{
			SetProperties(workingSet, this);
			this.DataSetName = workingSet.Contains(Sage.Business.CRE.Properties.Constants.EntityRulesAgentDataSetName) ? Sage.Business.CRE.Properties.Constants.EntityRulesAgentDataSetName : "";
			this.DataTableName = Sage.Business.CRE.Properties.Constants.EntityRulesAgentDataTableName;
			workingSet.SetValue(DataTableName, table);

			base.Activate(workingSet);
		}

		#endregion
	}
	#endregion
}
