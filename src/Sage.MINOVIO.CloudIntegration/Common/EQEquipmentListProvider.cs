/*
 * Supplies the equipment list through the shared ListProviderBase flow. It runs spEQEquipmentList
 * and makes each row an Equipment whose identifier and name are both EQUIP, with EDESC as its
 * description.
 */
using System.Data;
using Sage.CRE.CloudConnector.Integration.Interfaces.DataContracts;

namespace Sage.MINOVIO.CloudIntegration.Common
{
    internal class EQEquipmentListProvider : ListProviderBase<Equipment>
    {
        protected override string EntityName { get { return "[69I]";} }
        protected override string EntitiesName      { get { return "[69IP]";} }
        protected override string DataFileType { get { return EQM.FileType; } }
        protected override string ApplicationName { get { return EQM.Application; } }
        protected override string ApplAbbr { get { return EQM.ApplAbbr; } }
        
        /// <summary>
        /// A new command provider is built on each read; the base reads it once per query.
        /// </summary>
        protected override Data.CommandProviderBase CommandProvider { get { return new Data.EQCommandProvider(); } }
        protected override string StoredProcedureName               { get { return "spEQEquipmentList"; } }

        /// <summary>
        /// Labels a row for error messages as a bracketed token followed by the equipment id.
        /// </summary>
        internal override string GetRowKeyValues(DataRow row)
        {
            string rowKeyValues;
            string equipId = row["EQUIP"].ToString();
            rowKeyValues = string.Format("[187I] {0}", equipId);

            return rowKeyValues;
        }

        protected override Equipment CreateEntity(DataRow row)
        {
            string equipId = row["EQUIP"].ToString();
            Equipment equipment = new Equipment(
                equipId, equipId, row["EDESC"].ToString()
                );
            return equipment;
        }
    }
}
