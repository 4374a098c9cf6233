/*
 * Feeds equipment cost codes into the shared list-provider base, which is given the entity tokens,
 * the EQ data file and application, the EQ command provider and the stored procedure
 * EQCostCodeList_Select. Each result row becomes an EquipmentCostCode keyed by its SCCODE.
 */
using System.Data;
using Sage.CRE.CloudConnector.Integration.Interfaces.DataContracts;

namespace Sage.MINOVIO.CloudIntegration.Common
{
	internal class EQEquipmentCostCodeListProvider : ListProviderBase<EquipmentCostCode>
	{
		protected override string EntityName { get { return "[187I]"; } }
		protected override string EntitiesName { get { return "[187IP]"; } }
		protected override string DataFileType { get { return EQS.FileType; } }
		protected override string ApplicationName { get { return EQS.Application; } }
		protected override string ApplAbbr { get { return EQS.ApplAbbr; } }
		protected override MINOVIO.CloudIntegration.Data.CommandProviderBase CommandProvider { get { return new MINOVIO.CloudIntegration.Data.EQCommandProvider(); } }
		protected override string StoredProcedureName { get { return "EQCostCodeList_Select"; } }

		internal override string GetRowKeyValues(DataRow row)
		{
			string cost_code_id = row["SCCODE"].ToString();

			// The key is the entity token, a space, then the code; SCCODE "100" gives "[187I]
			// 100".
			return string.Format("{0} {1}", EntityName, cost_code_id);
		}

		protected override EquipmentCostCode CreateEntity(DataRow row)
		{
			// EquipmentCostCode ID is the Cost Code.
			string cost_code_id = row["SCCODE"].ToString();

			// SCCODE fills both the first and second arguments; SCDESC supplies the description.
			EquipmentCostCode equipmentCostCode =
				new EquipmentCostCode(
					cost_code_id,
					cost_code_id,
					row["SCDESC"].ToString()
					);

			return equipmentCostCode;
		}
	}
}
