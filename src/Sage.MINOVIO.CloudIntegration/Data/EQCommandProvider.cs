
/*
 * Binds the base to the equipment cost stored-procedure assembly used by EQEquipmentListProvider.
 */
namespace Sage.MINOVIO.CloudIntegration.Data
{
    public class EQCommandProvider: CommandProviderBase
    {
        public EQCommandProvider() : base("tsPath://Shared/Sage.Data.CRE.EquipmentCost.StoredProcedures.dll", "Sage.Data.CRE.EquipmentCost.StoredProcedures")
        {
        }
    }
}
