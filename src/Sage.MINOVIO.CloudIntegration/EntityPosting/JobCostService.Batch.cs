/*
 * Prepares job cost posting in two guarded stages that share the service's fields. The first stage
 * runs only while m_suiteManager is null: it connects the suite manager to the company data
 * folder, creates the data file manager, registers the JCM and JCT file resources when they are
 * missing, wires a data file resolver and the two initializers into the factory manager, and opens
 * the data files. The second stage runs only while m_transManager is null: it creates the job cost
 * transaction manager, reserves its resources and opens a batch under a new number kept in
 * m_batchNumber.
 */
using System;
using Sage.Business.CRE;
using Sage.Data.CRE;

namespace Sage.MINOVIO.CloudIntegration.EntityPosting
{
    internal partial class JobCostService
    {
        /// <summary>
        /// Prepares the job cost transaction manager for updating.
        /// </summary>
        private void BeginBatch()
        {
            // Once m_suiteManager is set, later calls skip this whole setup and reuse the objects
            // held in the fields.
            if (m_suiteManager == null)
            {
                // Initialize the Solvinor Suite Manager (aka, Object Factory)
                m_suiteManager = new Interop.tsGoldSuiteManager.SuiteManagerClass();
                CRESession cres = CRESessionFactory.GetCRESession();

                // The cast assumes a Pervasive connection; any other connection type throws
                // InvalidCastException here.
                var dbInfo = (CREPervasiveConnectionInfo)cres.CompanyDataFolderConnection;
                var dc = new Interop.tsGoldDataConnection.DataConnectionClass();
                dc.Connect(dbInfo.Database);
                m_suiteManager.DataConnection = dc;
                m_suiteManager.DeveloperID = "YOUR_DEVELOPER_ID";
                m_suiteManager.InitializeSecurity();
                m_objFactory = m_suiteManager;
                m_factoryManager = m_suiteManager.FactoryManager;
                m_conn = (AccountingConnectionInfo)dbInfo;
                m_fs = new FormattingService();

                // The later resource, resolver-requirement and control interfaces are all casts of
                // this same object.
                m_dfManager = (Interop.tsDataFileManager.IDataFileManager)m_objFactory.CreateObject("Solvinor.tsDataFileManager.DataFileManager");

                m_dfmResources = (Interop.tsDataFileManager.IDataFileManagerResources2)m_dfManager;
                PervasiveFileOpener pfo = new PervasiveFileOpener(true);

                // A resource is registered only if the manager lacks one with these keys;
                // MASTER.JCM must already exist, and a failed open throws before anything is
                // registered.
                if (m_dfmResources.FindDataFileResource("JCM", (short)1, (short)410) == null)
                {
                    pfo.OpenDataFile("MASTER.JCM", false);
                    if (pfo.GetStatus != PervasiveFileOpenerStatus.Success)
                    {
                        throw new EntityPostingException(pfo.GetError);
                    }
                    CreateDataFileResource("JCM", 1, 410, pfo.GetFileNumber);
                }
                if (m_dfmResources.FindDataFileResource("JCT", (short)1, (short)430) == null)
                {
                    // Unlike the master file, the transaction file is created when it does not
                    // exist.
                    pfo.OpenOrCreateDataFile("NEW.JCT", false, (short)1);
                    if (pfo.GetStatus != PervasiveFileOpenerStatus.Success)
                    {
                        throw new EntityPostingException(pfo.GetError);
                    }
                    CreateDataFileResource("JCT", 1, 430, pfo.GetFileNumber);
                }

                m_requireResolver = (Interop.tsDataFileManager.IRequireDataFileResolver)m_dfManager;
                m_dfResolver = (Interop.tsDataFileManager.IDataFileResolver)m_objFactory.CreateObject("Solvinor.tsDataFileResolver.DataFileResolver");
                m_dfrInitializer = (Interop.tsDataFileResolver.IDataFileResolverInitializer)m_objFactory.CreateObject("Solvinor.tsDataFileResolver.DataFileResolverInitializer");
                m_dfrInitializer.DataFileResolver = m_dfResolver;

                m_dfmInitializer = (Interop.tsDataFileManager.IDataFileManagerInitializer)m_objFactory.CreateObject("Solvinor.tsDataFileManager.DataFileManagerInitializer");
                m_objDataFileManager = (Interop.tsDataFileManager.DataFileManager)m_dfManager;
                m_dfmInitializer.DataFileManager = m_objDataFileManager;

                m_dfrObjectInitializer = (Interop.tsFactoryManager.IObjectInitializer)m_dfrInitializer;
                m_dfmObjectInitializer = (Interop.tsFactoryManager.IObjectInitializer)m_dfmInitializer;
                m_factoryManager.AddInitializer("Solvinor.tsDataFileResolver.DataFileResolverInitializer", m_dfrObjectInitializer);
                m_factoryManager.AddInitializer("Solvinor.tsDataFileManager.DataFileManagerInitializer", m_dfmObjectInitializer);

                // The resolver is attached to the data file manager before the data files are
                // opened below.
                m_requireResolver.SetDataFileResolver(m_dfResolver);
                m_dfmControl = (Interop.tsDataFileManager.IDataFileManagerControl2)m_dfmResources;
                m_dfmControl.OpenDataFilesWithNoAutoUpgradeOption((short)3400, true);
            }
            if (m_transManager == null)
            {
                // This relies on m_objFactory from the first stage, which must have completed on
                // this call or an earlier one.
                m_transManager = (Interop.TSTRANSMGRINTERFACESLib.ITransactionManager)m_objFactory.CreateObject("Solvinor.JobCost.JCTransactionManager");
                m_transManager.ReserveResources();

                // Generate a unique batch id and open a JC batch.
                m_batchNumber = GetNextJCBatchNumber();
                m_transManager.OpenBatch(StringResource.SCAApplicationAbbreviation, m_batchNumber, StringResource.SCAProductionUnitsTaskName);
            }
        }
    }
}
