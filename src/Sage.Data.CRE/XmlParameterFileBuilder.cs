/*
 * Fills a template XML text, taken from ProviderResources.XmlFileFormat, with nine settings. Each
 * property is a plain get/set over its backing field. GetXml replaces each bracketed placeholder
 * with the matching property value, while GetRawXml returns the template unchanged.
 */
using System;

namespace Sage.Data.CRE
{
    // Note, this is a useful class if you need to create a key file for generating stored procedures.
    public class XmlParameterFileBuilder
    {
        /// <summary>
        /// Backs PathToStoredProcedureSqlFile, whose name differs from this field's, and fills the
        /// [PathToStoredProcedureSqlFile] placeholder.
        /// </summary>
        private string pathToStoredProcedureDll;
        private string pathToStoredProcedureSql;
        private string storedProcedureNamespace;
        private string storedProcedureClassname;
        private string pathToDatabase;
        private string connectionType;
        private string keyFileLocation;
        private string fileVersion;
        private string assemblyVersion;

        /// <summary>
        /// Each Replace swaps every occurrence of its placeholder. A property left null removes the
        /// placeholder, because String.Replace with a null replacement deletes the match. The
        /// replacements run in sequence, so a value that itself contains a later placeholder such
        /// as "[FileVersion]" is replaced again.
        /// </summary>
        public string GetXml()
        {
            string xml = ProviderResources.XmlFileFormat;
            xml = xml.Replace("[PathToStoredProcedureDll]", PathToStoredProcedureDll);
            xml = xml.Replace("[StoredProcedureNamespace]", StoredProcedureNamespace);
            xml = xml.Replace("[StoredProcedureClassname]", StoredProcedureClassname);
            xml = xml.Replace("[PathToDatabase]", PathToDatabase);
            xml = xml.Replace("[ConnectionType]", ConnectionType);
            xml = xml.Replace("[KeyFileLocation]", KeyFileLocation);
            xml = xml.Replace("[FileVersion]", FileVersion);
            xml = xml.Replace("[AssemblyVersion]", AssemblyVersion);
            xml = xml.Replace("[PathToStoredProcedureSqlFile]", PathToStoredProcedureSqlFile);

            return xml;
        }

        /// <summary>
        /// Static, so the unfilled template can be read without creating a builder.
        /// </summary>
        public static string GetRawXml()
        {
            return ProviderResources.XmlFileFormat;
        }

        public string PathToStoredProcedureDll
        {
            get { return pathToStoredProcedureDll; }
            set { pathToStoredProcedureDll = value; }
        }
        public string PathToDatabase
        {
            get { return pathToDatabase; }
            set { pathToDatabase = value; }
        }
        public string StoredProcedureNamespace
        {
            get { return storedProcedureNamespace; }
            set { storedProcedureNamespace = value; }
        }
        public string StoredProcedureClassname
        {
            get { return storedProcedureClassname; }
            set { storedProcedureClassname = value; }
        }
        public string ConnectionType
        {
            get { return connectionType; }
            set { connectionType = value; }
        }
        public string KeyFileLocation
        {
            get { return keyFileLocation; }
            set { keyFileLocation = value; }
        }
        public string FileVersion
        {
            get { return fileVersion; }
            set { fileVersion = value; }
        }
        public string AssemblyVersion
        {
            get { return assemblyVersion; }
            set { assemblyVersion = value; }
        }

        public string PathToStoredProcedureSqlFile
        {
            get { return pathToStoredProcedureSql; }
            // Only stores the value. It takes effect in the next GetXml call.
            set {
                pathToStoredProcedureSql = value; 
            }
        }
    }
}
