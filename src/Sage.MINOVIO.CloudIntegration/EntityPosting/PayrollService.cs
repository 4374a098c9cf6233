/*
 * Posts time entries into the payroll transaction file through COM interop objects and sorts each
 * entry into an accepted or a rejected list. SendTransactionsToPayroll drives the flow. BeginBatch
 * builds the object factory, registers the data files and opens a numbered batch.
 * SendOneTransactionToPayroll then converts each entry and processes it in its own data file
 * transaction, and EndBatch closes the batch. The COM references live in fields shared by these
 * steps, and Dispose releases them after the batch has ended. TimeEntryExtensionMethods supplies
 * the hours, notes and identifier text used while building and reporting each transaction.
 */
using System;
using System.Collections.Generic;
using System.Text;
using DTO = Sage.CRE.CloudConnector.Integration.Interfaces.DataContracts;
using Sage.Business.CRE;
using Sage.MINOVIO.CloudIntegration.Common;
using System.IO;
using System.Linq;
using Sage.Data.CRE;
using Sage.Data.CRE.Connect;
namespace Sage.MINOVIO.CloudIntegration.EntityPosting
{
    /// <summary>
    /// One instance can run several batches. The factory and data file setup is kept once built,
    /// while the transaction manager is recreated for each batch.
    /// </summary>
    internal class PayrollService : IDisposable
    {
        #region-------- Field and Properties -----------
        /// <summary>
        /// Created once by the first BeginBatch call and kept until Dispose. The data connection
        /// and factory manager are taken from this object.
        /// </summary>
        private Interop.tsGoldSuiteManager.SuiteManagerClass m_suiteManager;
        /// <summary>
        /// Refers to the same object as m_suiteManager, seen through its factory interface. Every
        /// other interop object in this class is created through it.
        /// </summary>
        private Interop.tsObjectFactory.IObjectFactory m_objFactory;
        /// <summary>
        /// Overwritten for every entry by SendOneTransactionToPayroll, so it holds the most
        /// recently created transaction data object.
        /// </summary>
        private Interop.PRBusinessLayer.IPRTransactionData m_transData;
        /// <summary>
        /// Non-null only between BeginBatch and EndBatch. A null value is what makes BeginBatch
        /// create a manager and open a new batch.
        /// </summary>
        private Interop.TSTRANSMGRINTERFACESLib.ITransactionManager m_transManager;
        /// <summary>
        /// BeginBatch casts this one object to the resource, control, resolver-requiring and
        /// concrete manager interfaces stored in several of the fields below.
        /// </summary>
        private Interop.tsDataFileManager.IDataFileManager m_dfManager;
        private Interop.tsDataFileManager.IRequireDataFileResolver m_requireResolver;
        private Interop.tsDataFileManager.IDataFileResolver m_dfResolver;
        private Interop.tsDataFileManager.IDataFileManagerResources2 m_dfmResources;
        private Interop.tsDataFileManager.IDataFileManagerControl2 m_dfmControl;
        private Interop.tsDataFileResolver.IDataFileResolverInitializer m_dfrInitializer;
        private Interop.tsDataFileManager.IDataFileManagerInitializer m_dfmInitializer;
        private Interop.tsFactoryManager.IObjectInitializer m_dfrObjectInitializer;
        private Interop.tsFactoryManager.IObjectInitializer m_dfmObjectInitializer;
        private Interop.tsFactoryManager.IFactoryManager m_factoryManager;
        private Interop.tsDataFileManager.DataFileManager m_objDataFileManager;

        /// <summary>
        /// Set by GetNextBatchNumber each time BeginBatch opens a batch.
        /// </summary>
        private string m_batchNumber = String.Empty;
        private string m_dataFolderPath = String.Empty;
        private string m_username = String.Empty;
        private string m_password = String.Empty;

