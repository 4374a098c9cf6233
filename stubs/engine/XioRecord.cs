// Stand-in for the record engine's record access: one record type of a data file, kept as plain XML in
// PVData/X_EXT/EXT_Rnnn.MKD (<Records><R><F n="field number">value</F>…<Notes>…</Notes><Link>…</Link></R></Records>).
// Rows are read from the file at each fetch and written back at each insert, update and delete; they are
// ordered by the primary key (the record's first NUM_KEY_FIELDS fields) or by an alternate key.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml;

namespace Sage.Data.CRE.Transactional
{
    /// <summary>
    /// Keeps fields of one record type in a working buffer that PutField and GetField read and
    /// write. A fetch that searches reloads the whole file, sorts it by the chosen key with the
    /// primary key breaking ties, and copies the first row that meets both the fetch's condition
    /// and the current filters into the buffer, keeping that stored row as the position. Insert,
    /// Update and Delete reload the file, change the list, call XioTransaction.Journal on the path
    /// and rewrite the file. Locks sit in one static table for the process, keyed by file path,
    /// record number and primary key text, and held by an owner number. XioHeader keeps one row of
    /// header fields in the same XML form.
    /// </summary>
    public class XioRecord : IVirtualRecord
    {
        static Dictionary<string, Dictionary<string, int>> _locks = new Dictionary<string, Dictionary<string, int>>();
        int _owner;
        string _gateway;
        string _path;
        int _num;
        XioDictionary _dct;
        RecordDef _def;
        Row _buf;
        Row _current;
        bool _atEnd;
        ArrayList _filters;

        internal class Row
        {
            public object[] Values;
            public string Notes = "";
            public List<string> Links = new List<string>();
        }

        public XioRecord(IVirtualDataFolder folder, int fileNum, int recNum, XioDictionary dict)
            : this(XioDataFile.PathOf(fileNum), recNum, dict, 0) { }

        /// <summary>Locks belong to the owner, the transaction group the file was opened in.</summary>
        internal XioRecord(string gateway, int recNum, XioDictionary dict, int owner)
        {
            _owner = owner;
            _gateway = gateway;
            _num = recNum;
            _dct = dict;
            _def = dict.GetRecordDef(recNum);
            _path = StorePath(dict, "_R", recNum);
            Clear();
        }

        internal static string StorePath(XioDictionary dict, string kind, int num)
        {
            return Path.Combine(Path.GetDirectoryName(dict.FilePath),
                string.Format("{0}{1}{2:000}.MKD", Path.GetFileNameWithoutExtension(dict.FilePath), kind, num));
        }

        public int RecordNum { get { return _num; } }

        public IVirtualDictionary Dictionary { get { return _dct; } }

        public int NumRecords { get { return Load().Count; } }

        public bool IsCustom() { return _def.CustomRecord; }

        public string Description() { return _def.RecordDescription; }

        public string FileName() { return _gateway; }

        // ---- values

        public object GetField(int fieldNum) { return _buf.Values[Offset(fieldNum)]; }

        internal object GetField(string name) { return GetField(_dct.GetFieldNum(name)); }

        public void PutField(int fieldNum, object val) { _buf.Values[Offset(fieldNum)] = ToFieldType(_dct, fieldNum, val); }

        int Offset(int fieldNum)
        {
            int i = fieldNum - _def.StartField;
            if (i < 0 || i >= _def.NumFields)
                throw new TSMarshalDataException(tsErrorCodes.tsIO_INVALID_DATA_FIELD, "Field " + fieldNum + " is not in record " + _num);
            return i;
        }

        internal static object ToFieldType(XioDictionary dct, int fieldNum, object val)
        {
            Type type = dct.GetFieldType(fieldNum);
            if (val == null || val is DBNull || (val is string && (string)val == "" && type != typeof(string)))
                return Blank(type);
            if (type == typeof(byte[]))
                return val is string ? Convert.FromBase64String((string)val) : val;
            if (type == typeof(bool) && val is string)
                return (string)val == "1" || string.Equals((string)val, "true", StringComparison.OrdinalIgnoreCase);
            return Convert.ChangeType(val, type, CultureInfo.InvariantCulture);
        }

