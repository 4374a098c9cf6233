// Stand-in for the record engine's dictionary (.DCT) of a data file. The stand-in's dictionary is plain XML:
// <Dictionary FILE_DESCRIPTION=… APP_ABBR=… FILE_TYPE=… FILE_CODE=…> with <Field>, <Record>, <Header>, <Key>,
// <ItemAlpha>, <Secure> and <Auth> elements whose attributes are the column names of the dictionary tables
// (FIELD_NAME, RECORD_DESCRIPTION, …). Numbers (FIELD_ID, RECORD_ID, …) default to the element's position; a field's
// CLASS_TYPE/CLASS_NUM (1 and the header, 2 and the record) come from the START_FIELD/NUM_FIELDS ranges.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml;

namespace Sage.Data.CRE.Transactional
{
    public class XioDictionary : IVirtualDictionary
    {
        string _path;
        XmlDocument _doc = new XmlDocument();
        FileDef _file;
        List<FieldDef> _fields;
        List<RecordDef> _records;
        List<HeadDef> _headers;
        List<KeyDef> _keys;
        List<ItemAlpha> _items;
        List<SecureDef> _secures;
        List<AuthDef> _auths;

        public XioDictionary(IVirtualDataFolder folder, int fileNum) : this(XioDataFile.PathOf(fileNum)) { }

        /// <summary>Reads the dictionary at a .DCT path, or the one of the data file at a gateway path.</summary>
        public XioDictionary(string path)
        {
            _path = DictionaryPath(path);
            if (_path == null)
                throw new TSMarshalDataException(tsErrorCodes.tsFILE_NOT_FOUND, "Dictionary not found for " + path);
            _doc.Load(_path);
            _file = Read<FileDef>(_doc.DocumentElement, 0);
            _file.DctFile = true;
            _fields = ReadAll<FieldDef>("Field");
            _records = ReadAll<RecordDef>("Record");
            _headers = ReadAll<HeadDef>("Header");
            _keys = ReadAll<KeyDef>("Key");
            _items = ReadAll<ItemAlpha>("ItemAlpha");
            _secures = ReadAll<SecureDef>("Secure");
            _auths = ReadAll<AuthDef>("Auth");
            _file.NumFields = _fields.Count;
            _file.NumRecords = _records.Count;
            _file.NumHeaders = _headers.Count;
            _file.NumAltKeys = _keys.Count;
            _file.NumSecureDefs = _secures.Count;
            _file.NumAuthDefs = _auths.Count;
            for (int i = 0; i < _fields.Count; i++)
            {
                FieldDef f = _fields[i];
                f.DataType = TypeOf(f);
                foreach (HeadDef h in _headers)
                    if (i + 1 >= h.StartField && i + 1 < h.StartField + h.NumFields) { f.ClassType = 1; f.ClassNum = h.HeaderID; }
                foreach (RecordDef r in _records)
                    if (i + 1 >= r.StartField && i + 1 < r.StartField + r.NumFields) { f.ClassType = 2; f.ClassNum = r.RecordID; }
                _fields[i] = f;
            }
        }

        internal string FilePath { get { return _path; } }

        /// <summary>A gateway X.EXT keeps its dictionary in PVData/X_EXT/EXT.DCT (or X.DCT).</summary>
        internal static string DictionaryPath(string path)
        {
            bool dct = path.EndsWith(".DCT", StringComparison.OrdinalIgnoreCase);
            string folder = dct ? Path.GetDirectoryName(Path.GetFullPath(path)) : DataFolderOf(path);
            if (!Directory.Exists(folder))
                return null;
            string[] names = dct ? new string[] { Path.GetFileNameWithoutExtension(path) }
                : new string[] { Path.GetExtension(path).TrimStart('.'), Path.GetFileNameWithoutExtension(path) };
            foreach (string name in names)
                foreach (string file in Directory.GetFiles(folder))
                    if (string.Equals(Path.GetFileName(file), name + ".DCT", StringComparison.OrdinalIgnoreCase))
                        return file;
            return null;
        }

        internal static string DataFolderOf(string gateway)
        {
            return Path.Combine(Path.Combine(Path.GetDirectoryName(Path.GetFullPath(gateway)), "PVData"),
                Path.GetFileNameWithoutExtension(gateway) + "_" + Path.GetExtension(gateway).TrimStart('.'));
        }

        List<T> ReadAll<T>(string element)
        {
            List<T> list = new List<T>();
            foreach (XmlElement e in _doc.DocumentElement.SelectNodes(element))
                list.Add(Read<T>(e, typeof(T) == typeof(ItemAlpha) ? 0 : list.Count + 1));
            return list;
        }

