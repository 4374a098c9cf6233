/*
 * Fixes the accounts payable stored-procedure assembly and type that Command places before each
 * procedure name.
 */
namespace Sage.MINOVIO.CloudIntegration.Data
{
    public class APCommandProvider : CommandProviderBase
    {
        public APCommandProvider() : base("tsPath://Shared/Sage.Data.CRE.AccountsPayable.StoredProcedures.dll", "Sage.Data.CRE.AccountsPayable.StoredProcedures")
        {
        }
    }
}
