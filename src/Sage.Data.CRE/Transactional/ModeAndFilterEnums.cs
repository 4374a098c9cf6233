/*
 * Enums for name handling, string and filter comparison, filter joining and transaction state,
 * where most later members are aliases that share a base member's value and compare equal to it.
 */
namespace Sage.Data.CRE.Transactional
{
	/// <summary>
	/// Selects how table/column names are managed.
	/// </summary>
	public enum NameMode
	{
		StandardMode,
		DictionaryMode,
		CustomMode,
		Proper = StandardMode,
		File = DictionaryMode,
		Custom = CustomMode,
		/// <summary>
		/// Invalid is 0, the same value as StandardMode, so a test for Invalid is also true for the
		/// standard mode.
		/// </summary>
		Invalid = StandardMode,
		Normal = StandardMode,
		Default = StandardMode,
		External = StandardMode,
		Dictionary = DictionaryMode
	}

	public enum StringCompareOperator
	{
		CASE_SENSITIVE,
		CASE_INSENSITIVE
	}

	public enum FilterCompareOperator
	{
		EQ,
		NE,
		GT,
		GE,
		LT,
		LE,
		LIKE,
		NOTLIKE,
		Equals = EQ, Equal = EQ, EqualTo = EQ,
		NotEquals = NE, NotEqual = NE,
		Greater = GT, GreaterThan = GT,
		GreaterOrEqual = GE, GreaterThanOrEqual = GE,
		Less = LT, LessThan = LT,
		LessOrEqual = LE, LessThanOrEqual = LE,
		Like = LIKE,
		NOT_LIKE = NOTLIKE, NotLike = NOTLIKE
	}

	public enum FilterConnector
	{
		NONE,
		AND,
		OR,
		None = NONE, SPACE = NONE, And = AND, Or = OR
	}

	public enum TransactionMode
	{
		None,
		Active,
		Committed,
		Cancelled,
		Error,
		Local = Active, Manual = Active, On = Active, ReadWrite = Active, Updating = Active, Read = Active
	}
}