        /// <summary>
        /// Assigned by the caller. This class only appends to Errors and Traces, so both must be
        /// set before SendTransactionsToPayroll runs.
        /// </summary>
        public List<DTO.ErrorInformation> Errors { get; set; }
        public List<string> Traces { get; set; }
        /// <summary>
        /// Results accumulate here across calls, and this class never clears them.
        /// </summary>
        public List<DTO.TimeEntry> AcceptedTimeEntries = new List<DTO.TimeEntry>();
        public List<DTO.EntityErrorInformation<DTO.TimeEntry>> RejectedTimeEntries = new List<DTO.EntityErrorInformation<DTO.TimeEntry>>();
        #endregion
        #region -------- Constructor ---------
        public PayrollService(string username, string password, string dataFolderPath)
        {
            m_username = username;
            m_password = password;
            m_dataFolderPath = dataFolderPath;
        }
        #endregion
        #region -------- External Method ------------
        /// <summary>
        /// Returns false only when the batch could not be started, in which case every entry is
        /// rejected with the same message. Otherwise it returns true, and the per-entry outcome is
        /// found in AcceptedTimeEntries and RejectedTimeEntries. Errors while ending the batch are
        /// recorded in Errors and Traces but do not change the return value.
        /// </summary>
        public bool SendTransactionsToPayroll(IEnumerable<DTO.TimeEntry> timeEntries)
        {
            var initFailure = false;
            try
            {
                BeginBatch();                
            }
            catch (Exception ex)
            {
                initFailure = true;
                AddExceptionToErrorsAndTraces("beginning a batch", ex);
                // The batch never opened, so nothing can be posted. Each entry still gets a
                // rejection so the caller can report on all of them.
                foreach (var time in timeEntries)
                {
                    RejectedTimeEntries.Add(CreateEntityError(time, "Unable to configure Payroll to accept time."));
                }
            }
            if (!initFailure)
            {
                // Shared by validation and sending. Each call assigns it before it is read, so no
                // message carries over from the previous entry.
                string errorMsg;
                foreach (var timeEntry in timeEntries)
                {
                    // An exception for one entry becomes a rejection for that entry only, and the
                    // loop carries on with the rest.
                    try
                    {
                        // An entry that fails validation is rejected without being sent to
                        // payroll.
                        if (!this.ValidateTimeEntry(timeEntry, out errorMsg))
                        {
                            RejectedTimeEntries.Add(CreateEntityError(timeEntry, errorMsg));
                            continue;
                        }
                        if (SendOneTransactionToPayroll(timeEntry, out errorMsg))
                        {
                            AcceptedTimeEntries.Add(timeEntry);
                        }
                        else
                        {
                            RejectedTimeEntries.Add(CreateEntityError(timeEntry, errorMsg));
                        }
                    }
                    catch (Exception ex)
                    {
                        // Unexpected exceptions are logged as well as rejected, whereas validation
                        // and processing failures are only rejected.
                        LogHelper.CreateEntry(Sage.MINOVIO.CloudIntegration.Common.StringResource.SCATimeEntry, Sage.MINOVIO.CloudIntegration.Common.StringResource.ErrorCreatingTimeEntries, ex);
                        RejectedTimeEntries.Add(CreateEntityError(timeEntry, ex.Message));
                    }
                }

            }
            // Runs even after a start failure, so a transaction manager created before the failure
            // is still closed and released.
            try
            {
                EndBatch();
                CleanUp();
            }
            catch (Exception ex)
            {
                AddExceptionToErrorsAndTraces("ending a batch", ex);
            }
            return !initFailure;
        }
        #endregion
        #region ---------- Internal helpers used by SendTransactionsToPayroll ----------------
        /// <summary>
        /// Checks the provided time entry for conditions likely to cause failures when sending to Sage 300.
        /// </summary>
        /// <param name="timeEntry"></param>
        /// <param name="errorMsg"></param>
        /// <returns>A value indicating whether the time entry is valid.  
        /// If not, the error message parameter will contain an explanation of why it failed validation.</returns>
        internal bool ValidateTimeEntry(DTO.TimeEntry timeEntry, out string errorMsg)
        {
            errorMsg = String.Empty;

            return true;
        }

        /// <summary>
        /// Pairs the entry with its message so the caller can tell which entry failed and why.
        /// </summary>
        private static DTO.EntityErrorInformation<DTO.TimeEntry> CreateEntityError(DTO.TimeEntry timeEntry, string errorMsg)
        {
            return new DTO.EntityErrorInformation<DTO.TimeEntry>(
                                    new DTO.ErrorInformation(errorMsg),
                                    timeEntry);
        }


