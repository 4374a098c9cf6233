/*
 * Recognizes a case-insensitive AND operator at the start of a filter expression, consumes it, and
 * renders it as " && ". Returning the input unchanged means no match.
 */
using System;
using System.Text.RegularExpressions;

namespace Sage.Data.CRE
{
    internal sealed class AndToken : IToken
    {
        public string Text 
        {
            get
            {
                return " && ";
            }
            set
            {
            }
        }
        /// <summary>
        /// Anchored at the string start, this needs at least one space before AND and exactly one
        /// space after it. It is matched against an upper-cased copy.
        /// </summary>
        private static Regex startsWithAnd = new Regex("\\A[ ]+AND ");

        public string Parse(string expression)
        {
            string AND = " AND ";

            // Input shorter than " AND " cannot hold the operator and is returned as given.
            if (AND.Length > expression.Length)
            {
                return expression;
            }

            string temp = expression.ToUpper();
            Match match = startsWithAnd.Match(temp);
            
            // The match length found on the upper-cased copy is cut from the original text, so the
            // original casing of the rest is kept.
            if (match.Success)
                expression = expression.Substring(match.Length, expression.Length - match.Length); // move past the operator and move on

            return expression;
        }

        public IToken Copy()
        {
            return new AndToken();
        }
    }
}
