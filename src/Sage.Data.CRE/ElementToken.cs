/*
 * Captures one operand: the text up to the next AND, OR or parenthesis that is not inside a
 * single-quoted literal. It can also stand for a group of tokens. Parse fills _value. JoinTokens
 * and Compress instead store copies of other tokens, and then Text renders their texts in order in
 * place of _value. Expand puts copies of the stored tokens back into a token list and empties the
 * store.
 */
using System.Collections;

namespace Sage.Data.CRE
{
    internal sealed class ElementToken : IToken
    {
        /// <summary>
        /// Holds copies, never the caller's instances, so later changes to the source tokens do not
        /// show here.
        /// </summary>
        private ArrayList _compressedTokens = new ArrayList();

        /// <summary>
        /// Set only by Compress and cleared by Expand. JoinTokens leaves it unchanged, so Joined
        /// can be true while Compressed is false.
        /// </summary>
        private bool _compressed = false;

        public string Text
        {
            get
            {
                // For example, a join of "a", AND and "b" renders as " a  &&  b ", with the
                // padding of each part kept.
                if (_compressedTokens.Count > 0)
                {
                    string s = "";
                    for (int i = 0; i < _compressedTokens.Count; i++)
                    {
                        s += ((IToken)_compressedTokens[i]).Text;
                    }

                    return s;
                }
                else
                {
                    return " " + _value + " ";
                }
            }
            set
            {
                this._value = value;
            }
        }

        private string _value = "";

        public string Parse(string expression)
        {

            // Fresh probe tokens, used only to test whether an operator or parenthesis starts at
            // the current position.
            ArrayList tokens = new ArrayList();
            tokens.Add(new AndToken());
            tokens.Add(new OrToken());
            tokens.Add(new OpenParenToken());
            tokens.Add(new CloseParenToken());

            string temp = expression.TrimStart(' ');
            string value = "";
            bool in_literal = false;
            bool stop_parsing = false;

            while (temp.Length > 0)
            {
                int len = 1;
                // toggle our state
                if (temp[0] == '\'')
                {
                    // A lone quote toggles literal mode. A doubled quote is an escaped quote: it
                    // does not toggle, and both characters are copied together.
                    if (temp.Length == 1 || (temp.Length > 1 && temp[1] != '\''))
                    {
                        in_literal = !in_literal;
                    }
                }

                if (temp[0] == '\'' && temp.Length > 1 && temp[1] == '\'')
                {
                    len = 2;
                }

                // Inside a literal, keywords and parentheses stay plain text. In name = 'A AND B',
                // for example, the AND does not end the element.
                if (!in_literal)
                {
                    foreach (IToken token in tokens)
                    {
                        // A probe that consumes anything marks an operator here. The element ends
                        // before it, and the untouched remainder is returned for the caller to
                        // parse next.
                        if (token.Parse(temp) != temp)
                        {
                            stop_parsing = true;
                            break;
                        }
                    }
                }

                if (stop_parsing)
                    break;

                // Tracing "x = 1 AND y = 2": characters are copied one at a time until AndToken
                // matches " AND y = 2". That leaves _value as "x = 1" and returns " AND y = 2".
                value += temp.Substring(0, len);
                temp = temp.Substring(len, temp.Length - len);
            }

            _value = value;
            expression = temp;

            return expression;
        }

        public IToken Copy()
        {

            // A deep copy: stored tokens are copied as well, so the two instances share nothing.
            ElementToken token = new ElementToken();
            token._value = _value;
            token._compressed = _compressed;

            foreach (IToken t in _compressedTokens)
            {
                token._compressedTokens.Add(t.Copy());
            }

            return token;
        }

        /// <summary>
        /// Replaces any stored group with copies of exactly three tokens. It does not change
        /// _compressed.
        /// </summary>
        public void JoinTokens(IToken token1, IToken opToken, IToken token2) {
            _compressedTokens.Clear();
            _compressedTokens.Add(token1.Copy());
            _compressedTokens.Add(opToken.Copy());
            _compressedTokens.Add(token2.Copy());
        }

        /// <summary>
        /// Appends copies of list[opentoken..closetoken] inclusive without clearing earlier ones.
        /// It then removes those entries from the end backwards so the indices stay valid, and
        /// inserts this token at opentoken. For example, 2 and 4 collapse three entries into one at
        /// index 2. The same list is modified and returned.
        /// </summary>
        public ArrayList Compress(ArrayList list, int opentoken, int closetoken) {
            for (int i = opentoken; i < closetoken+1; i++) {
                _compressedTokens.Add(((IToken)list[i]).Copy());
            }
            for (int i = closetoken; i > opentoken-1; i--) {
                list.RemoveAt(i);
            }
            _compressed = true;
            list.Insert(opentoken, this);
            return list;
        }

        /// <summary>
        /// Removal uses reference equality, since Equals is not overridden. Copies are then
        /// inserted from at onward, so at should be the index this token held. A token with no
        /// stored group leaves the list untouched.
        /// </summary>
        public ArrayList Expand(ArrayList list, int at) {
            if (_compressedTokens.Count != 0) {
                list.Remove(this);
                foreach (IToken token in _compressedTokens) {
                    list.Insert(at++, token.Copy());
                }
                _compressed = false;
                _compressedTokens.Clear();
            }

            return list;
        }

        public bool Compressed {
            get {
                return this._compressed;
            }
        }

        public bool Joined {
            get {
                return _compressedTokens.Count > 0;
            }
        }
    }
}
