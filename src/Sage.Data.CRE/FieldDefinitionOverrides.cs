/*
 * Loads field-definition overrides from XML, either a file in the accounting miscellaneous folder
 * or a supplied string, and applies them to rows describing fields. BuildHashes indexes each
 * FieldOverride element by table name and by a combined table-and-field key. ProcessRow then
 * copies the element's other attributes into row columns of the same name. When the file is
 * absent, _document stays null and both public methods do nothing.
 */
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Xml;
using static Sage.Configuration.Paths;

namespace Sage.Data.CRE
{
    internal sealed class FieldDefinitionOverrides
    {
        private const string FieldName = "FIELD_NAME";
        private const string TableName = "TABLE_NAME";

        /// <summary>
        /// Null only when the parameterless constructor finds no file. Both public methods check it
        /// first.
        /// </summary>
        private XmlDocument _document;
        private Hashtable _tableInDatabase = new Hashtable();
        private Hashtable _tableFieldToXmlNode = new Hashtable();

        public FieldDefinitionOverrides()
        {
            string path = Path.Combine(AccountingPaths.MiscellaneousFolder, "TS.dct.ovr");
            if (File.Exists(path))
            {
                _document = new XmlDocument();
                // With no resolver, DTDs and external entities referenced by the XML are not
                // fetched.
                _document.XmlResolver = null;
                _document.Load(path);
                BuildHashes();
            }
        }
        public FieldDefinitionOverrides(string data)
        {
            _document = new XmlDocument();
            _document.XmlResolver = null;
            _document.LoadXml(data);
            BuildHashes();
        }

        public bool HasOverrides(string tableName)
        {
            // A missing table gives a null from the Hashtable indexer and therefore false. A null
            // tableName throws inside the try and also ends as false.
            if(_document == null)
            {
                return false;
            }

            bool result = false;

            try
            {
                if (_tableInDatabase[tableName] != null)
                {
                    result = true;
                }
            }
            catch { }
            return result;
        }

        public void ProcessRow(string tableName, DataRow row)
        {
            try
            {
                if (_document == null)
                {
                    return;
                }

                // Search for a node with tablename = to table name, and field name = to field name

                string fieldName = row[FieldName].ToString();

                // The lookup is an exact, case-sensitive string key built the same way as in
                // BuildHashes.
                XmlNode node = _tableFieldToXmlNode[TableFieldKey(tableName, fieldName)] as XmlNode;
                if (node != null)
                {
                    foreach (XmlAttribute attribute in node.Attributes)
                    {
                        // TABLE_NAME and FIELD_NAME only identify the override, so they are never
                        // copied into the row.
                        if (attribute.Name != TableName && attribute.Name != FieldName)
                        {
                            try
                            {
                                // A value the column rejects is skipped the same way, leaving that
                                // column as it was.
                                row[attribute.Name] = attribute.Value;
                            }
                            catch
                            {
                                // Attributes without a matching column are ignored.
                            }
                        }
                    }
                }
            }
            catch { }
        }

        private void BuildHashes()
        {
            // The "//FieldOverride" path selects such elements at any depth. An element without
            // both attributes throws a NullReferenceException. A repeated table-and-field pair
            // makes Hashtable.Add throw an ArgumentException. Either exception leaves the
            // constructor.
            XmlNodeList nodes = _document.SelectNodes("//FieldOverride");
            foreach (XmlNode node in nodes)
            {
                string tableName = node.Attributes[TableName].Value;
                string fieldName = node.Attributes[FieldName].Value;

                if (_tableInDatabase.Contains(tableName) == false)
                {
                    _tableInDatabase.Add(tableName, true);
                }

                _tableFieldToXmlNode.Add(TableFieldKey(tableName, fieldName), node);
            }
        }

        private string TableFieldKey(string tableName, string fieldName)
        {
            // For example, table "T" and field "F" give "T||!!||F". The separator keeps different
            // pairs apart unless a name itself contains it.
            return string.Format("{0}||!!||{1}", tableName, fieldName);
        }
    }
}
