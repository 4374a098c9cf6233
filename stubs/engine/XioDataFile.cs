// Stand-in for the record engine's data files. A data file is its gateway file X.EXT plus the folder
// PVData/X_EXT holding its dictionary (EXT.DCT) and one plain XML file per record type (EXT_R001.MKD, …)
// and per header (EXT_H001.MKD, …).
using System;
using System.Collections.Generic;
using System.IO;

namespace Sage.Data.CRE.Transactional
{
    public class XioDataFile : XioDictionaryFile, IVirtualDataFile, IVirtualData
    {
        static List<string> _opened = new List<string>();
        int _fileNum;
        int _tranGroup;

        public XioDataFile(IVirtualDataFolder folder) : base(folder) { }

        /// <summary>The gateway path of an opened file, by its file number.</summary>
        internal static string PathOf(int fileNum)
        {
            lock (_opened) return _opened[fileNum - 1];
        }

        public override int FileNum { get { return _fileNum; } }

        public int TransactionGroup { get { return _tranGroup; } }

        public IVirtualData Data { get { return this; } }

        public override void Open(string filename, CursorMode mode)
        {
            base.Open(filename, mode);
            lock (_opened)
            {
                _opened.Add(filename);
                _fileNum = _opened.Count;
            }
        }

        public void Open(string filename, int tranGroup, CursorMode mode, bool open_incompatible)
        {
            if (!File.Exists(filename))
                throw new TSMarshalDataException(tsErrorCodes.tsFILE_NOT_FOUND, "Data file not found: " + filename);
            Open(filename, mode);
            _tranGroup = tranGroup;
        }

        /// <summary>Creates the data file from a dictionary in the dictionaries folder (or at the path given); the copy
        /// keeps the dictionary's name, which names the record and header files too, and names the data file.</summary>
        public void Create(string filename, string dictname, int languageID, int fileCode, int transactionGroup, CursorMode mode)
        {
            string source = File.Exists(dictname) ? dictname : Path.Combine(DictionariesFolder, dictname);
            source = XioDictionary.DictionaryPath(source);
            if (source == null)
                throw new TSMarshalDataException(tsErrorCodes.tsFILE_NOT_FOUND, "Dictionary not found: " + dictname);
            if (File.Exists(filename))
                throw new TSMarshalDataException(tsErrorCodes.tsFILE_EXISTS, "Data file exists: " + filename);
            string folder = XioDictionary.DataFolderOf(filename);
            Directory.CreateDirectory(folder);
            System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
            doc.Load(source);
            doc.DocumentElement.SetAttribute("FILE_CODE", fileCode.ToString());
            doc.DocumentElement.SetAttribute("LANGUAGE_ID", languageID.ToString());
            doc.DocumentElement.SetAttribute("FILENAME", Path.GetFileName(filename).ToUpper());
            doc.Save(Path.Combine(folder, Path.GetFileName(source).ToUpper()));
            File.WriteAllText(filename, "<Gateway/>");
            Open(filename, transactionGroup, mode, true);
            for (int i = 1; i <= _dictionary.GetFileDef().NumRecords; i++)
                File.WriteAllText(XioRecord.StorePath(_dictionary, "_R", i), "<Records/>");
            for (int i = 1; i <= _dictionary.GetFileDef().NumHeaders; i++)
                File.WriteAllText(XioRecord.StorePath(_dictionary, "_H", i), "<Header/>");
        }

        protected virtual string DictionariesFolder
        {
            get { return Sage.Configuration.PathRegistrar.ResolveUrl("tsPath://Accounting.Dictionaries"); }
        }

        /// <summary>Copies a data file (gateway, dictionary and records) under a new name.</summary>
        public void CopyDataFile(string source, string destination, bool overwrite)
        {
            string from = XioDictionary.DataFolderOf(source), to = XioDictionary.DataFolderOf(destination);
            string oldPrefix = Path.GetFileNameWithoutExtension(XioDictionary.DictionaryPath(source));
            string newPrefix = Path.GetExtension(destination).TrimStart('.').ToUpper();
            Directory.CreateDirectory(to);
            foreach (string file in Directory.GetFiles(from))
                File.Copy(file, Path.Combine(to, newPrefix + Path.GetFileName(file).Substring(oldPrefix.Length)), overwrite);
            File.Copy(source, destination, overwrite);
        }

        public override void Close() { base.Close(); }

        public IVirtualHeader GetHeader(int num) { return new XioHeader(_fileName, num, _dictionary); }

        public IVirtualRecord GetRecord(int num) { return new XioRecord(_fileName, num, _dictionary, _tranGroup); }

        public int ActivateKey(int keyNumber, bool activate)
        {
            _dictionary.SetKeyInactive(keyNumber, !activate);
            return (int)tsErrorCodes.tsIO_VALID;
        }

        public int IsKeyActive(int keynumber, out bool result)
        {
            result = !_dictionary.GetKeyDef(keynumber).Inactive;
            return (int)tsErrorCodes.tsIO_VALID;
        }
    }

    public class TsioDataFile : XioDataFile
    {
        public TsioDataFile(IVirtualDataFolder folder) : base(folder) { }

        protected override string DictionariesFolder
        {
            get { return Sage.Configuration.PathRegistrar.ResolveUrl("tsPath://Estimating.Dictionaries"); }
        }
    }
}
