// Stand-in for the data-file manager COM classes of the business layers: keeps the data-file resources registered
// with it and the transaction of the business layer on the data folder of the suite manager's connection. The records
// a transaction adds are written through the record-engine stand-in at commit, and dropped at rollback.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using Sage.Data.CRE.Transactional;

namespace Interop.tsDataFileManager
{
  public interface IDataFileManager { }

  public interface DataFileManager : IDataFileManager { }

  public interface IDataFileResolver { }

  public interface IDataFileResource
  {
    void InitDataFileResource(string abbreviation, short fileCode, short fileId);
    void SetFileNum(short fileNum);
  }

  public interface IDataFileManagerResources2
  {
    object FindDataFileResource(string abbreviation, short fileCode, short fileId);
    void AddResource(IDataFileResource resource);
  }

  public interface IRequireDataFileResolver
  {
    void SetDataFileResolver(IDataFileResolver resolver);
  }

  public interface IDataFileManagerControl2
  {
    void OpenDataFilesWithNoAutoUpgradeOption(short applicationId, bool noAutoUpgrade);
    void StartTransaction();
    void CommitTransaction();
    void RollbackTransaction();
  }

  public interface IDataFileManagerInitializer
  {
    DataFileManager DataFileManager { set; }
  }

  public class DataFileResourceClass : IDataFileResource
  {
    public string Abbreviation { get; private set; }
    public short FileCode { get; private set; }
    public short FileId { get; private set; }
    public short FileNum { get; private set; }

    public void InitDataFileResource(string abbreviation, short fileCode, short fileId)
    {
      Abbreviation = abbreviation;
      FileCode = fileCode;
      FileId = fileId;
    }

    public void SetFileNum(short fileNum) { FileNum = fileNum; }
  }

  public class DataFileManagerInitializerClass : IDataFileManagerInitializer, Interop.tsFactoryManager.IObjectInitializer
  {
    public DataFileManager DataFileManager { get; set; }
  }

  public class DataFileManagerClass : DataFileManager, IDataFileManagerResources2, IRequireDataFileResolver, IDataFileManagerControl2
  {
    Interop.tsGoldSuiteManager.SuiteManagerClass _factory;
    List<DataFileResourceClass> _resources = new List<DataFileResourceClass>();
    List<Action> _pending;
    IDataFileResolver _resolver;
    bool _open;

    public DataFileManagerClass(Interop.tsGoldSuiteManager.SuiteManagerClass factory)
    {
      _factory = factory;
    }

    public object FindDataFileResource(string abbreviation, short fileCode, short fileId)
    {
      return _resources.Find(r => r.Abbreviation == abbreviation && r.FileCode == fileCode && r.FileId == fileId);
    }

    public void AddResource(IDataFileResource resource) { _resources.Add((DataFileResourceClass)resource); }

    public void SetDataFileResolver(IDataFileResolver resolver) { _resolver = resolver; }

    public void OpenDataFilesWithNoAutoUpgradeOption(short applicationId, bool noAutoUpgrade)
    {
      if (_resolver == null)
        throw new COMException("The data file manager has no data file resolver.");
      _open = true;
    }

    public void StartTransaction()
    {
      if (_pending != null)
        throw new COMException("A transaction is already open.");
      _pending = new List<Action>();
    }

    public void CommitTransaction()
    {
      foreach (Action write in _pending)
        write();
      _pending = null;
    }

    public void RollbackTransaction() { _pending = null; }

    /// <summary>The path of a data file of the folder (e.g. NEW.PRT).</summary>
    public string PathOf(string fileName) { return Path.Combine(_factory.DataFolder, fileName); }

    /// <summary>Whether a data file holds a record with the key values given (name, value, …), in the record type that
    /// holds the first field named.</summary>
    public bool Exists(string fileName, params object[] namesAndValues)
    {
      if (!_open)
        throw new COMException("The data files are not open.");
      if (!File.Exists(PathOf(fileName)))
        return false;
      XioDictionary dictionary = new XioDictionary(PathOf(fileName));
      int field = dictionary.GetFieldNum((string)namesAndValues[0]), recordNum = 1;
      while (field >= dictionary.GetRecordDef(recordNum).StartField + dictionary.GetRecordDef(recordNum).NumFields)
        recordNum++;
      return Use(PathOf(fileName), recordNum, record =>
      {
        for (int i = 0; i < namesAndValues.Length; i += 2)
          record.PutField(((XioDictionary)record.Dictionary).GetFieldNum((string)namesAndValues[i]), namesAndValues[i + 1]);
        return record.FetchEQ(0, false);
      });
    }

    /// <summary>Adds a record to a data file within the open transaction (written when it commits).</summary>
    public void Add(string fileName, int recordNum, IDictionary<string, object> values, string notes)
    {
      if (_pending == null)
        throw new COMException("No transaction is open.");
      string path = PathOf(fileName);
      _pending.Add(() => Insert(path, recordNum, values, notes));
    }

    /// <summary>The records of a record type of a data file, in key order: field name to value, notes under "".</summary>
    public static List<Dictionary<string, object>> Rows(string path, int recordNum)
    {
      return Use(path, recordNum, record =>
      {
        List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();
        RecordDef def = ((XioDictionary)record.Dictionary).GetRecordDef(recordNum);
        for (bool found = record.FetchFirst(0, false); found; found = record.FetchNext(0, false))
        {
          Dictionary<string, object> row = new Dictionary<string, object>();
          for (int f = def.StartField; f < def.StartField + def.NumFields; f++)
            row[((XioDictionary)record.Dictionary).GetFieldDef(f).FieldName] = record.GetField(f);
          row[""] = string.Join("", (string[])record.GetNotes(false).ToArray(typeof(string)));
          rows.Add(row);
        }
        return rows;
      });
    }

    /// <summary>Inserts a record (notes under "" or given) into a record type of a data file.</summary>
    public static void Insert(string path, int recordNum, IDictionary<string, object> values, string notes)
    {
      Use(path, recordNum, record =>
      {
        foreach (KeyValuePair<string, object> value in values)
          if (value.Key.Length > 0)
            record.PutField(((XioDictionary)record.Dictionary).GetFieldNum(value.Key), value.Value);
        record.PutNotes(notes ?? "");
        record.Insert();
        return true;
      });
    }

    /// <summary>Deletes the record with the key values given (name, value, …).</summary>
    public static void Delete(string path, int recordNum, params object[] namesAndValues)
    {
      Use(path, recordNum, record =>
      {
        for (int i = 0; i < namesAndValues.Length; i += 2)
          record.PutField(((XioDictionary)record.Dictionary).GetFieldNum((string)namesAndValues[i]), namesAndValues[i + 1]);
        if (record.FetchEQ(0, false))
          record.Delete();
        return true;
      });
    }

    static T Use<T>(string path, int recordNum, Func<XioRecord, T> work)
    {
      XioDataFile file = new XioDataFile(null);
      file.Open(path, 0, CursorMode.ReadWrite, false);
      try
      {
        XioRecord record = (XioRecord)file.GetRecord(recordNum);
        record.Clear();
        return work(record);
      }
      finally
      {
        file.Close();
      }
    }
  }
}
