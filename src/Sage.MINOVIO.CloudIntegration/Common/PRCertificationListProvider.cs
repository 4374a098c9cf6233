/*
 * Supplies payroll certification classes through the shared ListProviderBase flow by running
 * spCertifiedClass. Each row becomes a Certification whose identifier and name are both CCID, with
 * CCDESC as its description.
 */
using System.Data;
using Sage.CRE.CloudConnector.Integration.Interfaces.DataContracts;

namespace Sage.MINOVIO.CloudIntegration.Common
{
    internal class PRCertificationListProvider : ListProviderBase<Certification>
    {
        protected override string EntityName { get { return "[71I]"; } }
        protected override string EntitiesName { get { return "[71IP]"; } }
        protected override string DataFileType { get { return PRS.FileType; } }
        protected override string ApplicationName { get { return PRS.Application; } }
        protected override string ApplAbbr { get { return PRS.ApplAbbr; } }

        /// <summary>
        /// A new command provider is built each time the base reads this.
        /// </summary>
        protected override Data.CommandProviderBase CommandProvider { get { return new Data.PRCommandProvider(); } }
        protected override string StoredProcedureName               { get { return "spCertifiedClass"; } }

        /// <summary>
        /// Labels a row for error messages with the entity name token and the CCID value.
        /// </summary>
        internal override string GetRowKeyValues(DataRow row)
        {
            string certId = row["CCID"].ToString();
            return string.Format("{0} {1}", EntityName, certId);
        }

        protected override Certification CreateEntity(DataRow row)
        {
            Certification certification = 
                new Certification(row["CCID"].ToString(), row["CCID"].ToString(), row["CCDESC"].ToString());
            return certification;
        }
   }
}
