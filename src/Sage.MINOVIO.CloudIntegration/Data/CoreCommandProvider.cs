
/*
 * Binds the base to a fixed stored-procedure assembly and type for Command calls.
 */
namespace Sage.MINOVIO.CloudIntegration.Data
{
    public class CoreCommandProvider: CommandProviderBase
    {
        public CoreCommandProvider() : base("tsPath://Shared/Sage.LS1.ASBSStoredProcedures.dll", "Sage.LS1.ASBS.StoredProcedures")
        {
        }
    }
}
