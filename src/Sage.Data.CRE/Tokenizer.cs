/*
 * Splits a filter expression into a list of token copies. At each position, every token kind is
 * tried in order, and the first whose Parse shortens the expression is recorded.
 */
using System;
using System.Collections;

namespace Sage.Data.CRE
{
    internal sealed class Tokenizer
    {
        public static ArrayList Tokenize(string expression)
        {

            ArrayList tokens = new ArrayList();

            expression = expression.Trim();

            ArrayList validTokens = new ArrayList();
            // Order matters: the first match wins, and ElementToken is tried last, after the
            // operators and parentheses.
            validTokens.Add(new OpenParenToken());
            validTokens.Add(new CloseParenToken());
            validTokens.Add(new AndToken());
            validTokens.Add(new OrToken());
            validTokens.Add(new ElementToken());

            while (expression.Length > 0)
            {
                foreach (IToken token in validTokens)
                {
                    string newExpr = token.Parse(expression);
                    // A changed string means the token consumed text. Copy keeps the parsed
                    // element text in the stored token, so the probe can be reused on the next
                    // pass.
                    if (newExpr != expression)
                    {
                        expression = newExpr;
                        tokens.Add(token.Copy());
                        break;
                    }
                }
            }

            return tokens;
        }
    }
}
