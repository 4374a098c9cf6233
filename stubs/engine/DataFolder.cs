// Stand-in for the record engine's data folder (the original wraps a native ISAM engine): a company data
// folder on disk, its file-locations table (read from the TS.CTL data file), descriptions and key activation.
using System;
using System.Data;
using System.IO;
using System.Threading;

namespace Sage.Data.CRE.Transactional
{
    public class DataFolder : IVirtualDataFolder
    {
        static int _handles;
        string _path;
        IntPtr _handle;

        public DataFolder() : this(null) { }

        public DataFolder(string path) : this(path, CursorMode.Normal, "", "") { }

        public DataFolder(string path, CursorMode mode, string uid, string pwd) : this(path, mode, uid, pwd, false) { }

        public DataFolder(string path, CursorMode mode, string uid, string pwd, bool upgradeControlFile)
        {
            if (path != null && !Directory.Exists(path))
                throw new TSMarshalDataException(tsErrorCodes.tsFILE_NOT_FOUND, "Data folder not found: " + path);
            _path = path;
            _handle = new IntPtr(Interlocked.Increment(ref _handles));
        }

        public IntPtr Handle { get { return _handle; } }

        public string Path { get { return _path; } }

        public void Refresh() { }

        public void Close() { }

        public string StandardDescription(string desc) { return desc; }

        public string CustomDescription(string desc) { return desc; }

        /// <summary>The control file's "File Locations" records as a table FILE_ABBR, DATA_PATH keyed on FILE_ABBR.</summary>
        public DataTable Files(string tableName)
        {
            DataTable table = new DataTable(tableName);
            table.Columns.Add("FILE_ABBR", typeof(string));
            table.Columns.Add("DATA_PATH", typeof(string));
            table.PrimaryKey = new DataColumn[] { table.Columns["FILE_ABBR"] };
            XioRecord rec = ControlRecord("File Locations");
            if (rec != null)
                for (bool more = rec.FetchFirst(0, false); more; more = rec.FetchNext(0, false))
                    table.Rows.Add(rec.GetField("FILEABR"), rec.GetField("DATAPTH"));
            return table;
        }

        internal XioRecord ControlRecord(string description)
        {
            string ctl = _path == null ? null : System.IO.Path.Combine(_path, "TS.CTL");
            if (ctl == null || !File.Exists(ctl))
                return null;
            XioDictionary dct = new XioDictionary(ctl);
            for (int i = 1; i <= dct.GetFileDef().NumRecords; i++)
                if (string.Equals(dct.GetRecordDef(i).RecordDescription, description, StringComparison.OrdinalIgnoreCase))
                    return new XioRecord(ctl, i, dct, 0);
            return null;
        }

        /// <summary>A key is active unless its definition in the data file's dictionary is marked inactive.</summary>
        public bool IsKeyActive(string abbr, string filename, int keyNumber)
        {
            return !new XioDictionary(DataFilePath(abbr, filename)).GetKeyDef(keyNumber).Inactive;
        }

        public void ActivateKey(string abbr, string filename, int keyNumber, bool activate)
        {
            XioDictionary dct = new XioDictionary(DataFilePath(abbr, filename));
            dct.SetKeyInactive(keyNumber, !activate);
        }

        string DataFilePath(string abbr, string filename)
        {
            string name = System.IO.Path.GetExtension(filename) == "" ? filename + "." + abbr : filename;
            string dir = _path;
            DataTable locations = Files("FILE_LOCATIONS");
            DataRow row = locations.Rows.Find(abbr);
            if (row != null && ((string)row["DATA_PATH"]).Length > 0)
                dir = (string)row["DATA_PATH"];
            return System.IO.Path.Combine(dir, name);
        }
    }

    public class TransactionGroup
    {
        static int _count;
        int _number = Interlocked.Increment(ref _count);

        public int Number { get { return _number; } }

        public void Close() { }
    }
}
