/*
 * Recognizes "(" after optional leading spaces, consuming it along with those spaces, and renders
 * it as " ( ". Returning the input unchanged means no match.
 */
namespace Sage.Data.CRE
{
    internal sealed class OpenParenToken : IToken
    {
        public string Text
        {
            get
            {
                return " ( ";
            }
            set
            {
            }
        }

        public string Parse(string expression)
        {
            string temp = expression.TrimStart(' ');

            // Empty or all-space input is returned exactly as given.
            if (temp.Length > 0 && temp[0] == '(')
            {
                expression = temp;
                expression = expression.Substring(1, expression.Length - 1);
            }

            return expression;
        }

        public IToken Copy()
        {
            return new OpenParenToken();
        }
    }
}
