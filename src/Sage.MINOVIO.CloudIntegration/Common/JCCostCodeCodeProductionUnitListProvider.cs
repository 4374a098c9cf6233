/*
 * Supplies job cost code production units through the shared ListProviderBase flow. It runs
 * spJCAllCostCodesForSCA, the same procedure the cost code provider uses, and reads only the job,
 * extra, phase and production-unit description columns of each row.
 */
using System.Data;
using Sage.Data.AOF;
using Sage.AOF;
using Sage.CRE.CloudConnector.Integration.Interfaces.DataContracts;

namespace Sage.MINOVIO.CloudIntegration.Common
{
    internal class JCCostCodeCodeProductionUnitListProvider : ListProviderBase<CostCodeProductionUnit>
    {
        /// <summary>
        /// Column names read from the stored-procedure result, shared by the key text and the
        /// entity mapping.
        /// </summary>
        public static class ColName
        {
            public static readonly string PJOB = "PJOB";
            public static readonly string PEXTRA = "PEXTRA";
            public static readonly string PHASE = "PHASE";
            public static readonly string PPUDESC = "PPUDESC";
        }

        protected override string EntityName { get { return "[18I]";} }
        protected override string EntitiesName { get { return "[18IP]"; } }
        protected override string DataFileType { get { return JCM.FileType; } }
        protected override string ApplicationName { get { return JCM.Application; } }
        protected override string ApplAbbr { get { return JCM.ApplAbbr; } }
        protected override Data.CommandProviderBase CommandProvider { get { return new Data.JCCommandProvider(); } }
        protected override string StoredProcedureName               { get { return "spJCAllCostCodesForSCA"; } }

        /// <summary>
        /// Builds the row label used in error messages. The extra segment appears only when PEXTRA
        /// is non-empty: job J1 with phase P1 and no extra gives the job token, J1, the phase token
        /// and P1, and a non-empty extra adds its own token between them.
        /// </summary>
        internal override string GetRowKeyValues(DataRow row)
        {
            string rowKeyValues;

            string jobId = row[ColName.PJOB].ToString();
            string extraJobId = row[ColName.PEXTRA].ToString();
            string phaseId = row[ColName.PHASE].ToString();
            if (string.IsNullOrEmpty(extraJobId))
            {
                rowKeyValues = string.Format("[16I] {0}, [18I] {1}", jobId, phaseId);
            }
            else
            {
                rowKeyValues = string.Format("[16I] {0}, [15I] {1}, [18I] {2}", jobId, extraJobId, phaseId);
            }

            return rowKeyValues;
        }

        protected override CostCodeProductionUnit CreateEntity(DataRow row)
        {
            CostCodeProductionUnit costCode = new CostCodeProductionUnit(
                row[ColName.PJOB].ToString()
                , row[ColName.PEXTRA].ToString()
                , row[ColName.PHASE].ToString()
                , row[ColName.PPUDESC].ToString()
                );

            return costCode;
        }

    }
}
