namespace Sage.Data.CRE.Transactional
{
	/// <summary>
	/// Selects how table/column names are managed.
	/// </summary>
	public enum NameMode
	{
		StandardMode,
		DictionaryMode,
		CustomMode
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
		NOTLIKE
	}

	public enum FilterConnector
	{
		NONE,
		AND,
		OR
	}

	public enum TransactionMode
	{
		None,
		Active,
		Committed,
		Cancelled,
		Error
	}
}
