using System;

namespace Sage.Data.CRE
{
    internal partial class ProcessSetFields
    {
        public enum SetFieldState
        {
            FieldName,
            FieldValue,
            NoStringFieldValue,
            StringFieldValue,
            EscapedQuote,
            Error
        };
    }

    internal interface IProcessSetFieldState
    {
        ProcessSetFields.SetFieldState Process(StoredProcedure storedProcedure, ref string currentState, char c);
        bool TerminatingState { get; }
    }

	/// <summary>
    /// In this state, we are processing a fieldname; as soon as we see an
    /// equals sign, we move into the FieldValue state.
    /// Else, we keep adding characters to the field name.
    /// Exclude some special characters that signify an erroneous condition.
	/// </summary>
    /// <remarks></remarks>
    internal class StateFieldName : IProcessSetFieldState
    {
        #region IProcessSetFieldState Members

        public ProcessSetFields.SetFieldState Process(StoredProcedure storedProcedure, ref string currentState, char c)
        {
            ProcessSetFields.SetFieldState returnState = ProcessSetFields.SetFieldState.FieldName;

            switch (c)
            {
                case ',': // There can't be a comma in a field name
                    storedProcedure.ErrorList.Add(ProviderResources.InvalidFieldName);
                    returnState = ProcessSetFields.SetFieldState.Error;
                    break;
                case '\'':
                case '\"':
                    storedProcedure.ErrorList.Add(ProviderResources.InvalidFieldName);
                    returnState = ProcessSetFields.SetFieldState.Error;
                    break;
                case '=':
                    if (currentState.Length > 0)
                    {
                        storedProcedure.FieldNames.Add(currentState.Trim());
                        currentState = "";
                        returnState = ProcessSetFields.SetFieldState.FieldValue;
                    }
                    else
                    {
                        storedProcedure.ErrorList.Add(ProviderResources.FieldNameNotSpecified);
                        returnState = ProcessSetFields.SetFieldState.Error;
                    }
                    break;
                default:
					currentState				= currentState + c.ToString();
                    break;
            }
            return returnState;
        }

        public bool TerminatingState
        {
            get { return false; }
        }

        #endregion
    }

	/// <summary>
    /// In this state, we are processing a field value.
    /// If we encounter a quote, we are processing a string field value.
    /// If we encounter characters that are legal (letters, used, digits, or underscore)
    /// then we are getting processing a non-string field value. A quote means we are in a String value,
    /// and otherwise we will put the field value in the "FieldValueNoStrings" bucket. The
    /// name of non-string field values will need to have parameter makers (@) added in.
    /// We allow illegal characters in the parameter if we are processing a string type, and we
    /// use a rather simplistic sort of validation in that we check to make sure an escaped quote
    /// in the field value is follwoed by a comma or a space. We also have tests that this works in all cases.
    /// Any non-legal character for a non-string type followed by a quote will be deemed illegal.
    /// Also an empty field value is illegal.
	/// </summary>
    /// <remarks></remarks>
    internal class StateFieldValue : IProcessSetFieldState
    {
        public ProcessSetFields.SetFieldState Process(StoredProcedure storedProcedure, ref string currentState, char c)
        {
            ProcessSetFields.SetFieldState returnState = ProcessSetFields.SetFieldState.FieldValue;

            switch (c)
            {
                case ' ':
                case '\t':
                case '\n':
                case '\r':
					/*
					 * Ignore these characters, they are not expected in the stream.
					 */
					returnState					= ProcessSetFields.SetFieldState.FieldValue;
                    break;

				case '\"':
					storedProcedure.ErrorList.Add(ProviderResources.UnexpectedQuoteCharacter);
					returnState					= ProcessSetFields.SetFieldState.Error;
                    break;

				case ',':
					storedProcedure.ErrorList.Add(ProviderResources.UnexpectedCommaCharacter);
					returnState					= ProcessSetFields.SetFieldState.Error;
                    break;

				case '=':
					storedProcedure.ErrorList.Add(ProviderResources.UnexpectedEqualCharacter);
					returnState					= ProcessSetFields.SetFieldState.Error;
                    break;

                case '\'':
                    currentState = currentState + c.ToString();
                    returnState = ProcessSetFields.SetFieldState.StringFieldValue;
                    break;

                default:
					currentState				= currentState + c.ToString();
					returnState					= ProcessSetFields.SetFieldState.NoStringFieldValue;
                    break;
            }
            return returnState;
        }

        public bool TerminatingState
        {
            get { return false; }
        }

    }

	/// <summary>
    /// This state is used to process non-string field values, like NULL, or ?GEN_EXPENSE_ACCOUNT_NO_PATH.FULL_PATH.
    /// Any of the non-legal characters (anything but letters, digits, or underscore) are illegal at this time. If the
    /// value parameter is a string type, an error is also flagged.
	/// </summary>
    /// <remarks></remarks>
    internal class StateNoStringFieldValue : IProcessSetFieldState
    {
        private bool _seenSpace;
        #region IProcessSetFieldState Members

