using System;

namespace Sage.Data.CRE.Transactional
{
    // This is for defining a 'value filter' - see Excel's auto filter for reference


    /// <summary>
    /// Base class for field values in a search filter.  A field value has a data type (read as C# data type,
    /// mostly), a comparison operator, and a value.
    /// </summary>
    public class ValueFilter
    {
        #region Declarations


        /// <summary>
        /// Test value(s)
        /// </summary>
        public object _value;
        /// <summary>
        /// Comparison operator
        /// </summary>
        public FilterCompareOperator _compareOperator;
        /// <summary>
        /// Casing and trim options:  CASE_INSENSITIVE and TRIM.
        /// </summary>
        public StringCompareOperator _stringCompareOperator = StringCompareOperator.CASE_INSENSITIVE;
        /// <summary>
        /// Logical connector between this filter and the next one - AND or OR
        /// </summary>
        public FilterConnector _connector;
        /// <summary>
        /// Field number (corresponds to a legacy field, or to a column in an SQL table)
        /// </summary>
        public int _fieldNumber;
		/// <summary>
		/// For Data Source Tables, the two field values may point to other tables. The default value for this
		/// property is false.
		/// </summary>
		public bool _valueIsFieldNumber;
        #endregion

        #region Properties

        /// <summary>
        /// The value(s) that the compare operator compares against.  For example in the SQL expression
        /// WHERE ArCust.Name = 'ABC Company', the property Value would be 'ABC Company'
        /// Oher examples in SQL:
        /// <list type="table">
        /// <listheader>
        /// <term>Expression</term>
        /// <description>Meaning</description>
        /// </listheader>
        /// <item>
        /// <term>WHERE ArCust.Name IN ('ABC Company', 'XYZ, Inc.')</term>
        /// <description>Test case insensitive, whitespace significant equal-to against an array of strings {'ABC Company', 'XYZ, Inc.'}</description>
        /// </item>
        /// <item>
        /// <term>WHERE ArCust.Number IS NULL</term>
        /// <description>Test if a field is NULL</description>
        /// </item>
        /// <item>
        /// <term>WHERE ArCust.Balance BETWEEN 99.99 AND 500.00</term>
        /// <description>Tests if a field is within a range of values</description>
        /// </item>
        /// </list>
        /// </summary>
        public object Value
            { get { return _value; } }

        /// <summary>
        /// Determines whether text comparisons are case sensitive or not
        /// </summary>
        public bool CaseInsensitive
            { get { return _stringCompareOperator == StringCompareOperator.CASE_INSENSITIVE; } }

        /// <summary>
        /// The opertor that the filter uses to compare a field's value with the one or more values
        /// specified in the Value property.
        /// </summary>
        public FilterCompareOperator Operator
            { get { return _compareOperator; } }

        /// <summary>
        /// Specifies which logical junction sits between this field filter and the next one.  This property
        /// has no meaning for the last filter.
        /// </summary>
        public FilterConnector Connector
            { get { return _connector; } }

        /// <summary>
        /// The legacy field number of the field being tested.
        /// </summary>
        public int FieldNumber
            { get { return _fieldNumber; } }

		/// <summary>
		/// Sometimes we want to test two values that come from different translators, such as something
		/// that can be found in DataSource.Tables.  The Binary expression will be NULL, therefore you can
		/// test for ValueIsFieldNumber.  When this property returns true, the Value property value will
		/// be an integer, which can be used to index into the Tables collection.
		/// </summary>
		public bool ValueIsFieldNumber
			{ get { return _valueIsFieldNumber; } }
		

		/// <summary>
		/// Gets the number of the other field being compared against.
		/// </summary>
		/// <returns>The other field number; the base implementation returns -1.</returns>
		public virtual int GetOtherFieldNumber()
		{ return -1; }

        #endregion
    }
}