        #endregion
        #region ---------- Methods to manage batch ------------
        /// <summary>
        /// Prepares the payroll transaction manager for updating.
        /// </summary>
        private void BeginBatch()
        {
            // The data connection, factory and data file setup happen only on the first batch for
            // this instance, and later batches reuse them.
            if (m_suiteManager == null)
            {
                // Initialize the Solvinor Suite Manager (aka, Object Factory)
                m_suiteManager = new Interop.tsGoldSuiteManager.SuiteManagerClass();
                // The company data folder connection is cast to a specific connection-info type.
                // Any other type makes the cast throw, which SendTransactionsToPayroll reports as
                // a start failure.
                CRESession cres = CRESessionFactory.GetCRESession();

                var dbInfo = (CREPervasiveConnectionInfo)cres.CompanyDataFolderConnection;
                var dc = new Interop.tsGoldDataConnection.DataConnectionClass();
                dc.Connect(dbInfo.Database);
                m_suiteManager.DataConnection = dc;
                m_suiteManager.DeveloperID = "YOUR_DEVELOPER_ID";
                m_suiteManager.InitializeSecurity();
                m_objFactory = m_suiteManager;
                m_factoryManager = m_suiteManager.FactoryManager;

                var appinterfaces = new AppInterfaceServices();
                IAppInterface glActiveInterface;

                // The returned flags decide below whether the GL and JC master files are
                // registered.
                var glActive = appinterfaces.GetActiveInterfaceInfo("PR", "GL", out glActiveInterface);

                IAppInterface jcActiveInterface;
                var jcActive = appinterfaces.GetActiveInterfaceInfo("PR", "JC", out jcActiveInterface);


                m_dfManager = (Interop.tsDataFileManager.IDataFileManager)m_objFactory.CreateObject("Solvinor.tsDataFileManager.DataFileManager");

                m_dfmResources = (Interop.tsDataFileManager.IDataFileManagerResources2)m_dfManager;
                // One opener is reused for every file. Its status, error and file number describe
                // the latest open call, so each is read right after that call.
                PervasiveFileOpener pfo = new PervasiveFileOpener(true);

                // Each data file is opened and registered only when the manager holds no resource
                // yet for that abbreviation, code and id. This keeps a file from being registered
                // twice.
                if (m_dfmResources.FindDataFileResource("PRM", (short)1, (short)620) == null)
                {
                    pfo.OpenDataFile("MASTER.PRM", false);
                    if (pfo.GetStatus != PervasiveFileOpenerStatus.Success)
                    {
                        // The opener's error text becomes the exception message, which
                        // SendTransactionsToPayroll records in Errors.
                        throw new EntityPostingException(pfo.GetError);
                    }
                    CreateDataFileResource("PRM", 1, 620, pfo.GetFileNumber);
                }
                if (m_dfmResources.FindDataFileResource("PRS", (short)1, (short)610) == null)
                {
                    pfo.OpenDataFile("SYSTEM.PRS", false);
                    if (pfo.GetStatus != PervasiveFileOpenerStatus.Success)
                    {
                        throw new EntityPostingException(pfo.GetError);
                    }
                    CreateDataFileResource("PRS", 1, 610, pfo.GetFileNumber);
                }
                if (m_dfmResources.FindDataFileResource("PRT", (short)1, (short)630) == null)
                {
                    // Unlike the other files, this one is opened or created rather than only
                    // opened, so its absence does not stop the batch.
                    pfo.OpenOrCreateDataFile("NEW.PRT", false, (short)1);
                    if (pfo.GetStatus != PervasiveFileOpenerStatus.Success)
                    {
                        throw new EntityPostingException(pfo.GetError);
                    }
                    CreateDataFileResource("PRT", 1, 630, pfo.GetFileNumber);
                }
                if (m_dfmResources.FindDataFileResource("PRX", (short)1, (short)640) == null)
                {
                    pfo.OpenDataFile("TAX.PRX", false);
                    if (pfo.GetStatus != PervasiveFileOpenerStatus.Success)
                    {
                        throw new EntityPostingException(pfo.GetError);
                    }
                    CreateDataFileResource("PRX", 1, 640, pfo.GetFileNumber);
                }
                // Because of the short-circuit, the lookup and open are skipped entirely when the
                // GL interface is inactive. The JC block below works the same way.
                if (glActive && m_dfmResources.FindDataFileResource("GLM", (short)1, (short)310) == null)
                {
                    pfo.OpenDataFile("MASTER.GLM", false);
                    if (pfo.GetStatus != PervasiveFileOpenerStatus.Success)
                    {
                        throw new EntityPostingException(pfo.GetError);
                    }
                    CreateDataFileResource("GLM", 1, 310, pfo.GetFileNumber);
                }
                if (jcActive && m_dfmResources.FindDataFileResource("JCM", (short)1, (short)410) == null)
                {
                    pfo.OpenDataFile("MASTER.JCM", false);
                    if (pfo.GetStatus != PervasiveFileOpenerStatus.Success)
                    {
                        throw new EntityPostingException(pfo.GetError);
                    }
                    CreateDataFileResource("JCM", 1, 410, pfo.GetFileNumber);
                }

                // Once the files are registered, a resolver and two initializers are created and
                // wired to the same data file manager.
                m_requireResolver = (Interop.tsDataFileManager.IRequireDataFileResolver)m_dfManager;
                m_dfResolver = (Interop.tsDataFileManager.IDataFileResolver)m_objFactory.CreateObject("Solvinor.tsDataFileResolver.DataFileResolver");
                m_dfrInitializer = (Interop.tsDataFileResolver.IDataFileResolverInitializer)m_objFactory.CreateObject("Solvinor.tsDataFileResolver.DataFileResolverInitializer");
                m_dfrInitializer.DataFileResolver = m_dfResolver;

                m_dfmInitializer = (Interop.tsDataFileManager.IDataFileManagerInitializer)m_objFactory.CreateObject("Solvinor.tsDataFileManager.DataFileManagerInitializer");
                m_objDataFileManager = (Interop.tsDataFileManager.DataFileManager)m_dfManager;
                m_dfmInitializer.DataFileManager = m_objDataFileManager;

                m_dfrObjectInitializer = (Interop.tsFactoryManager.IObjectInitializer)m_dfrInitializer;
                m_dfmObjectInitializer = (Interop.tsFactoryManager.IObjectInitializer)m_dfmInitializer;
                // Registers both initializers with the factory manager, keyed by their class
                // names.
                m_factoryManager.AddInitializer("Solvinor.tsDataFileResolver.DataFileResolverInitializer", m_dfrObjectInitializer);
                m_factoryManager.AddInitializer("Solvinor.tsDataFileManager.DataFileManagerInitializer", m_dfmObjectInitializer);

                m_requireResolver.SetDataFileResolver(m_dfResolver);
                m_dfmControl = (Interop.tsDataFileManager.IDataFileManagerControl2)m_dfmResources;
                // Opening the data files is the last setup step, done after every resource and the
                // resolver are in place.
                m_dfmControl.OpenDataFilesWithNoAutoUpgradeOption((short)3400, true);
            }
            // EndBatch sets this field back to null, so each call after an ended batch gets a
            // fresh manager, freshly reserved resources and a new batch number.
            if (m_transManager == null)
            {
                m_transManager = (Interop.TSTRANSMGRINTERFACESLib.ITransactionManager)m_objFactory.CreateObject("Solvinor.PRBusinessLayer.PRTransactionManager");
                // Paired with ReleaseResources in EndBatch.
                m_transManager.ReserveResources();

                // Generate a unique batch id and open a PR batch.
                m_batchNumber = GetNextBatchNumber();
                m_transManager.OpenBatch(StringResource.SCAApplicationAbbreviation, m_batchNumber, StringResource.SCATimeEntryTaskName);
            }
        }

