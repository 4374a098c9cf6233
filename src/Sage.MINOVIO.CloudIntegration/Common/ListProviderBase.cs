/*
 * Runs the shared pipeline behind the list providers. Subclasses name a stored procedure and a
 * command provider, and GetEntities fetches the rows. It then calls CreateEntitySetup,
 * GetRowKeyValues and CreateEntity for each row in order, then CreateEntityCleanup, and collects
 * the results into an array. Both the fetch and the conversion are wrapped, so a failure is logged
 * as a severe error and rethrown as ListProviderException. The messages are built from the
 * subclass's entity, application and file-type names.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Sage.AOF;
using Sage.Data.AOF;
using Sage.Business.CRE;
using Sage.Logging;
using Sage.MINOVIO.CloudIntegration.Data;

namespace Sage.MINOVIO.CloudIntegration.Common
{
    public abstract class ListProviderBase<T> where T:class
    {
        #region accessors
        /// <summary>
        /// Name of the entity record for use in error or status messages.
        /// </summary>
        protected abstract string EntityName { get; }

        /// <summary>
        /// Name of a collection of the entity records for use in error or status messages.
        /// </summary>
        protected abstract string EntitiesName  { get; }

        /// <summary>
        /// The Sage CRE type description for the application main file.
        /// </summary>
        protected abstract string DataFileType { get; }
        
        /// <summary>
        /// The Sage CRE application name.
        /// </summary>
        protected abstract string ApplicationName { get; }

        /// <summary>
        /// Short application abbreviation placed in the message when a row fails to convert.
        /// </summary>
        protected abstract string ApplAbbr { get; }
        /// <summary>
        /// Converts one result row into the contract type; an exception thrown here is reported
        /// with that row's key text.
        /// </summary>
        protected abstract T CreateEntity(DataRow ccRow);
        protected abstract CommandProviderBase CommandProvider { get; }
        protected abstract string StoredProcedureName { get; }

        /// <summary>
        /// Describes a row for error messages. It is called before CreateEntity so that a failing
        /// row can be named.
        /// </summary>
        internal abstract string GetRowKeyValues(DataRow entityRow);

        #endregion
        #region public methods
        /// <summary>
        /// Returns an empty array when the query yields null or no rows.
        /// </summary>
        public virtual T[] GetEntities()
        {
            List<T> entities = new List<T>();
            DataTable dt = null;
            try
            {
                dt = GetEntitiesDataTable();
            }
            catch (Exception ex)
            {
                FormattingService formattingService = new FormattingService();

                // provide useful logging
                LogEntry entry = new LogEntry();
                entry.LogType = LogType.Error;
                entry.Severity = LogSeverity.Severe;
                entry.Task = formattingService.ReplaceDescriptions(string.Format(StringResource.GetEntityRecordsFormat, EntityName));

                string message = formattingService.ReplaceDescriptions(string.Format(StringResource.ErrorRetrievingEntitiesFormat, GetType().Name, EntitiesName));
                entry.Message = message;
                entry.Details = ex.ToString();
                // The log keeps the generic retrieval message; the checks below replace only the
                // text of the thrown exception.
                entry.Create();

                // In-use and corrupt errors match on exact exception text, and a missing table
                // matches on two fragments. Each maps to a message filled with the application,
                // file type and entity names.
                if (ex.Message.Equals("File in use"))
                    message = formattingService.ReplaceDescriptions(string.Format(StringResource.ErrorXYZInUseFormat, ApplicationName, DataFileType, EntityName));
                else if (ex.Message.Equals("Corrupt data"))
                    message = formattingService.ReplaceDescriptions(string.Format(StringResource.ErrorXYZCorruptFormat, ApplicationName, DataFileType, EntityName));
                else if (ex.Message.Contains("The table") && ex.Message.Contains("is not available in this Sage CRE data provider connection"))
                    message = formattingService.ReplaceDescriptions(string.Format(StringResource.ErrorXYZNotFoundFormat, ApplicationName, DataFileType, EntityName));
                throw new ListProviderException(message, ex);
            }
            if (dt != null && dt.Rows != null) 
            {
                string rowKeyValues = string.Empty;
                try
                {
                    this.CreateEntitySetup();

                    foreach (DataRow row in dt.Rows)
                    {
                        // The key text is taken before the entity is built, so if CreateEntity
                        // throws, the message names this row.
                        rowKeyValues = this.GetRowKeyValues(row);
                        T entity = this.CreateEntity(row);
                        entities.Add(entity);
                    }

                    // Reached only after every row has converted.
                    this.CreateEntityCleanup();
                }
                catch(Exception ex)
                {
                    FormattingService formattingService = new FormattingService();

                    // provide nicer log/UI messages
                    LogEntry entry = new LogEntry();
                    entry.LogType = LogType.Error;
                    entry.Severity = LogSeverity.Severe;
                    entry.Task = formattingService.ReplaceDescriptions(string.Format(StringResource.GetEntityRecordsFormat, EntityName));

                    string message = formattingService.ReplaceDescriptions(string.Format(StringResource.ErrorReadingEntityDataFormat, ApplAbbr, rowKeyValues));

                    entry.Message = message;
                    entry.Details = ex.ToString();
                    entry.Create();

                    throw new ListProviderException(message, ex);
                }
            }

            return entities.ToArray();
        }

        /// <summary>
        /// Hook run once before the first row; the default does nothing.
        /// </summary>
        public virtual void CreateEntitySetup()
        {

        }

        /// <summary>
        /// Hook run once after the last row converts; the default does nothing.
        /// </summary>
        public virtual void CreateEntityCleanup()
        {

        }

      
        #endregion
        #region protected methods
        /// <summary>
        /// Subclasses may override this. The default runs StoredProcedureName through
        /// CommandProvider on the session's company data folder connection and returns whatever
        /// table the accessor gives.
        /// </summary>
        protected virtual DataTable GetEntitiesDataTable()
        {
            DataTable dt = null;


            DataAccessor accessor = new DataAccessor(Sage.Data.CRE.CRESessionFactory.GetCRESession().CompanyDataFolderConnection);
            // Read once here, since the subclass getters build a new provider on every access.
            CommandProviderBase commandProvider = this.CommandProvider;
            using(WorkingSet ws = new WorkingSet())
            {
                dt = accessor.GetDataTable(commandProvider.Command(StoredProcedureName), ws);
            }
            return dt;
        }

        /// <summary>
        /// Doubles single quotes for use inside a quoted DataTable.Select literal, so O'Neil
        /// becomes O''Neil; null stays null.
        /// </summary>
        protected static string EscapeFilterValue(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
        #endregion

        /// <summary>
        /// Custom exception for the list providers.
        /// </summary>
        [Serializable]
        public class ListProviderException : Exception
        {
            /// <summary>
            /// Nested in a generic class, so each ListProviderBase&lt;T&gt; has its own exception
            /// type, and a catch must name the matching T.
            /// </summary>
            public ListProviderException() { }

            public ListProviderException(string message)
                : base(message) { }

            public ListProviderException(string message, Exception innerException)
                : base(message, innerException) { }

            protected ListProviderException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
                : base(info, context) { }
        }
    }
}
