// Stand-in for the payroll business layer's COM classes: the transaction data of one time entry, and the payroll
// transaction manager, which checks each transaction against the company data (employee in MASTER.PRM, pay ID in
// SYSTEM.PRS, job, extra and cost code in MASTER.JCM) and adds it to the open batch in NEW.PRT.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Interop.tsDataFileManager;

namespace Interop.PRBusinessLayer
{
  public interface IPRTransactionData
  {
    string Employee { get; set; }
    DateTime PeriodEndDate { get; set; }
    short CheckSequence { get; set; }
    string Job { get; set; }
    string Extra { get; set; }
    string CostCode { get; set; }
    string Category { get; set; }
    DateTime Date { get; set; }
    string PayID { get; set; }
    double Units { get; set; }
    bool Certified { get; set; }
    string CertifiedClass { get; set; }
    double Rate { get; set; }
    double Amount { get; set; }
    string Notes { get; set; }
  }

  public class PRTransactionDataClass : IPRTransactionData
  {
    public string Employee { get; set; }
    public DateTime PeriodEndDate { get; set; }
    public short CheckSequence { get; set; }
    public string Job { get; set; }
    public string Extra { get; set; }
    public string CostCode { get; set; }
    public string Category { get; set; }
    public DateTime Date { get; set; }
    public string PayID { get; set; }
    public double Units { get; set; }
    public bool Certified { get; set; }
    public string CertifiedClass { get; set; }
    public double Rate { get; set; }
    public double Amount { get; set; }
    public string Notes { get; set; }
  }

  public class PRTransactionManagerClass : Interop.jcTransaction.TransactionManagerBase
  {
    public PRTransactionManagerClass(Interop.tsGoldSuiteManager.SuiteManagerClass factory) : base(factory, "NEW.PRT") { }

    protected override string Add(object data)
    {
      PRTransactionDataClass t = (PRTransactionDataClass)data;
      if (!Files.Exists("MASTER.PRM", "EMPID", t.Employee ?? ""))
        throw new COMException(string.Format("Employee '{0}' does not exist.", t.Employee));
      if (!Files.Exists("SYSTEM.PRS", "PPAYID", t.PayID ?? ""))
        throw new COMException(string.Format("Pay ID '{0}' does not exist.", t.PayID));
      if (!string.IsNullOrEmpty(t.Job))
        CheckCostCode(t.Job, t.Extra, t.CostCode);
      Dictionary<string, object> row = new Dictionary<string, object>
      {
        { "EMPID", t.Employee }, { "PEDATE", t.PeriodEndDate }, { "CHKSEQ", t.CheckSequence }, { "JOB", t.Job }, { "EXTRA", t.Extra },
        { "PHASE", t.CostCode }, { "CAT", t.Category }, { "WORKDATE", t.Date }, { "PAYID", t.PayID }, { "UNITS", t.Units },
        { "RATE", t.Rate }, { "AMOUNT", t.Amount }, { "CERT", t.Certified }, { "CERTCLS", t.CertifiedClass }
      };
      return Write(row, t.Notes, string.Format("{0} units for employee {1}", t.Units, t.Employee));
    }
  }
}