        /// <summary>
        /// Cleans up the batch and releases resources.
        /// </summary>
        private void EndBatch()
        {
            // Does nothing when no manager exists, so it is harmless after a start failure that
            // happened before the manager was created.
            if (m_transManager != null)
            {
                m_transManager.CloseBatch();
                m_transManager.ReleaseResources();
                // Clearing the field after release makes the next BeginBatch open a new batch
                // rather than reuse a released object.
                System.Runtime.InteropServices.Marshal.FinalReleaseComObject(m_transManager);
                m_transManager = null;
            }
        }
        #endregion
        #region ----------------- Private helpers for BeginBatch ---------------
        /// <summary>
        /// Creates a pervasive data file resource in the File Manager by populating a
        /// DataFileResource object with a passed-in abbreviation, filecode, file ID
        /// and then setting the file number to be used.
        /// </summary>
        /// <param name="strFileAbbr"></param>
        /// <param name="nFileCode"></param>
        /// <param name="nFileId"></param>
        /// <param name="nFileNum"></param>
        private void CreateDataFileResource(string strFileAbbr, short nFileCode, short nFileId, short nFileNum)
        {

            // Use ObjectFactory to create new DataFileResource object
            Interop.tsDataFileManager.IDataFileResource objDFResource = (Interop.tsDataFileManager.IDataFileResource)m_objFactory.CreateObject("Solvinor.tsDataFileManager.DataFileResource");
            // If the factory returns null, the file is left unregistered and no error is raised
            // here.
            if (objDFResource != null)
            {
                // Use InitDataFileResource to specify abbreviation, filecode, file id
                objDFResource.InitDataFileResource(strFileAbbr, nFileCode, nFileId);

                // Set file number to be used
                objDFResource.SetFileNum(nFileNum);

                // Call AddResource on PR File Manager instance from SMManager
                m_dfmResources.AddResource(objDFResource);

                // Release Interface
                System.Runtime.InteropServices.Marshal.ReleaseComObject(objDFResource);
            }

        }

