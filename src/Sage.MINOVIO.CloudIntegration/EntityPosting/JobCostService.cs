using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using Sage.CRE.CloudConnector.Integration.Interfaces.DataContracts;
using Sage.MINOVIO.CloudIntegration.Common;

namespace Sage.MINOVIO.CloudIntegration.EntityPosting
{
    /// <summary>
    /// This class is used by the entity posting code to interact with Sage 300 CRE Job Costing.
    /// </summary>
    internal partial class JobCostService : IDisposable
    {
        Interop.tsGoldSuiteManager.SuiteManagerClass m_suiteManager;

        Interop.tsObjectFactory.IObjectFactory m_objFactory;

        Interop.jcTransaction.IJCTransactionData m_transData;

        Interop.TSTRANSMGRINTERFACESLib.ITransactionManager m_transManager;

        Interop.tsDataFileManager.IDataFileManager m_dfManager;

        Interop.tsDataFileManager.IRequireDataFileResolver m_requireResolver;

        Interop.tsDataFileManager.IDataFileResolver m_dfResolver;

        Interop.tsDataFileManager.IDataFileManagerResources2 m_dfmResources;

        Interop.tsDataFileManager.IDataFileManagerControl2 m_dfmControl;

        Interop.tsDataFileResolver.IDataFileResolverInitializer m_dfrInitializer;

        Interop.tsDataFileManager.IDataFileManagerInitializer m_dfmInitializer;

        Interop.tsFactoryManager.IObjectInitializer m_dfrObjectInitializer;

        Interop.tsFactoryManager.IObjectInitializer m_dfmObjectInitializer;

        Interop.tsFactoryManager.IFactoryManager m_factoryManager;

        Interop.tsDataFileManager.DataFileManager m_objDataFileManager;

        private string m_batchNumber = String.Empty;

        private string m_dataFolderPath = String.Empty;
        private string m_username = String.Empty;
        private string m_password = String.Empty;

        public List<ErrorInformation> Errors { get; set; }

        public List<string> Traces { get; set; }

        private Sage.Data.CRE.AccountingConnectionInfo m_conn = null;

        public List<ProductionUnit2> AcceptedProductionUnits = new List<ProductionUnit2>();
        public List<EntityErrorInformation<ProductionUnit2>> RejectedProductionUnits = new List<EntityErrorInformation<ProductionUnit2>>();

        private Sage.Business.CRE.FormattingService m_fs = null;

        #region Constructor

        /// <summary>
        /// Creates a new JobCostService.
        /// </summary>
        /// <param name="username">The user name that will be used to log in.</param>
        /// <param name="password">The password that will be used to log in.</param>
        /// <param name="dataFolderPath">The path to the folder for the company's database.</param>
        public JobCostService(string username, string password, string dataFolderPath)
        {
            m_username = username;
            m_password = password;
            m_dataFolderPath = dataFolderPath;
        }

        #endregion
        #region Sending Production Units

        /// <summary>
        /// Sends production units to Sage 300 CRE Job Cost.
        /// </summary>
        /// <param name="productionUnits">The production units that should be sent to Sage
        /// 300 CRE.</param>
        /// <returns>True if the sending was successful; otherwise, false.</returns>
        public bool SendTransactionsToJobCost(IEnumerable<ProductionUnit2> productionUnits)
        {
            bool failed = false;
            // Begin the batch.
            try
            {
                BeginBatch();
            }
            catch (Exception ex)
            {
                failed = true;
                AddExceptionToErrorsAndTraces("beginning a batch", ex);

                //Add all transactions to the rejected entries list
                foreach (var prodUnit in productionUnits)
                {
                    RejectedProductionUnits.Add(CreateEntityError(prodUnit, "Unable to configure Job Cost to accept transactions."));
                }
            }

            // Enter the transactions.
            if (!failed)
            {
                foreach (var prodUnit in productionUnits)
                {
                    try
                    {
                        string errorMsg;
                        if (!ValidateProductionUnit(prodUnit, out errorMsg))
                        {
                            RejectedProductionUnits.Add(CreateEntityError(prodUnit, errorMsg));
                        }
                        else if (SendOneTransactionToJobCost(prodUnit, out errorMsg)) //Post accepted transactions
                        {
                            AcceptedProductionUnits.Add(prodUnit);
                        }
                        else
                        {
                            RejectedProductionUnits.Add(CreateEntityError(prodUnit, errorMsg));
                        }

                    }
                    catch (Exception ex)
                    {
                        LogHelper.CreateEntry(Common.StringResource.SCAProductionUnits, Common.StringResource.ErrorCreatingProductionUnits, ex);
                        RejectedProductionUnits.Add(CreateEntityError(prodUnit, ex.Message));
                        failed = true;
                    }
                }
            }

            // End the batch.
            try
            {
                EndBatch();

                CleanUp();
            }
            catch (Exception ex)
            {
                AddExceptionToErrorsAndTraces("ending a batch", ex);
            }

            //Post the transactions
            if (!failed && (AcceptedProductionUnits.Count > 0))
            {
                PostProductionUnitTransactions();
            }

            return !failed;
        }

