/*
 * Recognizes a case-insensitive OR operator at the start of a filter expression, consumes it, and
 * renders it as " || ". Returning the input unchanged means no match.
 */
using System;
using System.Text.RegularExpressions;

namespace Sage.Data.CRE
{
    internal sealed class OrToken : IToken
    {
        public string Text
        {
            get
            {
                return " || ";
            }
            set
            {
            }
        }
        /// <summary>
        /// Needs one or more spaces before OR and one space after it, so a word such as "ORDER"
        /// does not match.
        /// </summary>
        private static Regex startsWithOr = new Regex("\\A[ ]+OR ");
        public string Parse(string expression)
        {
            string OR = " OR ";

            // Input shorter than " OR " cannot match and comes back unchanged.
            if (OR.Length > expression.Length)
            {
                return expression;
            }

            string temp = expression.ToUpper();
            Match match = startsWithOr.Match(temp);
            
            if (match.Success)
                expression = expression.Substring(match.Length, expression.Length - match.Length); // move past the operator and move on

            return expression;
        }

        public IToken Copy()
        {
            return new OrToken();
        }
    }
}
