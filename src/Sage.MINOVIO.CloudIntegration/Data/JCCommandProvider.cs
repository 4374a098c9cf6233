
/*
 * Binds the base to the job cost stored-procedure assembly used by the job cost list providers.
 */
namespace Sage.MINOVIO.CloudIntegration.Data
{
    public class JCCommandProvider: CommandProviderBase
    {
        public JCCommandProvider() : base("tsPath://Shared/Sage.Data.CRE.JobCost.StoredProcedures.dll", "Sage.Data.CRE.JobCost.StoredProcedures")
        {
        }
    }
}
