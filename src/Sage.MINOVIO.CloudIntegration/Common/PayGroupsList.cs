/*
 * Reads pay group records through ListProviderBase, supplying only the settings that differ for
 * this entity. These are the entity labels, the file type and application values taken from PRS, a
 * PRCommandProvider and the stored procedure spPayGroups. Each result row becomes a PayGroup whose
 * identifier and name both come from the GROUP column and whose description comes from GNAME.
 * GetDataTable hands the base class's table to callers inside the assembly.
 */
using System.Data;
using Sage.MINOVIO.CloudIntegration.Data;

namespace Sage.MINOVIO.CloudIntegration.Common
{
    /// <summary>
    /// Internal structure for holding record key values for Pay Group records.
    /// </summary>
    internal class PayGroup
    {
        /// <summary>
        /// Set only by the constructor; the class has no accessors for these fields.
        /// </summary>
        private string UniqueIdentifier;
        private string Name;
        private string Description;

        internal PayGroup(string uniqueID, string name, string description)
        {
            UniqueIdentifier = uniqueID;
            Name = name;
            Description = description;
        }
    }

    /// <summary>
    /// Internal ListProvider for Pay Group data
    /// </summary>
    internal class PRPayGroupListProvider : ListProviderBase<PayGroup>
    {
        /// <summary>
        /// Gets the name of the entity we are providing a list for.
        /// </summary>
        /// <value>Name of the entity.</value>
        protected override string EntityName
        {
            // Label used as the prefix of the key text built in GetRowKeyValues.
            get { return "[34I]"; }
        }

        /// <summary>
        /// Gets the name of the entity group we are providing a list for.
        /// </summary>
        /// <value>Name of the entity group.</value>
        protected override string EntitiesName
        {
            get { return "[34IP]"; }
        }

        /// <summary>
        /// Gets the data file type for this import.
        /// </summary>
        /// <value>The data file type.</value>
        protected override string DataFileType
        {
            // The file type, application and abbreviation all come from PRS.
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
            // Creates a new PRCommandProvider every time the property is read.
            get { return new Sage.MINOVIO.CloudIntegration.Data.PRCommandProvider(); }
        }

        /// <summary>
        /// Gets the name of the stored procedure.
        /// </summary>
        /// <value>Name of the stored procedure.</value>
        protected override string StoredProcedureName
        {
            // The stored procedure that supplies the rows read in GetRowKeyValues and
            // CreateEntity.
            get { return "spPayGroups"; }
        }

        /// <summary>
        /// Gets the row key values.
        /// </summary>
        /// <param name="row">The row.</param>
        /// <returns></returns>
        internal override string GetRowKeyValues(DataRow row)
        {
            // Joins the label and the GROUP value with one space; for a GROUP of "A1", the result
            // is "[34I] A1".
            string uniqueID = row["GROUP"].ToString();
            return string.Format("{0} {1}", EntityName, uniqueID);
        }

        /// <summary>
        /// Creates the entity.
        /// </summary>
        /// <param name="row">The row.</param>
        /// <returns></returns>
        protected override PayGroup CreateEntity(DataRow row)
        {
            // GROUP is used for both identifier and name, and GNAME for the description. ToString
            // on a DBNull cell gives an empty string rather than throwing.
            PayGroup payGroup = new PayGroup(row["GROUP"].ToString(), row["GROUP"].ToString(), row["GNAME"].ToString());

            return payGroup;
        }

        /// <summary>
        /// Returns the Data Table
        /// </summary>
        /// <returns></returns>
        internal DataTable GetDataTable()
        {
            // Returns the base class's table as is; internal, so only this assembly can reach the
            // raw rows.
            return base.GetEntitiesDataTable();
        }
    }
}
