/*
 * Defines one state of a per-character state machine that processes stored procedure text.
 */
namespace Sage.Data.CRE
{
    internal interface IProcessSetFieldState
    {
        ProcessSetFields.SetFieldState Process(StoredProcedure storedProcedure,
            ref string currentState, char c);
        
        bool TerminatingState
        {
            get;
        }
    }
}
