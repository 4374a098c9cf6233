/*
 * Supplies payroll pay IDs through the shared ListProviderBase flow by running spGetPayIDList.
 * Each row becomes a PayType with its id, a pay type name, a description and a category.
 */
using System.Data;
using Sage.Data.AOF;
using Sage.AOF;
using Sage.CRE.CloudConnector.Integration.Interfaces.DataContracts;
using Sage.MINOVIO.CloudIntegration.Data;

namespace Sage.MINOVIO.CloudIntegration.Common
{
    internal class PRPayIDListProvider : ListProviderBase<PayType>
    {
        protected override string EntityName { get { return "Pay ID"; } }
        protected override string EntitiesName { get { return "Pay IDs"; } }
        protected override string DataFileType { get { return PRS.FileType; } }
        protected override string ApplicationName { get { return PRS.Application; } }
        protected override string ApplAbbr { get { return PRS.ApplAbbr; } }

        protected override CommandProviderBase CommandProvider { get { return new PRCommandProvider(); } }
        protected override string StoredProcedureName               { get { return "spGetPayIDList"; } }

        /// <summary>
        /// Labels a row for error messages as the entity name followed by the PPAYID value.
        /// </summary>
        internal override string GetRowKeyValues(DataRow row)
        {
            string jobId = row["PPAYID"].ToString();
            return string.Format("{0} {1}", EntityName, jobId);
        }

        protected override PayType CreateEntity(DataRow row)
        {
            // PCAT is read with Field<string>, so a database null becomes null rather than the
            // empty string that ToString would give.
            PayType payType =
                new PayType(row["PPAYID"].ToString(), GetPayTypeValue(row["PTYPE"].ToString()), row["PDESC"].ToString(), row.Field<string>("PCAT"));
            return payType;
        }

        /// <summary>
        /// Matches the PTYPE text exactly against 1 to 6. Anything else, including padded text,
        /// gives an empty string.
        /// </summary>
        private static string GetPayTypeValue(string payType)
        {
            string payTypeValue = string.Empty;

            switch (payType)
            {
                case "1":
                    payTypeValue = "Regular";
                    break;
                case "2":
                    payTypeValue = "Overtime";
                    break;
                case "3":
                    payTypeValue = "Other";
                    break;
                case "4":
                    payTypeValue = "Reimbursement";
                    break;
                case "5":
                    payTypeValue = "Accrual";
                    break;
                case "6":
                    payTypeValue = "Cash fringe";
                    break;

            }

            return payTypeValue;
        }

    }
}