        public ProcessSetFields.SetFieldState Process(StoredProcedure storedProcedure, ref string currentState, char c)
        {
            ProcessSetFields.SetFieldState returnState = ProcessSetFields.SetFieldState.NoStringFieldValue;

            switch (c)
            {
                case '\0':
                case ',':
					/*
					 * Move on one we see a comma or the end of the string to parse.
					 */
					returnState					= ProcessSetFields.SetFieldState.FieldName;
                    foreach (Sage.Data.CRE.SQLParameter p in storedProcedure.Parameters)
                    {
                        string displayname = p.Name;
                        displayname = StoredProcedure.TranslateParamsForDisplay(displayname);
                        currentState = currentState.Replace(displayname, p.Name);
                    }
					_seenSpace					= false;
                    storedProcedure.FieldValues.Add(currentState.Trim());
                    currentState = "";
                    break;
                case ' ':
                case '\t':
                case '\n':
                case '\r':
					/*
					 * Track the occurrence of a space character.
					 */
					_seenSpace					= true;
					break;
                default:
					if (_seenSpace)
					{
						/*
						 * Previously, we've seen a space character. Since this character is not one
						 * of the field delineators (comma or equal sign), we blow up.
						 */
						returnState				= ProcessSetFields.SetFieldState.Error;
						storedProcedure.ErrorList.Add(ProviderResources.SpaceInNoStringValue);
					}
					else if (Char.IsLetterOrDigit(c) || c == '@' || c == '_' || c == '.' || c == '?')
					{
						/*
						 * These characters are acceptable, add them onto the name.
						 */
						returnState				= ProcessSetFields.SetFieldState.NoStringFieldValue;
						currentState			= currentState + c.ToString();
					}
					else
					{
						/*
						 * These characters are not acceptable, place an error.
						 */
						storedProcedure.ErrorList.Add(ProviderResources.InvalidCharacterInNonQuotedFieldValue);
						returnState				= ProcessSetFields.SetFieldState.Error;
					}
                    break;
            }
            return returnState;
        }

        public bool TerminatingState
        {
            get { return true; }
        }

        #endregion
    }

	/// <summary>
    /// We are processing a string type field value. So, we accept any character as valid. If we
    /// see a quote, we change to the EscapedQuote state.
	/// </summary>
    /// <remarks></remarks>
    internal class StateStringFieldValue : IProcessSetFieldState
    {
        #region IProcessSetFieldState Members

        public ProcessSetFields.SetFieldState Process(StoredProcedure storedProcedure, ref string currentState, char c)
        {
            ProcessSetFields.SetFieldState returnState = ProcessSetFields.SetFieldState.StringFieldValue;

            switch (c)
            {
                case '\'':
                    returnState = ProcessSetFields.SetFieldState.EscapedQuote;
                    currentState = currentState + c.ToString();
                    break;
                default:
                    returnState = ProcessSetFields.SetFieldState.StringFieldValue;
                    currentState = currentState + c.ToString();
                    break;
            }
            return returnState;
        }

        public bool TerminatingState
        {
            get { return false; }
        }

        #endregion
    }

	/// <summary>
	/// This state is used to process the character after a quote in a string.
	/// </summary>
    /// <remarks></remarks>
    internal class StateEscapeQuote : IProcessSetFieldState
    {
        private bool _seenSpace;
        #region IProcessSetFieldState Members

        public ProcessSetFields.SetFieldState Process(StoredProcedure storedProcedure, ref string currentState, char c)
        {
			ProcessSetFields.SetFieldState returnState = ProcessSetFields.SetFieldState.StringFieldValue;

            switch (c)
            {
				case '\'':
					/*
					 * If we see a quote, assume that we've escaped the double-double quote.
					 * Two of these next to each other are considered an escaped single quote.
					 */
					if (_seenSpace)
					{
						returnState				= ProcessSetFields.SetFieldState.Error;
						storedProcedure.ErrorList.Add(ProviderResources.QuoteSpaceQuote);
					}
					else
					{
						currentState			= currentState + c.ToString();
						returnState				= ProcessSetFields.SetFieldState.StringFieldValue;
					}
					break;

                case '\0':
                case ',':
					/*
					 * When we see one of this characters, we've escaped the quote and are back into
					 * FieldName mode.
					 */
					storedProcedure.FieldValues.Add(currentState);
					currentState				= "";
					_seenSpace					= false;
					returnState					= ProcessSetFields.SetFieldState.FieldName;
                    break;

                case ' ':
                case '\t':
                case '\n':
                case '\r':
                    _seenSpace					= true;
                    returnState					= ProcessSetFields.SetFieldState.EscapedQuote;
                    break;
                default:
					/*
					 * This should not occur. We don't see characters that are not one of the terminating
					 * characters or quotes if we have an escape quote, i.e., two quotes in a row.
					 */
					storedProcedure.ErrorList.Add(ProviderResources.InvalidCharacterAfterQuote);
                    returnState					= ProcessSetFields.SetFieldState.Error;
                    break;
            }
            return returnState;
        }

        #endregion

        #region IProcessSetFieldState Members


        public bool TerminatingState
        {
            get { return true; ; }
        }

        #endregion
    }

	/// <summary>
	/// This state is used when we have encountered an illegal condition.
	/// </summary>
    /// <remarks></remarks>
    internal class StateError : IProcessSetFieldState
    {
        #region IProcessSetFieldState Members

        public ProcessSetFields.SetFieldState Process(StoredProcedure storedProcedure, ref string currentState, char c)
        {
            throw new InvalidOperationException();
        }

        public bool TerminatingState
        {
            get { return false; }
        }

        #endregion
    }
}