        /// <summary>
        /// This method uses the business layer to post current transactions in a batch to update Job Cost tables.
        /// </summary>
        private void PostProductionUnitTransactions()
        {
            bool postFailed = false;
            try
            {
                JCBatchPoster batchPoster = new JCBatchPoster();
                batchPoster.CurrentJCTFileName = "CURRENT";
                batchPoster.NewJCTFileName = "NEW";
                batchPoster.PostBatch(m_conn, m_batchNumber);

                if (!batchPoster.PostSucceeded)
                {
                    postFailed = true;
                }
            }
            catch (Exception)
            {
                postFailed = true;
            }

            if (postFailed)
            {
                string message = string.Format("Failed to post batch {0}", m_batchNumber);
                Traces.Add(message);
            }
        }

        #endregion

        /// <summary>
        /// Validates an individual production unit.  This must be called before the Job Cost service can create the production unit.
        /// </summary>
        /// <param name="prodUnit">The production unit to validate.</param>
        /// <param name="errorMsg">If validation fails, this variable will contain an explanation for the failure.</param>
        /// <returns>True if the production unit is validated; otherwise, false.</returns>
        internal bool ValidateProductionUnit(ProductionUnit2 prodUnit, out string errorMsg)
        {
            errorMsg = string.Empty;
            return true;
        }

        /// <summary>
        /// This is a convenience method to create an EntityErrorInformation instance from a ProductionUnit and an error message.
        /// </summary>
        private static EntityErrorInformation<ProductionUnit2> CreateEntityError(ProductionUnit2 timeEntry, string errorMsg)
        {
            return new EntityErrorInformation<ProductionUnit2>(new ErrorInformation(errorMsg), timeEntry);
        }

        /// <summary>
        /// Creates the data file resources for the new connection.
        /// </summary>
        /// <param name="strFileAbbr">The file abbreviation.</param>
        /// <param name="nFileCode">The file code.</param>
        /// <param name="nFileId">The file ID.</param>
        /// <param name="nFileNum">The file number.</param>
        private void CreateDataFileResource(string strFileAbbr, short nFileCode, short nFileId, short nFileNum)
        {
            Interop.tsDataFileManager.IDataFileResource dataFileResource = (Interop.tsDataFileManager.IDataFileResource)m_objFactory.CreateObject("Solvinor.tsDataFileManager.DataFileResource");
            if (dataFileResource != null)
            {
                dataFileResource.InitDataFileResource(strFileAbbr, nFileCode, nFileId);
                dataFileResource.SetFileNum(nFileNum);
                m_dfmResources.AddResource(dataFileResource);
                Marshal.ReleaseComObject(dataFileResource);
            }
        }

        #region Transaction helpers

        /// <summary>
        /// Ends a batch when all of the transactions have been transmitted.
        /// </summary>
        private void EndBatch()
        {
            if (m_transManager != null)
            {
                m_transManager.CloseBatch();
                m_transManager.ReleaseResources();
                Marshal.FinalReleaseComObject(m_transManager);

                m_transManager = null;
            }
        }

