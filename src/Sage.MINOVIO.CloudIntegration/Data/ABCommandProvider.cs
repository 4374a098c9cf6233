
/*
 * Binds CommandProviderBase to one fixed stored-procedure assembly and type for Command calls.
 */
namespace Sage.MINOVIO.CloudIntegration.Data
{
    public class ABCommandProvider: CommandProviderBase
    {
        public ABCommandProvider() : base("tsPath://Shared/Sage.MINOVIO.ABStoredProcedures.dll", "Sage.MINOVIO.ABStoredProcedures.StoredProcedures")
        {
        }
    }
}
