/*
 * Supplies the job list through the shared ListProviderBase flow. Rows from spJCAllJobsSummary are
 * mapped into an InternalContact and converted to a Job. GetStatusValue turns status codes into
 * display text and is reused by the cost code provider.
 */
using System.Data;
using Sage.CRE.CloudConnector.Integration.Interfaces.DataContracts;
using Sage.MINOVIO.CloudIntegration.Data;

namespace Sage.MINOVIO.CloudIntegration.Common
{
    internal class JCJobListProvider : ListProviderBase<Job>
    {
        protected override string EntityName { get { return "[16I]"; } }
        protected override string EntitiesName { get { return "[16IP]"; } }
        protected override string DataFileType { get { return JCM.FileType; } }
        protected override string ApplicationName { get { return JCM.Application; } }
        protected override string ApplAbbr { get { return JCM.ApplAbbr; } }

        protected override Job CreateEntity(DataRow row)
        {
            // JOB is both the unique identifier and the name. JSPHN, JFPHN and JPHN map to phone,
            // fax and mobile respectively.
            InternalContact contactInfo = new InternalContact()
            {
                UniqueIdentifier    = row["JOB"].ToString(),
                Name                = row["JOB"].ToString(),
                Description         = row["JDESC"].ToString(),
                Status              = GetStatusValue(row["JSTATUS"].ToString()),
                Address1            = row["JADDR1"].ToString(),
                Address2            = row["JADDR2"].ToString(),
                City                = row["JCITY"].ToString(),
                State               = row["JSTATE"].ToString(),
                PostalCode          = row["JZIP"].ToString(),
                Phone               = row["JSPHN"].ToString(),
                Fax                 = row["JFPHN"].ToString(),
                Mobile              = row["JPHN"].ToString()
            };
            // GetAsJob converts the contact details into the Job contract returned to the base.
            return contactInfo.GetAsJob();
        }

        /// <summary>
        /// A fresh command provider on each read; GetEntitiesDataTable reads it once per query.
        /// </summary>
        protected override CommandProviderBase CommandProvider { get { return new JCCommandProvider(); } }
        protected override string StoredProcedureName               { get { return "spJCAllJobsSummary"; } }

        /// <summary>
        /// Labels a row for error messages as the job entity name followed by the job id.
        /// </summary>
        internal override string GetRowKeyValues(DataRow row)
        {
            string jobId = row["Job"].ToString();
            return string.Format("{0} {1}", EntityName, jobId);
        }

        #region internal static methods

        /// <summary>
        /// Parses the status as an integer and matches it against StatusCode. Unparsable text or an
        /// unmatched code gives an empty string, which callers receive unchanged.
        /// </summary>
        internal static string GetStatusValue(string statusAsString)
        {
            string displayStatus = string.Empty;

            int statusId;
            if (int.TryParse(statusAsString, out statusId))
            {
                switch (statusId)
                {
                    case (int)StatusCode.Unstarted:
                        displayStatus = "Unstarted";
                        break;
                    case (int)StatusCode.InProgress:
                        displayStatus = "In progress";
                        break;
                    case (int)StatusCode.Closed:
                        displayStatus = "Closed";
                        break;
                }
            }

            return displayStatus;
        }

        #endregion
    }
}
