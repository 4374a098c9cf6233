/*
 * Checks a token list against a two-state grammar in which operands or open parentheses alternate
 * with AND, OR or close parentheses. At the end, the parenthesis count must be zero and no AND or
 * OR may be left without a following operand. The first rejected token is kept for GetErrorToken.
 * State and counters live in fields and are never reset, so a second call carries on from where
 * the first stopped.
 */
using System.Collections;

namespace Sage.Data.CRE
{
    internal sealed class Validator
    {
        /// <summary>
        /// True after an AND or OR until an operand follows. A list that ends on an operator fails
        /// the final check.
        /// </summary>
        private bool _openLogic = false;
        /// <summary>
        /// Open parentheses minus close parentheses seen so far.
        /// </summary>
        private int _parenCount = 0;
        private VALIDATION_STATES _state = VALIDATION_STATES.START_STATE;
        private IToken _errorToken = null;

        public bool Validate(ArrayList tokens)
        {
            // Only the first call on an instance moves out of START_STATE.
            if (_state == VALIDATION_STATES.START_STATE)
                _state = VALIDATION_STATES.NEED_SYMBOL_OR_OPEN_PAREN;

            // An empty list never enters the loop and is accepted.
            bool acceptExpr = true;
            foreach (IToken token in tokens)
            {
                switch (_state)
                {
                    case VALIDATION_STATES.NEED_SYMBOL_OR_OPEN_PAREN:
                        acceptExpr = NeedSymbolOrOpenParen(token);
                        break;
                    case VALIDATION_STATES.NEED_AND_OR_OR_OR_CLOSE_PAREN:
                        acceptExpr = NeedAndOrOrOrCloseParen(token);
                        break;
                }
                
                if (!acceptExpr)
                {
                    _errorToken = token;
                    break;
                }
            }

            // For example, "( a" ends with a count of 1 and "a AND" ends with _openLogic set. Both
            // are rejected without setting _errorToken.
            if ((acceptExpr && _parenCount != 0) || (acceptExpr && _openLogic))
                acceptExpr = false;
            else if (acceptExpr)
            {
                _state = VALIDATION_STATES.ACCEPT_STATE;
                acceptExpr = true;
            }

            return acceptExpr;
        }

        private enum VALIDATION_STATES
        {
            START_STATE                     = 0,
            NEED_SYMBOL_OR_OPEN_PAREN       = 1,
            NEED_AND_OR_OR_OR_CLOSE_PAREN   = 2,
            ACCEPT_STATE                    = 3
        }

        public IToken GetErrorToken()
        {
            return _errorToken;
        }

        private bool NeedAndOrOrOrCloseParen(IToken token)
        {

            bool acceptToken = false;

            if (token is AndToken || token is OrToken || token is CloseParenToken)
            {
                _state = VALIDATION_STATES.NEED_SYMBOL_OR_OPEN_PAREN;
                acceptToken = true;

                // After a close parenthesis, an operator or another close parenthesis is still
                // expected. Dropping below zero, as in "a )", rejects that token.
                if (token is CloseParenToken)
                {
                    _state = VALIDATION_STATES.NEED_AND_OR_OR_OR_CLOSE_PAREN;
                    _parenCount--;
                    if (_parenCount < 0)
                        acceptToken = false;
                }
                else
                {
                    _openLogic = true;
                }
            }

            return acceptToken;
        }

        private bool NeedSymbolOrOpenParen(IToken token)
        {

            bool acceptToken = false;

            if (token is ElementToken || token is OpenParenToken)
            {
                _state = VALIDATION_STATES.NEED_AND_OR_OR_OR_CLOSE_PAREN;
                acceptToken = true;

                // An open parenthesis still waits for an operand and deepens the nesting. For
                // example, "( ( a ) )" reaches 2 and returns to 0.
                if (token is OpenParenToken)
                {
                    _parenCount++;
                    _state = VALIDATION_STATES.NEED_SYMBOL_OR_OPEN_PAREN;
                }
                else
                {
                    // An operand satisfies any pending AND or OR.
                    _openLogic = false;
                }
            }

            return acceptToken;
        }
    }
}