        static T Read<T>(XmlElement e, int position)
        {
            object def = Activator.CreateInstance(typeof(T));
            foreach (FieldInfo fi in typeof(T).GetFields())
            {
                FieldAttribute a = (FieldAttribute)Attribute.GetCustomAttribute(fi, typeof(FieldAttribute));
                if (a == null || a.Internal)
                    continue;
                string text = e.GetAttribute(a.Name);
                if (text.Length > 0)
                    fi.SetValue(def, fi.FieldType == typeof(bool) ? (object)(text == "1" || string.Equals(text, "true", StringComparison.OrdinalIgnoreCase)) :
                        Convert.ChangeType(text, fi.FieldType, System.Globalization.CultureInfo.InvariantCulture));
                else if (fi.FieldType == typeof(string))
                    fi.SetValue(def, "");
                else if (a.Number == 2 && a.Key && position > 0)
                    fi.SetValue(def, position);
            }
            return (T)def;
        }

        static Type TypeOf(FieldDef f)
        {
            switch (f.FieldType)
            {
                case "X_ALPHA": case "X_PHONE": return typeof(string);
                case "X_SOCSEC": return typeof(UInt32);
                case "X_NUMERIC":
                    if (f.NumericDecimalPlaces > 0) return typeof(double);
                    if (f.Bytes == 1) return f.NumericSigned ? typeof(SByte) : typeof(Byte);
                    if (f.Bytes == 2) return f.NumericSigned ? typeof(Int16) : typeof(UInt16);
                    return f.NumericSigned ? typeof(Int32) : typeof(UInt32);
                case "X_RADIO": case "X_LIST": case "X_COMBO": return typeof(Int16);
                case "X_DATE": case "X_TIME": return typeof(DateTime);
                case "X_CHECKBOX": return typeof(bool);
                case "X_BINARY": return typeof(byte[]);
                default: return typeof(int);
            }
        }

        internal void SetKeyInactive(int num, bool inactive)
        {
            XmlElement key = (XmlElement)_doc.DocumentElement.SelectNodes("Key")[num - 1];
            key.SetAttribute("INACTIVE", inactive ? "1" : "0");
            _doc.Save(_path);
            KeyDef def = _keys[num - 1];
            def.Inactive = inactive;
            _keys[num - 1] = def;
        }

        public FileDef GetFileDef() { return _file; }

        public HeadDef GetHeadDef(int num) { return _headers[num - 1]; }

        public RecordDef GetRecordDef(int num) { return _records[num - 1]; }

        public KeyDef GetKeyDef(int num) { return _keys[num - 1]; }

        public FieldDef GetFieldDef(int num) { return _fields[num - 1]; }

        public ItemAlpha GetItemAlpha(int fieldNum, int num)
        {
            foreach (ItemAlpha item in _items)
                if (item.FieldID == fieldNum && item.ItemID == num)
                    return item;
            throw new TSMarshalDataException(tsErrorCodes.tsIO_INVALID_ITEM_INDEX, "No item " + num + " in field " + fieldNum);
        }

        public SecureDef GetSecureDef(int num) { return _secures[num - 1]; }

        public AuthDef GetAuthDef(int num) { return _auths[num - 1]; }

        public bool IsValidFieldName(string name) { return GetFieldNum(name) > 0; }

        public int GetFieldNum(string name)
        {
            for (int i = 0; i < _fields.Count; i++)
                if (string.Equals(_fields[i].FieldName, name, StringComparison.OrdinalIgnoreCase))
                    return i + 1;
            return -1;
        }

        public string GetFieldName(int num) { return _fields[num - 1].FieldName; }

        public Type GetFieldType(int num) { return _fields[num - 1].DataType; }
    }

    /// <summary>A dictionary file opened on its own (.DCT path) or through its data file's gateway.</summary>
    public class XioDictionaryFile : IVirtualDictionaryFile
    {
        protected IVirtualDataFolder _folder;
        protected string _fileName;
        protected CursorMode _mode;
        protected XioDictionary _dictionary;

        public XioDictionaryFile(IVirtualDataFolder folder) { _folder = folder; }

        public string FileName { get { return _fileName; } }

        public CursorMode Mode { get { return _mode; } }

        public virtual int FileNum { get { return 0; } }

        public IVirtualDictionary Dictionary { get { return _dictionary; } }

        public virtual void Open(string filename, CursorMode mode)
        {
            _dictionary = new XioDictionary(filename);
            _fileName = filename;
            _mode = mode;
        }

        public virtual void Close() { _dictionary = null; }
    }

    public class TsioDictionaryFile : XioDictionaryFile
    {
        public TsioDictionaryFile(IVirtualDataFolder folder) : base(folder) { }
    }
}