        /// <summary>
        /// Enters one transaction to Sage 300 CRE Job Cost.
        /// </summary>
        /// <param name="prodUnit">The production unit to send to Job Cost.</param>
        /// <param name="errorMsg">If an error occurs, this contains the error message.</param>
        /// <returns>True if the sending was successful; otherwise, false.</returns>
        private bool SendOneTransactionToJobCost(ProductionUnit2 prodUnit, out string errorMsg)
        {
            errorMsg = String.Empty;
            m_transData = (Interop.jcTransaction.IJCTransactionData)m_objFactory.CreateObject("Solvinor.JobCost.JCTransactionData");

            // Now we will fill in our transaction data.
            m_transData.Job = m_fs.UnformatText("JCM_MASTER_JOB", "JOB", prodUnit.JobUniqueIdentifier);
            m_transData.Extra = m_fs.UnformatText("JCM_MASTER_EXTRA", "EXTRA", prodUnit.SubJobUniqueIdentifier);
            m_transData.CostCode = m_fs.UnformatText("JCM_MASTER_COST_CODE", "PHASE", prodUnit.CostCodeUniqueIdentifier);
            m_transData.Category = string.Empty;
            m_transData.TransactionDate = prodUnit.ReportDate;

            if (prodUnit.IsPercentageComplete)
            {
                m_transData.Amount = (double)prodUnit.ReportUnit;
                m_transData.TransactionType = 16; //Total percent complete
                m_transData.Description = "Percent complete";
            }
            else
            {
                m_transData.AccountingDate = prodUnit.ReportDate;
                m_transData.Units = (double)prodUnit.ReportUnit;
                m_transData.TransactionType = 17; // Production unit in place
                m_transData.Description = "Prod units in place";
            }

            if (prodUnit.Notes != null) m_transData.Notes = prodUnit.Notes.ToStringForSaving();

            // Process the transaction and capture the result.
            bool posted = true;
            Interop.tsComUtils.StringCollection resultMessages = new Interop.tsComUtils.StringCollectionClass();
            try
            {
                m_dfmControl.StartTransaction();
                m_transManager.ProcessTransaction(m_transData, out resultMessages);
                m_dfmControl.CommitTransaction();

                // Output the result messages if there are any.
                if ((resultMessages != null) && (((Interop.tsComUtils.IStringCollection)resultMessages).Count > 0))
                {
                    // Capture the messages to our Traces list.
                    StringBuilder sbMessages = new StringBuilder();
                    sbMessages.AppendLine(String.Format("ProcessTransaction for ProductionUnit {0}", prodUnit.ToUserFacingIdentifier()));
                    foreach (string msg in (Interop.tsComUtils.IStringCollection)resultMessages)
                    {
                        sbMessages.AppendLine(String.Format("  {0}", msg));
                    }
                    Traces.Add(sbMessages.ToString());
                }
            }
            catch (Exception ex)
            {
                //Rollback transaction
                m_dfmControl.RollbackTransaction();

                //Capture message to reject the transaction
                errorMsg = ex.Message;
                posted = false;
            }
            return posted;
        }

        #endregion

        private string GetNextJCBatchNumber()
        {
            string sLastJCBatchId;
            DataHelpers.GetLastJCBatchId(out sLastJCBatchId);
            Int32 result = 0;
            Int32.TryParse(sLastJCBatchId, out result);
            result++;
            string sLastJCBatchIdNew = result.ToString();
            DataHelpers.SetLastJCBatchId(sLastJCBatchIdNew);
            return sLastJCBatchIdNew;
        }

        /// <summary>
        /// Adds an exception to the ErrorInformation collection.  Adds the traceback to the Traces.
        /// </summary>
        private void AddExceptionToErrorsAndTraces(string context, Exception ex)
        {
            StringBuilder message = new StringBuilder();
            message.Append("An exception was encountered ");
            message.Append(context);
            message.AppendLine(":");
            message.AppendLine(ex.Message);

            if (ex.InnerException != null)
            {
                message.AppendLine();
                message.AppendLine("Inner exception:");
                message.AppendLine(ex.InnerException.Message);
            }

            this.Errors.Add(new ErrorInformation(message.ToString()));

            message.AppendLine();
            if (ex.InnerException != null)
                message.Append("Main Exception ");
            message.AppendLine("StackTrace: ");
            message.AppendLine(ex.StackTrace);

            this.Traces.Add(message.ToString());
        }