        #endregion

        #region ----------- Main external method for Payroll Time Entry ------------------

        /// <summary>
        /// Sends to Sage 300 the wrapper for a transaction file that will add the transaction into the Payroll Transaction file.
        /// </summary>
        /// <param name="timeEntry"></param>
        private bool SendOneTransactionToPayroll(DTO.TimeEntry timeEntry, out string errorMsg)
        {
            // Stays empty on success and holds the exception message on failure.
            errorMsg = String.Empty;

            // A new transaction data object is created per entry, so no values carry over from the
            // previous entry.
            m_transData = (Interop.PRBusinessLayer.IPRTransactionData)m_objFactory.CreateObject("Solvinor.PRBusinessLayer.PRTransactionData");
            var fs = new FormattingService();
            m_transData.Employee = timeEntry.EmployeeUniqueIdentifier;
            m_transData.PeriodEndDate = timeEntry.PeriodEndDate;
            // Every entry posted here uses check sequence 1.
            m_transData.CheckSequence = 1;
            // Job, extra and cost code go through FormattingService.UnformatText with a
            // field-specific table and field name before being stored. The other identifiers are
            // copied unchanged.
            m_transData.Job = fs.UnformatText("JCM_MASTER_JOB", "JOB", timeEntry.JobUniqueIdentifier);
            m_transData.Extra = fs.UnformatText("JCM_MASTER_EXTRA", "EXTRA", timeEntry.SubJobUniqueIdentifier);
            m_transData.CostCode = fs.UnformatText("JCM_MASTER_COST_CODE", "PHASE", timeEntry.CostCodeUniqueIdentifier);
            m_transData.Category = timeEntry.CategoryUniqueIdentifier;
            // A WorkDate of DateTime.MinValue counts as not supplied, so Date keeps whatever value
            // the newly created object holds.
            if (timeEntry.WorkDate != DateTime.MinValue)
            {
                m_transData.Date = timeEntry.WorkDate;
            }
            m_transData.PayID = timeEntry.PayTypeUniqueIdentifier;
            // Takes its value from GetHoursWorked, which tries Hours first, then the start and end
            // times, then Units.
            m_transData.Units = timeEntry.GetHoursWorked();
            m_transData.Certified = timeEntry.Certified;
            m_transData.CertifiedClass = timeEntry.CertificationUniqueIdentifier;
            // Rate and Amount are set only when present, so a null keeps the value the new object
            // was created with.
            if (timeEntry.UnitCost != null)
            {
                m_transData.Rate = (double)timeEntry.UnitCost;
            }
            if (timeEntry.Amount != null)
            {
                m_transData.Amount = (double)timeEntry.Amount;
            }
            // Notes are converted through Notes.ToStringForSaving before being stored.
            m_transData.Notes = timeEntry.NotesString();

            var success = true;
            Interop.tsComUtils.StringCollection traces = new Interop.tsComUtils.StringCollectionClass();
            try
            {
                // Each entry runs in its own data file transaction. An exception from start,
                // process or commit rolls back only this entry and reports its message.
                m_dfmControl.StartTransaction();
                m_transManager.ProcessTransaction(m_transData, out traces);
                m_dfmControl.CommitTransaction();
                // Traces from a successful entry are grouped under one header line naming the
                // entry, with one indented line per trace.
                if (traces != null && traces.Count > 0)
                {
                    var sb = new StringBuilder();
                    sb.AppendLine(String.Format("ProcessTransaction for TimeEntry {0}", timeEntry.ToUserFacingIdentifier()));
                    foreach (string trace in traces)
                    {
                        sb.AppendLine(String.Format("  {0}", trace));
                    }
                    // Traces is appended to without a null check, so it must be assigned before
                    // any entry is sent.
                    Traces.Add(sb.ToString());
                }
            }
            catch (Exception ex)
            {
                m_dfmControl.RollbackTransaction();
                errorMsg = ex.Message;
                success = false;
            }
            return success;
        }

