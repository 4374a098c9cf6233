/*
 * Supplies job-cost category data by overriding the hooks of ListProviderBase<Category>: names,
 * data file type, application, a command provider and the stored procedure spJCCategoryList. Each
 * DataRow is turned into a Category, with the numeric CCTYPE column mapped to a text label and
 * CSTATUS mapped through JCJobListProvider. It also builds a readable key string per row and gives
 * internal callers the raw DataTable.
 */
using System.Data;
using Sage.CRE.CloudConnector.Integration.Interfaces.DataContracts;
using Sage.Business.CRE;
using Sage.MINOVIO.CloudIntegration.Data;

namespace Sage.MINOVIO.CloudIntegration.Common
{
    class JCCategoryListProvider : ListProviderBase<Category>
    {
        protected override string EntityName
        {
            get { return "[12I]"; }
        }

        protected override string EntitiesName
        {
            get { return "[12IP]"; }
        }

        protected override string DataFileType
        {
            get { return JCM.FileType; }
        }

        protected override string ApplicationName
        {
            get { return JCM.Application; }
        }

        protected override string ApplAbbr
        {
            get { return JCM.ApplAbbr; }
        }

        /// <summary>
        /// Each read of this property creates a new JCCommandProvider.
        /// </summary>
        protected override CommandProviderBase CommandProvider
        {
            get { return new JCCommandProvider(); }
        }

        protected override string StoredProcedureName
        {
            get { return "spJCCategoryList"; }
        }

        /// <summary>
        /// Builds the key text from the job, phase and category columns, adding the extra part only
        /// when CEXTRA is non-empty. For example, CJOB "100", CEXTRA "", CPHASE "10" and CAT "5"
        /// give "[16I] 100, [18I] 10, [12I] 5".
        /// </summary>
        internal override string GetRowKeyValues(DataRow row)
        {
            string rowKeyValues;
            string jobNo = row["CJOB"].ToString();
            string extraNo = row["CEXTRA"].ToString();
            string phaseNo = row["CPHASE"].ToString();
            string catNo = row["CAT"].ToString();

            if (string.IsNullOrEmpty(extraNo))
            {
                rowKeyValues = string.Format("[16I] {0}, [18I] {1}, [12I] {2}", jobNo, phaseNo, catNo);
            }
            else
            {
                rowKeyValues = string.Format("[16I] {0}, [15I] {1}, [18I] {2}, [12I] {3}", jobNo, extraNo, phaseNo, catNo);
            }
            return rowKeyValues;
        }

        protected override Category CreateEntity(DataRow row)
        {
            // The CAT value is passed twice, as both the fourth and fifth constructor arguments.
            return new Category(
                row["CJOB"].ToString(),
                row["CEXTRA"].ToString(),
                row["CPHASE"].ToString(),
                row["CAT"].ToString(),
                row["CAT"].ToString(),
                row["CDESC"].ToString(),
                GetAccumulationType(row["CCTYPE"].ToString()),
                JCJobListProvider.GetStatusValue(row["CSTATUS"].ToString()));
        }

        /// <summary>
        /// Parses CCTYPE as an integer and maps 1 to 6 to labels. Non-numeric text or any other
        /// number returns an empty string, so "3" gives "Subcontract" and "7" gives "".
        /// </summary>
        private string GetAccumulationType(string accumulateAsString)
        {
            string accumulateAs = string.Empty;
            int accumulationType;
            if (int.TryParse(accumulateAsString, out accumulationType))
            {
                switch (accumulationType)
                {
                    case 1:
                        accumulateAs = "Labor";
                        break;
                    case 2:
                        accumulateAs = "Material";
                        break;
                    case 3:
                        accumulateAs = "Subcontract";
                        break;
                    case 4:
                        // Case 4 is the only label produced through a FormattingService, which is
                        // created on each such call.
                        var storedFormattingRepository = new FormattingService();
                        accumulateAs = storedFormattingRepository.ReplaceDescriptions("[69I]");   
                        break;
                    case 5:
                        accumulateAs = "Overhead";
                        break;
                    case 6:
                        accumulateAs = "Other";
                        break;
                }
            }
            return accumulateAs;
        }

        /// <summary>
        /// Exposes the base GetEntitiesDataTable result to internal callers without converting rows
        /// to Category objects.
        /// </summary>
        internal DataTable GetCategoriesDataTable()
        {
            return GetEntitiesDataTable();
        }
    }
}