        internal static object Blank(Type type)
        {
            if (type == typeof(string)) return "";
            if (type == typeof(DateTime)) return DateTime.MinValue;
            if (type == typeof(byte[])) return new byte[0];
            return Activator.CreateInstance(type);
        }

        static string ToText(object val)
        {
            if (val is byte[]) return Convert.ToBase64String((byte[])val);
            if (val is DateTime) return ((DateTime)val).ToString("s", CultureInfo.InvariantCulture);
            return Convert.ToString(val, CultureInfo.InvariantCulture);
        }

        public void Clear()
        {
            _buf = new Row();
            _buf.Values = new object[_def.NumFields];
            for (int i = 0; i < _def.NumFields; i++)
                _buf.Values[i] = Blank(_dct.GetFieldType(_def.StartField + i));
        }

        // ---- store

        List<Row> Load()
        {
            List<Row> rows = new List<Row>();
            if (!File.Exists(_path))
                return rows;
            XmlDocument doc = new XmlDocument();
            doc.Load(_path);
            foreach (XmlElement r in doc.DocumentElement.SelectNodes("R"))
            {
                Row row = new Row();
                row.Values = new object[_def.NumFields];
                for (int i = 0; i < _def.NumFields; i++)
                    row.Values[i] = Blank(_dct.GetFieldType(_def.StartField + i));
                foreach (XmlElement f in r.SelectNodes("F"))
                {
                    int num = int.Parse(f.GetAttribute("n"));
                    if (num >= _def.StartField && num < _def.StartField + _def.NumFields)
                        row.Values[num - _def.StartField] = ToFieldType(_dct, num, f.InnerText);
                }
                XmlNode notes = r.SelectSingleNode("Notes");
                row.Notes = notes == null ? "" : notes.InnerText;
                foreach (XmlElement link in r.SelectNodes("Link"))
                    row.Links.Add(link.InnerText);
                rows.Add(row);
            }
            return rows;
        }

        void Save(List<Row> rows)
        {
            XioTransaction.Journal(_path);
            XmlDocument doc = new XmlDocument();
            XmlElement root = (XmlElement)doc.AppendChild(doc.CreateElement("Records"));
            foreach (Row row in rows)
            {
                XmlElement r = (XmlElement)root.AppendChild(doc.CreateElement("R"));
                for (int i = 0; i < row.Values.Length; i++)
                {
                    XmlElement f = (XmlElement)r.AppendChild(doc.CreateElement("F"));
                    f.SetAttribute("n", (_def.StartField + i).ToString());
                    f.InnerText = ToText(row.Values[i]);
                }
                if (row.Notes.Length > 0)
                    r.AppendChild(doc.CreateElement("Notes")).InnerText = row.Notes;
                foreach (string link in row.Links)
                    r.AppendChild(doc.CreateElement("Link")).InnerText = link;
            }
            doc.Save(_path);
        }

        // ---- order

        int[] KeyFields(int keyNum)
        {
            if (keyNum == 0)
            {
                int[] pk = new int[_def.NumKeyFields];
                for (int i = 0; i < pk.Length; i++)
                    pk[i] = _def.StartField + i;
                return pk;
            }
            KeyDef key = _dct.GetKeyDef(keyNum);
            int[] all = { key.FieldNum1, key.FieldNum2, key.FieldNum3, key.FieldNum4, key.FieldNum5, key.FieldNum6, key.FieldNum7,
                key.FieldNum8, key.FieldNum9, key.FieldNum10, key.FieldNum11, key.FieldNum12, key.FieldNum13, key.FieldNum14, key.FieldNum15 };
            int[] fields = new int[key.NumFields];
            Array.Copy(all, fields, fields.Length);
            return fields;
        }

        static int CompareValues(object a, object b)
        {
            if (a is string || b is string)
                return string.Compare(Convert.ToString(a), Convert.ToString(b), StringComparison.OrdinalIgnoreCase);
            if (a is byte[])
                return string.CompareOrdinal(Convert.ToBase64String((byte[])a), Convert.ToBase64String((byte[])b));
            return ((IComparable)a).CompareTo(b);
        }