        #endregion
        #region-------Private helpers for SendOneTransactionToPayroll------

        /// <summary>
        /// Returns the next batch id, one higher than the last stored payroll batch id, and stores it.
        /// </summary>
        /// <returns></returns>
        private string GetNextBatchNumber()
        {
            // Reads the stored last id, adds one and writes the new value back before the batch
            // opens, so the id is used up even if the batch later fails. For example, a stored
            // "41" gives "42", and a stored value that does not parse as an integer counts as 0
            // and gives "1".
            string batchNumber;
            DataHelpers.GetLastPRBatchId(out batchNumber);
            int num = 0;
            Int32.TryParse(batchNumber, out num);
            num++;
            batchNumber = num.ToString();
            DataHelpers.SetLastPRBatchId(batchNumber);
            return batchNumber;
        }


        /// <summary>
        /// The message part goes to Errors. The same text, extended with the stack trace, then goes
        /// to Traces, so the Errors entry never includes the stack trace. For example, the context
        /// "ending a batch" yields text starting "An exception was encountered ending a batch:".
        /// </summary>
        private void AddExceptionToErrorsAndTraces(string context, Exception ex)
        {
            var sb = new StringBuilder();
            sb.Append("An exception was encountered ");
            sb.Append(context);
            sb.AppendLine(":");
            sb.AppendLine(ex.Message);
            // Only the first inner exception's message is included, and deeper nested exceptions
            // are not.
            if (ex.InnerException != null)
            {
                sb.AppendLine();
                sb.AppendLine("Inner exception:");
                sb.AppendLine(ex.InnerException.Message);
            }
            Errors.Add(new DTO.ErrorInformation(sb.ToString()));
            sb.AppendLine();
            // The "Main Exception" prefix marks the stack trace that follows as the outer
            // exception's when an inner message was listed above it.
            if (ex.InnerException != null)
            {
                sb.Append("Main Exception ");
            }
            sb.AppendLine("StackTrace: ");
            sb.AppendLine(ex.StackTrace);
            Traces.Add(sb.ToString());
        }
        #endregion
        #region ---------- Dispose pattern methods ---------------------
        public void CleanUp()
        {
        }

