namespace Sage.Data.CRE
{
	/// <summary>
	/// IToken Interface. 
	/// </summary>
	internal interface IToken
	{
		string Text{get;set;}
		string Parse(string expression);
		IToken Copy();
	}
}