        int CompareOn(int[] fields, Row a, Row b)
        {
            foreach (int f in fields)
            {
                int c = CompareValues(a.Values[f - _def.StartField], b.Values[f - _def.StartField]);
                if (c != 0) return c;
            }
            return 0;
        }

        /// <summary>Key order, with the primary key breaking ties.</summary>
        int Compare(int keyNum, Row a, Row b)
        {
            int c = CompareOn(KeyFields(keyNum), a, b);
            return c != 0 ? c : CompareOn(KeyFields(0), a, b);
        }

        List<Row> Ordered(int keyNum)
        {
            List<Row> rows = Load();
            rows.Sort(delegate(Row a, Row b) { return Compare(keyNum, a, b); });
            return rows;
        }

        // ---- fetch

        bool Take(Row row)
        {
            _current = null;
            if (row == null)
                return false;
            _current = row;
            _buf = new Row();
            _buf.Values = (object[])row.Values.Clone();
            _buf.Notes = row.Notes;
            _buf.Links = new List<string>(row.Links);
            return true;
        }

        Row Find(int keyNum, bool backwards, Predicate<Row> match)
        {
            List<Row> rows = Ordered(keyNum);
            if (backwards)
                rows.Reverse();
            foreach (Row row in rows)
                if (match(row) && Passes(row))
                    return row;
            return null;
        }

        bool Locked(bool doLock) { return !doLock || LockRecord(); }

        public bool FetchFirst(int keyNum, bool doLock) { return Take(Find(keyNum, false, delegate(Row r) { return true; })) && Locked(doLock); }

        public bool FetchLast(int keyNum, bool doLock) { return Take(Find(keyNum, true, delegate(Row r) { return true; })) && Locked(doLock); }

        /// <summary>Past the last record a fetch leaves the position after the end, before the first one before the
        /// start: FetchPrevious then gives the last record, FetchNext the first.</summary>
        public bool FetchNext(int keyNum, bool doLock)
        {
            if (_current == null)
                return !_atEnd && FetchFirst(keyNum, doLock);
            Row cur = _current;
            _atEnd = !Take(Find(keyNum, false, delegate(Row r) { return Compare(keyNum, r, cur) > 0; }));
            return !_atEnd && Locked(doLock);
        }

        public bool FetchPrevious(int keyNum, bool doLock)
        {
            if (_current == null)
                return _atEnd && FetchLast(keyNum, doLock);
            Row cur = _current;
            _atEnd = false;
            return Take(Find(keyNum, true, delegate(Row r) { return Compare(keyNum, r, cur) < 0; })) && Locked(doLock);
        }

        public bool FetchCurrent(int keyNum, bool doLock)
        {
            if (_current == null)
                return false;
            Row cur = _current;
            return Take(Find(0, false, delegate(Row r) { return CompareOn(KeyFields(0), r, cur) == 0; })) && Locked(doLock);
        }

        public bool FetchEQ(int keyNum, bool doLock) { return FetchByKey(keyNum, doLock, delegate(int c) { return c == 0; }); }

        public bool FetchGE(int keyNum, bool doLock) { return FetchByKey(keyNum, doLock, delegate(int c) { return c >= 0; }); }

        public bool FetchGT(int keyNum, bool doLock) { return FetchByKey(keyNum, doLock, delegate(int c) { return c > 0; }); }

        bool FetchByKey(int keyNum, bool doLock, Predicate<int> accept)
        {
            Row wanted = _buf;
            int[] fields = KeyFields(keyNum);
            return Take(Find(keyNum, false, delegate(Row r) { return accept(CompareOn(fields, r, wanted)); })) && Locked(doLock);
        }

        /// <summary>Defaults of a new record: every field blank.</summary>
        public bool FetchDefaults()
        {
            Clear();
            _current = null;
            return true;
        }

        // ---- change

        public void Insert()
        {
            List<Row> rows = Load();
            Row row = _buf;
            if (rows.Exists(delegate(Row r) { return CompareOn(KeyFields(0), r, row) == 0; }))
                throw new TSMarshalDataException(tsErrorCodes.tsINVALID_KEY, "A record with this key exists already.");
            rows.Add(Copy(_buf));
            Save(rows);
            _current = Copy(_buf);
        }

