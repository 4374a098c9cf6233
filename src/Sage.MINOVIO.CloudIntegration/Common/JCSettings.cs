/*
 * Reads the job cost control settings into one cached table on first use. UsingCategories answers
 * from the single settings row. Init can also be called directly to reload the table.
 */
using System;
using System.Data;

using Sage.AOF;
using Sage.Data.AOF;
using Sage.Data.CRE;
using Sage.MINOVIO.CloudIntegration.Data;

namespace Sage.MINOVIO.CloudIntegration.Common
{
    public class JCSettings
    {
        /// <summary>
        /// Null until Init runs; once loaded, it is reused by every later UsingCategories call.
        /// </summary>
        private DataTable _dtJCSettings;

        public void Init()
        {
            DataAccessor da = new DataAccessor(CRESessionFactory.GetCRESession().CompanyDataFolderConnection);
            CommandProviderBase command = new JCCommandProvider();

            WorkingSet ws = new WorkingSet();
            try
            {
                // Reassigned only if the query succeeds; if it throws, the previous table remains.
                _dtJCSettings = da.GetDataTable(command.Command("spJCCostControls"), ws);
            }
            finally
            {
                ws.Dispose();
            }
        }

        /// <summary>
        /// Returns true only when exactly one settings row exists and its CCATUSG value is 1; a
        /// value of 0, or zero or several rows, gives false.
        /// </summary>
        public bool UsingCategories()
        {
            bool usingCategories = false;

            if (_dtJCSettings == null)
            {
                Init();
            }

            if (SettingsRetrieved())
            {
                usingCategories = _dtJCSettings.Rows[0].Field<Int16>("CCATUSG") == 1 ? true : false;
            }

            return usingCategories;
        }

        private bool SettingsRetrieved()
        {
            // Requires exactly one row; an empty table or a table with several rows counts as not
            // retrieved.
            return _dtJCSettings != null && _dtJCSettings.Rows.Count == 1;
        }
    }
}
