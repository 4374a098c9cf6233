// Stand-in for the record engine's built-in system field tables (FLD_TS_FIELDS, FLD_STANDARD_FIELDS,
// FLD_TS_SECTIONS, FLD_TS_CUSTOM_LISTS): each is read from <name>.xml (a DataSet file with its schema) in the
// tsPath://Accounting.Miscellaneous folder; a table with no file is empty.
using System.Data;
using System.IO;

namespace Sage.Data.CRE.Transactional
{
    public static class Tables
    {
        public static DataTable SystemFieldsTable(string name, bool miscellaneous) { return Read(name, "FIELD_CODE"); }

        public static DataTable SystemSectionsTable(string name) { return Read(name, "FLDCODE", "SECTION"); }

        public static DataTable SystemCustomListsTable(string name) { return Read(name, "FLDCODE", "LIST_ITEM"); }

        static DataTable Read(string name, params string[] key)
        {
            string path = Path.Combine(Sage.Configuration.PathRegistrar.ResolveUrl("tsPath://Accounting.Miscellaneous"), name + ".xml");
            DataSet set = new DataSet();
            if (File.Exists(path))
                set.ReadXml(path, XmlReadMode.ReadSchema);
            DataTable table = set.Tables.Contains(name) ? set.Tables[name] : new DataTable(name);
            if (table.PrimaryKey.Length == 0)
            {
                DataColumn[] columns = new DataColumn[key.Length];
                for (int i = 0; i < key.Length; i++)
                    columns[i] = table.Columns.Contains(key[i]) ? table.Columns[key[i]] : table.Columns.Add(key[i], typeof(int));
                table.PrimaryKey = columns;
            }
            if (table.DataSet == set)
                set.Tables.Remove(table);
            return table;
        }
    }
}