        public void Update()
        {
            List<Row> rows = Load();
            int i = IndexOfCurrent(rows);
            rows[i] = Copy(_buf);
            Save(rows);
            _current = Copy(_buf);
        }

        public void Delete()
        {
            List<Row> rows = Load();
            rows.RemoveAt(IndexOfCurrent(rows));
            Save(rows);
        }

        int IndexOfCurrent(List<Row> rows)
        {
            Row cur = _current ?? _buf;
            int i = rows.FindIndex(delegate(Row r) { return CompareOn(KeyFields(0), r, cur) == 0; });
            if (i < 0)
                throw new TSMarshalDataException(tsErrorCodes.tsINVALID_KEY, "The record was not found.");
            return i;
        }

        static Row Copy(Row row)
        {
            Row copy = new Row();
            copy.Values = (object[])row.Values.Clone();
            copy.Notes = row.Notes;
            copy.Links = new List<string>(row.Links);
            return copy;
        }

        // ---- locks: one holder (transaction group) per record and file in this process

        string LockKey()
        {
            List<string> key = new List<string>();
            foreach (int f in KeyFields(0))
                key.Add(ToText(_buf.Values[f - _def.StartField]));
            return _num + ":" + string.Join("\u0001", key.ToArray());
        }

        public bool LockRecord()
        {
            lock (_locks)
            {
                Dictionary<string, int> held;
                if (!_locks.TryGetValue(_path, out held))
                    _locks[_path] = held = new Dictionary<string, int>();
                int holder;
                string key = LockKey();
                if (held.TryGetValue(key, out holder) && holder != _owner)
                    throw new TSMarshalDataException(tsErrorCodes.tsIN_USE, "The record is locked by another user.");
                held[key] = _owner;
                return true;
            }
        }

        public bool UnlockAllRecords()
        {
            lock (_locks)
            {
                Dictionary<string, int> held;
                if (_locks.TryGetValue(_path, out held))
                    foreach (string key in new List<string>(held.Keys))
                        if (held[key] == _owner)
                            held.Remove(key);
                return true;
            }
        }

        // ---- notes and links (attachments), kept with the record; written by Update

        public ArrayList GetNotes(bool doLock)
        {
            ArrayList list = new ArrayList();
            if (_buf.Notes.Length > 0)
                list.Add(_buf.Notes);
            return list;
        }

        public void PutNotes(string notes) { _buf.Notes = notes; }

        public void FreeNotes() { }

        public ArrayList GetLinks(bool doLock) { return new ArrayList(_buf.Links); }

        public void PutLinks(string links)
        {
            _buf.Links = new List<string>(links.Split(new char[] { '\x1', '\0' }, StringSplitOptions.RemoveEmptyEntries));
        }

        public void PutLinks(ArrayList links) { PutLinks(string.Join("\x1", (string[])links.ToArray(typeof(string)))); }

        public void FreeLinks() { }

        public bool HasAttachments() { return _buf.Notes.Length > 0 || _buf.Links.Count > 0; }

        // ---- record-level security: the stand-in keeps no per-record security ids, so it has nothing to hide

        public void EnableRLS(ArrayList listOfFileAndAuthNumbers) { }

        public void DisableRLS(ArrayList listOfFileAndAuthNumbers) { }

        // ---- filters: AND-joined runs, ORed together, applied to every fetch

        public void SetFilter(ArrayList filters, bool pushDown) { _filters = filters; }

        public void ClearFilter() { _filters = null; }

        bool Passes(Row row)
        {
            if (_filters == null || _filters.Count == 0)
                return true;
            bool result = false;
            for (int i = 0; i < _filters.Count && !result; i++)
            {
                ValueFilter filter = (ValueFilter)_filters[i];
                bool inner = Evaluate(filter, row);
                while (filter.Connector == FilterConnector.And && i + 1 < _filters.Count)
                {
                    filter = (ValueFilter)_filters[++i];
                    inner &= Evaluate(filter, row);
                }
                result |= inner;
            }
            return result;
        }

