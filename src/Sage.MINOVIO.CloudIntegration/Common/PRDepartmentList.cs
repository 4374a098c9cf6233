/*
 * Reads department records through ListProviderBase, filling in the entity labels, the file type
 * and application values from PRS, a PRCommandProvider and the stored procedure spDepartments.
 * Every result row is turned into a Department that takes its identifier and name from the DEPT
 * column and its description from DNAME. GetDataTable gives callers inside the assembly the
 * unconverted table from the base class. The layout mirrors the pay group provider, with only
 * these values changed.
 */
using System.Data;
using Sage.MINOVIO.CloudIntegration.Data;

namespace Sage.MINOVIO.CloudIntegration.Common
{
    /// <summary>
    /// Internal structure for holding record key values for Department records.
    /// </summary>
    internal class Department
    {
        /// <summary>
        /// Assigned once in the constructor and never exposed.
        /// </summary>
        private string UniqueIdentifier;
        private string Name;
        private string Description;

        internal Department(string uniqueID, string name, string description)
        {
            UniqueIdentifier = uniqueID;
            Name = name;
            Description = description;
        }
    }

    /// <summary>
    /// Internal ListProvider for Department data
    /// </summary>
    internal class PRDepartmentListProvider : ListProviderBase<Department>
    {
        /// <summary>
        /// Gets the name of the entity we are providing a list for.
        /// </summary>
        /// <value>Name of the entity.</value>
        protected override string EntityName
        {
            // Prefix for the key text produced by GetRowKeyValues.
            get { return "[33I]"; }
        }

        /// <summary>
        /// Gets the name of the entity group we are providing a list for.
        /// </summary>
        /// <value>Name of the entity group.</value>
        protected override string EntitiesName
        {
            get { return "[33IP]"; }
        }

        /// <summary>
        /// Gets the data file type for this import.
        /// </summary>
        /// <value>The data file type.</value>
        protected override string DataFileType
        {
            // All three application settings are read from PRS.
            get { return PRS.FileType; }
        }

        /// <summary>
        /// Gets the name of the application.
        /// </summary>
        /// <value>Name of the application.</value>
        protected override string ApplicationName
        {
            get { return PRS.Application; }
        }

        /// <summary>
        /// Gets the name of the application abbreviation.
        /// </summary>
        /// <value>The application abbr.</value>
        protected override string ApplAbbr
        {
            get { return PRS.ApplAbbr; }
        }

        /// <summary>
        /// Gets the command provider.
        /// </summary>
        /// <value>The command provider.</value>
        protected override Sage.MINOVIO.CloudIntegration.Data.CommandProviderBase CommandProvider
        {
            // Each read of this property yields a fresh PRCommandProvider.
            get { return new Sage.MINOVIO.CloudIntegration.Data.PRCommandProvider(); }
        }

        /// <summary>
        /// Gets the name of the stored procedure.
        /// </summary>
        /// <value>Name of the stored procedure.</value>
        protected override string StoredProcedureName
        {
            // Stored procedure whose rows carry the DEPT and DNAME columns used below.
            get { return "spDepartments"; }
        }

        /// <summary>
        /// Gets the row key values.
        /// </summary>
        /// <param name="row">The row.</param>
        /// <returns></returns>
        internal override string GetRowKeyValues(DataRow row)
        {
            // Formats label, space and DEPT value; a DEPT of "100" gives "[33I] 100".
            string uniqueID = row["DEPT"].ToString();
            return string.Format("{0} {1}", EntityName, uniqueID);
        }

        /// <summary>
        /// Creates the entity.
        /// </summary>
        /// <param name="row">The row.</param>
        /// <returns></returns>
        protected override Department CreateEntity(DataRow row)
        {
            // The DEPT value fills both the identifier and the name, and DNAME the description. An
            // empty or DBNull cell becomes an empty string through ToString.
            Department department = new Department(row["DEPT"].ToString(), row["DEPT"].ToString(), row["DNAME"].ToString());

            return department;
        }
        /// <summary>
        /// Returns the Data Table
        /// </summary>
        /// <returns></returns>
        internal DataTable GetDataTable()
        {
            // Passes the base table through untouched to internal callers.
            return base.GetEntitiesDataTable();
        }
    }
}
