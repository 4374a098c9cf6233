
/*
 * Binds the base to the payroll stored-procedure assembly used by the payroll list providers.
 */
namespace Sage.MINOVIO.CloudIntegration.Data
{
    public class PRCommandProvider: CommandProviderBase
    {
        public PRCommandProvider() : base("tsPath://Shared/Sage.Data.CRE.Payroll.StoredProcedures.dll", "Sage.Data.CRE.Payroll.StoredProcedures")
        {
        }
    }
}