        bool Evaluate(ValueFilter filter, Row row)
        {
            object a = row.Values[filter.FieldNumber - _def.StartField];
            object b = filter.ValueIsFieldNumber ? row.Values[Convert.ToInt32(filter.Value) - _def.StartField]
                : ToFieldType(_dct, filter.FieldNumber, filter.Value);
            if (filter.Operator == FilterCompareOperator.LIKE || filter.Operator == FilterCompareOperator.NOTLIKE)
            {
                string pattern = "^" + Regex.Escape(Convert.ToString(filter.Value)).Replace("%", ".*").Replace("_", ".") + "$";
                bool like = Regex.IsMatch(Convert.ToString(a, CultureInfo.InvariantCulture), pattern,
                    filter.CaseInsensitive ? RegexOptions.IgnoreCase : RegexOptions.None);
                return like == (filter.Operator == FilterCompareOperator.LIKE);
            }
            int c = a is string && !filter.CaseInsensitive ? string.CompareOrdinal((string)a, Convert.ToString(b)) : CompareValues(a, b);
            switch (filter.Operator)
            {
                case FilterCompareOperator.EQ: return c == 0;
                case FilterCompareOperator.NE: return c != 0;
                case FilterCompareOperator.GT: return c > 0;
                case FilterCompareOperator.GE: return c >= 0;
                case FilterCompareOperator.LT: return c < 0;
                default: return c <= 0;
            }
        }
    }

    /// <summary>A header of a data file: one row of fields, kept as plain XML in PVData/X_EXT/EXT_Hnnn.MKD.</summary>
    public class XioHeader : IVirtualHeader
    {
        string _path;
        int _num;
        XioDictionary _dct;
        HeadDef _def;
        object[] _values;

        public XioHeader(IVirtualDataFolder folder, int fileNum, int headerNum, XioDictionary dict)
            : this(XioDataFile.PathOf(fileNum), headerNum, dict) { }

        internal XioHeader(string gateway, int headerNum, XioDictionary dict)
        {
            _num = headerNum;
            _dct = dict;
            _def = dict.GetHeadDef(headerNum);
            _path = XioRecord.StorePath(dict, "_H", headerNum);
            ReleaseCurrent();
        }

        public int HeaderNum { get { return _num; } }

        public IVirtualDictionary Dictionary { get { return _dct; } }

        public bool FetchCurrent(bool doLock)
        {
            ReleaseCurrent();
            if (!File.Exists(_path))
                return true;
            XmlDocument doc = new XmlDocument();
            doc.Load(_path);
            foreach (XmlElement f in doc.DocumentElement.SelectNodes("F"))
                PutField(int.Parse(f.GetAttribute("n")), f.InnerText);
            return true;
        }

        public void ReleaseCurrent()
        {
            _values = new object[_def.NumFields];
            for (int i = 0; i < _values.Length; i++)
                _values[i] = XioRecord.Blank(_dct.GetFieldType(_def.StartField + i));
        }

        public void Update()
        {
            XioTransaction.Journal(_path);
            XmlDocument doc = new XmlDocument();
            XmlElement root = (XmlElement)doc.AppendChild(doc.CreateElement("Header"));
            for (int i = 0; i < _values.Length; i++)
            {
                XmlElement f = (XmlElement)root.AppendChild(doc.CreateElement("F"));
                f.SetAttribute("n", (_def.StartField + i).ToString());
                f.InnerText = _values[i] is DateTime ? ((DateTime)_values[i]).ToString("s", CultureInfo.InvariantCulture)
                    : Convert.ToString(_values[i], CultureInfo.InvariantCulture);
            }
            doc.Save(_path);
        }

        public object GetField(int fieldNum) { return _values[fieldNum - _def.StartField]; }

        public void PutField(int fieldNum, object val) { _values[fieldNum - _def.StartField] = XioRecord.ToFieldType(_dct, fieldNum, val); }

        public void SetFilter(ArrayList filters, bool pushDown) { }

        public void ClearFilter() { }
    }
}