        /// <summary>
        /// Forces garbage collection and pending finalizers both before and after the explicit
        /// releases, so wrappers no longer referenced are finalized too. The transaction manager is
        /// not released here, because EndBatch releases it.
        /// </summary>
        public void Dispose()
        {
            GC.Collect();
            GC.WaitForPendingFinalizers();


            // Release Component Instances
            if (m_dfmObjectInitializer != null)
            {
                System.Runtime.InteropServices.Marshal.FinalReleaseComObject(m_dfmObjectInitializer);
                m_dfmObjectInitializer = null;
            }
            if (m_dfrObjectInitializer != null)
            {
                System.Runtime.InteropServices.Marshal.FinalReleaseComObject(m_dfrObjectInitializer);
                m_dfrObjectInitializer = null;
            }
            // m_objDataFileManager is released inside this block, so it is released only when this
            // initializer was created.
            if (m_dfmInitializer != null)
            {
                System.Runtime.InteropServices.Marshal.FinalReleaseComObject(m_dfmInitializer);
                m_dfmInitializer = null;
                System.Runtime.InteropServices.Marshal.FinalReleaseComObject(m_objDataFileManager);
                m_objDataFileManager = null;
            }
            if (m_dfrInitializer != null)
            {
                System.Runtime.InteropServices.Marshal.FinalReleaseComObject(m_dfrInitializer);
                m_dfrInitializer = null;
            }
            if (m_dfResolver != null)
            {
                System.Runtime.InteropServices.Marshal.FinalReleaseComObject(m_dfResolver);
                m_dfResolver = null;
            }
            if (m_requireResolver != null)
            {
                System.Runtime.InteropServices.Marshal.FinalReleaseComObject(m_requireResolver);
                m_requireResolver = null;
            }
            if (m_dfmControl != null)
            {
                System.Runtime.InteropServices.Marshal.FinalReleaseComObject(m_dfmControl);
                m_dfmControl = null;
            }
            if (m_dfmResources != null)
            {
                System.Runtime.InteropServices.Marshal.FinalReleaseComObject(m_dfmResources);
                m_dfmResources = null;
            }
            // The interface fields released above are casts of this same object, and this one is
            // released after them.
            if (m_dfManager != null)
            {
                System.Runtime.InteropServices.Marshal.FinalReleaseComObject(m_dfManager);
                m_dfManager = null;
            }
            if (m_factoryManager != null)
            {
                System.Runtime.InteropServices.Marshal.FinalReleaseComObject(m_factoryManager);
                m_factoryManager = null;
            }
            if (m_transData != null)
            {
                System.Runtime.InteropServices.Marshal.FinalReleaseComObject(m_transData);
                m_transData = null;
            }
            // m_objFactory and m_suiteManager refer to the same object, so both are released at
            // the end of the sequence.
            if (m_objFactory != null)
            {
                System.Runtime.InteropServices.Marshal.FinalReleaseComObject(m_objFactory);
                m_objFactory = null;
            }
            if (m_suiteManager != null)
            {
                System.Runtime.InteropServices.Marshal.FinalReleaseComObject(m_suiteManager);
                m_suiteManager = null;
            }

            // Run again so wrappers freed by the releases above are finalized before Dispose
            // returns.
            GC.Collect();
            GC.WaitForPendingFinalizers();

        }

        #endregion
    }
    /// <summary>
    /// Helpers on the time entry contract, used while building transactions and reporting on them.
    /// </summary>
    public static class TimeEntryExtensionMethods
    {
        /// <summary>
        /// Builds text such as "employee 1234 for work date " followed by the work date in the
        /// current culture's short date format. It heads the trace block written for an entry.
        /// </summary>
        public static string ToUserFacingIdentifier(this DTO.TimeEntry time)
        {
            return new StringBuilder()
                .Append("employee ")
                .Append(time.EmployeeUniqueIdentifier)
                .Append(" for work date ")
                .Append(time.WorkDate.ToShortDateString())
                .ToString();
        }
        /// <summary>
        /// Gets the hours worked from the Hours field, else from the start and end times,
        /// else from the Units field.
        /// </summary>
        internal static double GetHoursWorked(this DTO.TimeEntry timeEntry)
        {
            // If the Hours field was specified (not null and does not equal zero),
            //  use that as the final value.
            double totalhours = 0;
            // A Hours value of 0 is handled the same as null, so the next source is tried.
            if (timeEntry.Hours != null)
            {
                if (timeEntry.Hours != 0)
                    totalhours = (double)timeEntry.Hours;
            }

            // If the Hours field was not specified, then try calculating it from the start and end times.
            // Note: If the start and finish times are the same, the time stays zero.
            if (totalhours == 0)
            {
                // Example: with Hours null, a start of 08:00 and an end of 12:30, the result is
                // 4.5. If the end is before the start, the negative result is kept because it is
                // non-zero.
                if (timeEntry.WorkStart != null && timeEntry.WorkEnd != null && timeEntry.WorkStart != timeEntry.WorkEnd)
                {
                    var duration = timeEntry.WorkEnd - timeEntry.WorkStart;
                    if (duration != null)
                        totalhours = duration.Value.TotalHours;
                }
            }

            // if we still don't have hours, we use the Units field if it exists...
            if (totalhours == 0 && timeEntry.Units != null)
            {
                totalhours = (double)timeEntry.Units;
            }

            // Returns 0 when none of the three sources gives a non-zero value.
            return totalhours;
        }

        /// <summary>
        /// Delegates formatting to Notes.ToStringForSaving. SendOneTransactionToPayroll stores the
        /// result in the transaction's Notes field.
        /// </summary>
        public static string NotesString(this DTO.TimeEntry timeEntry)
        {
            return Notes.ToStringForSaving(timeEntry.Notes);
        }
    }

}
