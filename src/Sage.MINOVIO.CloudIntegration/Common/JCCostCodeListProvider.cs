/*
 * Supplies job cost codes, each flagged with the cost types it supports. After the base runs
 * spJCAllCostCodesForSCA, CreateEntitySetup reads whether categories are in use, and CreateEntity
 * calls IsType once per cost type. IsType first checks that type's estimate column. Failing that,
 * it compares PCTYPE, or, when categories are in use, looks for a matching row in a categories
 * table that is loaded once per instance.
 */
using System;
using System.Data;
using Sage.CRE.CloudConnector.Integration.Interfaces.DataContracts;
using Sage.Data.AOF;
using Sage.AOF;


namespace Sage.MINOVIO.CloudIntegration.Common
{
    internal class JCCostCodeListProvider : ListProviderBase<CostCode>
    {
        /// <summary>
        /// Estimate columns ordered by cost type. IsType indexes this array with the type's numeric
        /// value minus one, so that value must lie between 1 and 6.
        /// </summary>
        private readonly static string[] CostCodeEstimateFields = new string[] {
            "PTLEST",
            "PTMEST",
            "PTSEST",
            "PTEEST",
            "PTBEST",
            "PTOEST"
        };

        public static class ColName
        {
            public static readonly string PJOB = "PJOB";
            public static readonly string PEXTRA = "PEXTRA";
            public static readonly string PHASE = "PHASE";
            public static readonly string PDESC = "PDESC";
            public static readonly string PSTATUS = "PSTATUS";
            public static readonly string PGPHASE = "PGPHASE";
        }

        /// <summary>
        /// Set by CreateEntitySetup, which the base calls before the first row; IsType relies on it
        /// being set by then.
        /// </summary>
        private bool _bUsingCategories;
        /// <summary>
        /// Filled lazily by Categories and null until a row needs the category lookup.
        /// </summary>
        private DataTable _dtCategories;

        protected override string EntityName { get { return "[18I]";} }
        protected override string EntitiesName { get { return "[18IP]"; } }
        protected override string DataFileType { get { return JCM.FileType; } }
        protected override string ApplicationName { get { return JCM.Application; } }
        protected override string ApplAbbr { get { return JCM.ApplAbbr; } }
        protected override Data.CommandProviderBase CommandProvider { get { return new Data.JCCommandProvider(); } }
        protected override string StoredProcedureName               { get { return "spJCAllCostCodesForSCA"; } }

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

        public override void CreateEntitySetup()
        {
            JCSettings settings = new JCSettings();
            _bUsingCategories = settings.UsingCategories();
        }

        protected override CostCode CreateEntity(DataRow row)
        {
            // PHASE is passed twice, as identifier and as name. Status goes through the job status
            // mapping, and PGPHASE must hold a non-null bool, because Field<bool> cannot convert a
            // database null.
            CostCode costCode = new CostCode(
                row[ColName.PJOB].ToString()
                , row[ColName.PEXTRA].ToString()
                , row[ColName.PHASE].ToString()
                , row[ColName.PHASE].ToString()
                , row[ColName.PDESC].ToString()
                , JCJobListProvider.GetStatusValue(row[ColName.PSTATUS].ToString())
                , row.Field<bool>(ColName.PGPHASE)
                , this.IsType(row, CostType.Labor)
                , this.IsType(row, CostType.Material)
                , this.IsType(row, CostType.Subcontract)
                , this.IsType(row, CostType.Equipment)
                , this.IsType(row, CostType.Overhead)
                , this.IsType(row, CostType.Other)
                );

            return costCode;
        }
        
        internal bool IsType(DataRow row, CostType type)
        {
            bool bIsType = false;

            // For example, a type whose value is 2 reads PTMEST.
            string estCol = CostCodeEstimateFields[((int)type) - 1];

            // A non-zero estimate alone marks the type as supported and skips the other checks.
            bIsType = (row.Field<double>(estCol) != 0);

            if (!bIsType)
            {
                if (!_bUsingCategories)
                {
                    // Without categories, the single PCTYPE value decides the match, compared as
                    // an integer with the requested type.
                    Int16 nCType = row.Field<Int16>("PCTYPE");
                    bIsType = ((int)type == nCType);
                }
                else
                {
                    // It is necessary to query the categories
                    // table to determiine if this cost code 
                    // supports the specified cost type.
                    string jobID = row.Field<string>(ColName.PJOB);
                    // Field<string> yields null for a database null. EscapeFilterValue passes the
                    // null through, and string.Format writes it as an empty string.
                    string extraJobID = row.Field<string>(ColName.PEXTRA);
                    string phaseID = row.Field<string>(ColName.PHASE);

                    const string filterFormat = "CJOB = '{0}' and CEXTRA = '{1}' and CPHASE = '{2}' and CCTYPE = {3}";
                    // Quotes inside the ids are doubled so the Select filter parses; the type is
                    // inserted unquoted as a number.
                    string filter = string.Format(filterFormat, EscapeFilterValue(jobID), EscapeFilterValue(extraJobID), EscapeFilterValue(phaseID), (int)type);

                    DataRow[] cRows = Categories.Select(filter);
                    bIsType = (cRows.Length > 0);
                }
            }

            return bIsType;
        }


        /// <summary>
        /// Loaded on first use from JCCategoryListProvider and reused for every later row of this
        /// instance.
        /// </summary>
        private DataTable Categories
        {
            get
            {
                if (_dtCategories == null)
                {
                    JCCategoryListProvider provider = new JCCategoryListProvider();
                    _dtCategories = provider.GetCategoriesDataTable();
                }

                return _dtCategories;
            }
        }
    }
}
