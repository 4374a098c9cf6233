// Stand-in for the job-cost transaction COM classes: the transaction data of one job-cost entry, and the job-cost
// transaction manager, which checks the job, extra and cost code in MASTER.JCM and adds the transaction to the open
// batch in NEW.JCT. TransactionManagerBase is the batch handling both business layers' managers share here.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Interop.tsComUtils;
using Interop.tsDataFileManager;

namespace Interop.jcTransaction
{
  public interface IJCTransactionData
  {
    string Job { get; set; }
    string Extra { get; set; }
    string CostCode { get; set; }
    string Category { get; set; }
    DateTime TransactionDate { get; set; }
    DateTime AccountingDate { get; set; }
    double Amount { get; set; }
    double Units { get; set; }
    short TransactionType { get; set; }
    string Description { get; set; }
    string Notes { get; set; }
  }

  public class JCTransactionDataClass : IJCTransactionData
  {
    public string Job { get; set; }
    public string Extra { get; set; }
    public string CostCode { get; set; }
    public string Category { get; set; }
    public DateTime TransactionDate { get; set; }
    public DateTime AccountingDate { get; set; }
    public double Amount { get; set; }
    public double Units { get; set; }
    public short TransactionType { get; set; }
    public string Description { get; set; }
    public string Notes { get; set; }
  }

  public abstract class TransactionManagerBase : Interop.TSTRANSMGRINTERFACESLib.ITransactionManager
  {
    Interop.tsGoldSuiteManager.SuiteManagerClass _factory;
    string _file;
    string _batch;
    int _sequence;

    protected TransactionManagerBase(Interop.tsGoldSuiteManager.SuiteManagerClass factory, string file)
    {
      _factory = factory;
      _file = file;
    }

    protected DataFileManagerClass Files { get; private set; }

    public void ReserveResources()
    {
      Files = (DataFileManagerClass)((DataFileManagerInitializerClass)_factory.GetInitializer("Solvinor.tsDataFileManager.DataFileManagerInitializer")).DataFileManager;
    }

    public void ReleaseResources() { Files = null; }

    public void OpenBatch(string application, string batch, string task)
    {
      if (Files == null)
        throw new COMException("The transaction manager has reserved no resources.");
      _batch = batch;
      _sequence = DataFileManagerClass.Rows(Files.PathOf(_file), 1).FindAll(r => (string)r["BATCH"] == batch).Count;
    }

    public void CloseBatch() { _batch = null; }

    public void ProcessTransaction(object data, out StringCollection messages)
    {
      if (_batch == null)
        throw new COMException("No batch is open.");
      StringCollectionClass result = new StringCollectionClass();
      result.Add(Add(data));
      messages = result;
    }

    /// <summary>Checks one transaction and adds it to the batch; gives the message for the caller.</summary>
    protected abstract string Add(object data);

    protected string Write(Dictionary<string, object> row, string notes, string what)
    {
      row["BATCH"] = _batch;
      row["SEQ"] = ++_sequence;
      Files.Add(_file, 1, row, notes);
      return string.Format("{0} added to batch {1} as entry {2}.", what, _batch, _sequence);
    }

    protected void CheckCostCode(string job, string extra, string costCode)
    {
      if (!Files.Exists("MASTER.JCM", "JOB", job ?? ""))
        throw new COMException(string.Format("Job '{0}' does not exist.", job));
      if (!string.IsNullOrEmpty(extra) && !Files.Exists("MASTER.JCM", "XJOB", job, "EXTRA", extra))
        throw new COMException(string.Format("Extra '{0}' does not exist for job '{1}'.", extra, job));
      if (!string.IsNullOrEmpty(costCode) && !Files.Exists("MASTER.JCM", "PJOB", job, "PEXTRA", extra ?? "", "PHASE", costCode))
        throw new COMException(string.Format("Cost code '{0}' does not exist for job '{1}'.", costCode, job));
    }
  }

  public class JCTransactionManagerClass : TransactionManagerBase
  {
    public JCTransactionManagerClass(Interop.tsGoldSuiteManager.SuiteManagerClass factory) : base(factory, "NEW.JCT") { }

    protected override string Add(object data)
    {
      JCTransactionDataClass t = (JCTransactionDataClass)data;
      CheckCostCode(t.Job, t.Extra, t.CostCode);
      if (string.IsNullOrEmpty(t.CostCode))
        throw new COMException("A cost code is required.");
      Dictionary<string, object> row = new Dictionary<string, object>
      {
        { "JOB", t.Job }, { "EXTRA", t.Extra }, { "PHASE", t.CostCode }, { "CAT", t.Category }, { "TDATE", t.TransactionDate },
        { "ADATE", t.AccountingDate }, { "TTYPE", t.TransactionType }, { "TDESC", t.Description }, { "UNITS", t.Units }, { "AMOUNT", t.Amount }
      };
      return Write(row, t.Notes, string.Format("{0} for job {1}, cost code {2}", t.Description, t.Job, t.CostCode));
    }
  }
}
