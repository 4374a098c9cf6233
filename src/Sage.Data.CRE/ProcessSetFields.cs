using System;
using System.Collections.Generic;

namespace Sage.Data.CRE
{
	/// <summary>
	/// Main implementation of the deterministic finite state automata that processes
	/// the Uafx command set string representation of fields.
	/// </summary>
	/// <example>
	/// This example runs through the input string, which represents all of the fields
	/// and its values for the requested command. During this process, field values may
	/// have escaped string marks (like =myname='Test String').
	/// 
	/// This implementation relies on the defintions supplied within the project for each
	/// of the states. The dictionary of states must be returned complete without null
	/// entries. There is no error-recognition built in for this.
	/// 
	/// The validity of the DFA implemented here was checked by hand and it is believed that
	/// all valid inputs are correctly accepted, all invalid inputs are rejected, and at least
	/// one error message is supplied for the rejections.
	/// </example>
	/// <remarks></remarks>
    internal partial class ProcessSetFields
    {
        private StoredProcedure _storedProcedure;
        private SetFieldState _currentState;
        private Dictionary<SetFieldState, IProcessSetFieldState> _states;

		/// <summary>
		/// Main interface: exectes the DFA on this input string.
		/// </summary>
		/// <param name="setFieldArray">The string input of the fields and its values.</param>
		/// <param name="storedProcedure">The StoredProcedure implementation to hold the results.</param>
		/// <returns>True if the processor terminated gracefully, which indicates that the
		/// implementation is accepting the input string. False otherwise.</returns>
		/// <remarks></remarks>
        public bool Execute(string setFieldArray, StoredProcedure storedProcedure)
        {
            bool result = true;
            _states = new Dictionary<SetFieldState, IProcessSetFieldState>();
            _states.Add(SetFieldState.FieldName, new StateFieldName());
            _states.Add(SetFieldState.FieldValue, new StateFieldValue());
            _states.Add(SetFieldState.NoStringFieldValue, new StateNoStringFieldValue());
            _states.Add(SetFieldState.StringFieldValue, new StateStringFieldValue());
            _states.Add(SetFieldState.EscapedQuote, new StateEscapeQuote());
            _states.Add(SetFieldState.Error, new StateError());

            char[] inputs = setFieldArray.Trim().ToCharArray();
            string currentState = "";
            foreach (char c in inputs)
            {
                _currentState = _states[_currentState].Process(storedProcedure, ref currentState, c);
                if (_currentState == SetFieldState.Error)
                {
                    result = false;
                    break;
                }
            }

            if (!_states[_currentState].TerminatingState)
            {
                storedProcedure.ErrorList.Add(ProviderResources.CompletedInNonTerminatingState);
                result = false;
            }
            else
            {
                _currentState = _states[_currentState].Process(storedProcedure, ref currentState, (char)0x0);
            }

            return result;
        }
    }
}