        /// <summary>
        /// Cleans up any open tasks.
        /// </summary>
        public void CleanUp()
        {
        }

        /// <summary>
        /// Frees any resources.
        /// </summary>
        public void Dispose()
        {
            GC.Collect();
            GC.WaitForPendingFinalizers();

            if (m_dfmObjectInitializer != null)
            {
                Marshal.FinalReleaseComObject(m_dfmObjectInitializer);
                m_dfmObjectInitializer = null;
            }

            if (m_dfrObjectInitializer != null)
            {
                Marshal.FinalReleaseComObject(m_dfrObjectInitializer);
                m_dfrObjectInitializer = null;
            }

            if (m_dfmInitializer != null)
            {
                Marshal.FinalReleaseComObject(m_dfmInitializer);
                m_dfmInitializer = null;
                Marshal.FinalReleaseComObject(m_objDataFileManager);
                m_objDataFileManager = null;
            }

            if (m_dfrInitializer != null)
            {
                Marshal.FinalReleaseComObject(m_dfrInitializer);
                m_dfrInitializer = null;
            }

            if (m_dfResolver != null)
            {
                Marshal.FinalReleaseComObject(m_dfResolver);
                m_dfResolver = null;
            }

            if (m_requireResolver != null)
            {
                Marshal.FinalReleaseComObject(m_requireResolver);
                m_requireResolver = null;
            }

            if (m_dfmControl != null)
            {
                Marshal.FinalReleaseComObject(m_dfmControl);
                m_dfmControl = null;
            }

            if (m_dfmResources != null)
            {
                Marshal.FinalReleaseComObject(m_dfmResources);
                m_dfmResources = null;
            }

            if (m_dfManager != null)
            {
                Marshal.FinalReleaseComObject(m_dfManager);
                m_dfManager = null;
            }

            if (m_factoryManager != null)
            {
                Marshal.FinalReleaseComObject(m_factoryManager);
                m_factoryManager = null;
            }

            if (m_transData != null)
            {
                Marshal.FinalReleaseComObject(m_transData);
                m_transData = null;
            }

            if (m_objFactory != null)
            {
                Marshal.FinalReleaseComObject(m_objFactory);
                m_objFactory = null;
            }

            if (m_suiteManager != null)
            {
                Marshal.FinalReleaseComObject(m_suiteManager);
                m_suiteManager = null;
            }

            GC.Collect();
            GC.WaitForPendingFinalizers();
        }
    }

    public static class ProductionUnitExtensionMethods
    {
        /// <summary>
        /// Formats a ProductionUnit2 for display to users.  
        /// </summary>
        public static string ToUserFacingIdentifier(this ProductionUnit2 prodUnit)
        {
            StringBuilder id = new StringBuilder();
            id.Append("job ").Append(prodUnit.JobUniqueIdentifier);
            if (!string.IsNullOrEmpty(prodUnit.SubJobUniqueIdentifier))
                id.Append(", extra ").Append(prodUnit.SubJobUniqueIdentifier);
            id.Append(", cost code ").Append(prodUnit.CostCodeUniqueIdentifier);
            id.Append(", units = ").Append(prodUnit.ReportUnit.ToString());
            return id.ToString();
        }

    }

    internal static class Notes
    {
        public static string ToStringForSaving(this IEnumerable<Note> notes)
        {
            StringBuilder result = new StringBuilder();
            string separator = Environment.NewLine + Environment.NewLine;
            var i = 0;
            foreach (Note note in notes)
            {
                if (note == null)
                    continue;

                if (i > 0)
                {
                    result.Append(separator);
                }

                result.Append(note.NoteDate.ToString("MMMM dd, yyyy h:mm tt"));

                if (!string.IsNullOrEmpty(note.User))
                {
                    result.Append(", ");
                    result.Append(note.User);
                }

                result.Append(separator);
                result.AppendLine(note.Content);

                i++;
            }
            return result.ToString();
        }
    }
}
