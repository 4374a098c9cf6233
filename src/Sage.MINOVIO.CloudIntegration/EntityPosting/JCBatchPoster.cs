using System;
using Interop.tsGoldSuiteManager;
using Interop.tsObjectFactory;
using Interop.tsDataConnection;

namespace Sage.MINOVIO.CloudIntegration.EntityPosting
{

    /// <summary>
    /// Represents the Posting object for the JCCOM Business Library Posting
    /// </summary>
    public class JCBatchPoster
    {
        #region Private Data
        //Developer GUID supplied from Solvinor 
        private const string SOLVINOR_DEV_ID =
            "<DEVELOPER-ID>";

        private const string JCCOM_BUS_LAYER_LIB_KEY =
        "<JCCOM-LIBRARY-KEY>";

        private string _currentJCTFileName = string.Empty;
        private string _newJCTFileName = string.Empty;
        private bool _bPostSucceeded = true;
        #endregion

        #region Constructors
        /// <summary>
        /// Creates a new JCBatchPoster.
        /// </summary>
        public JCBatchPoster()
        {
        }
        #endregion

        #region Public Members

        /// <summary>
        /// The file name of the current JCT file to use when posting.
        /// Not used with Pervasive databases.  
        /// </summary>
        public string CurrentJCTFileName
        {
            get { return _currentJCTFileName; }
            set { _currentJCTFileName = value; }

        }

        /// <summary>
        /// The file name of the new JCT file to use when posting.
        /// Not used with Pervasive databases.  
        /// </summary>
        public string NewJCTFileName
        {
            get { return _newJCTFileName; }
            set { _newJCTFileName = value; }

        }

        /// <summary>
        /// Property returning result of Posting
        /// </summary>
        public bool PostSucceeded
        {
            get
            {
                return _bPostSucceeded;
            }
        }

        /// <summary>
        /// Public methods to handle posting of batch. 
        /// </summary>
        /// <param name="acctConnInfo"></param>
        /// <param name="batchNumber"></param>
        internal void PostBatch(Sage.Data.CRE.AccountingConnectionInfo acctConnInfo, string batchNumber)
        {
            //Create Connection
            if (acctConnInfo == null || string.IsNullOrEmpty(batchNumber))
                return;

            // Most everything gets created via the suite manager.
            IGoldSuiteManager suiteManager = new SuiteManagerClass();
            IObjectFactory objFactory = (IObjectFactory)suiteManager.FactoryManager;

            objFactory.DeveloperID = SOLVINOR_DEV_ID;

            Type pdcIds = typeof(Interop.tsGoldDataConnection.DataConnectionClass);
            Guid gPDC = pdcIds.GUID;
            Type dcIds = typeof(Interop.tsDataConnection.IDataConnection);
            Guid gIDC = dcIds.GUID;

            IDataConnection dataConn =
                (IDataConnection)objFactory.CreateObjectEx(
                gPDC, gIDC);

            dataConn.Connect(((Sage.Data.CRE.CREPervasiveConnectionInfo)acctConnInfo).Database);


            // Assign our properties
            suiteManager.DataConnection = dataConn;
            suiteManager.InitializeSecurity();

            IConnectionActivate activatableConnection =
                (IConnectionActivate)dataConn;
            activatableConnection.Activate();
            try
            {
                objFactory.SetLibraryKey("JCCOMBusinessLayer", JCCOM_BUS_LAYER_LIB_KEY);
                Type jccomBusFromDesktopIds =
                    typeof(Interop.JCCOMBusinessLayer.JCPostFromDesktopClass);
                Type jccomPostFromDesktopIds =
                    typeof(Interop.JCCOMBusinessLayer.IJCPostFromDesktop);
                Object postFromDesktopObject =
                    objFactory.CreateObjectEx(jccomBusFromDesktopIds.GUID,
                    jccomPostFromDesktopIds.GUID);
                Interop.JCCOMBusinessLayer.IJCPostFromDesktop postFromDesktop =
                    (Interop.JCCOMBusinessLayer.IJCPostFromDesktop)postFromDesktopObject;

                _PostOneBatch(postFromDesktop, batchNumber);
            }
            finally
            {
                //Disconnect from DB
                activatableConnection.Deactivate();
            }
        }

        /// <summary>
        /// Private method to post a single batch.
        /// </summary>
        /// <param name="postFromDesktop"></param>
        /// <param name="batchId"></param>
        private void _PostOneBatch(Interop.JCCOMBusinessLayer.IJCPostFromDesktop postFromDesktop, string batchId)
        {
            _bPostSucceeded = true;

            string appAbbr = StringResource.SCAApplicationAbbreviation;
            string batchIDToUpdate = batchId;
            short batchTypeToUpdate = 1;

            postFromDesktop.Post(appAbbr, batchIDToUpdate,
                batchTypeToUpdate, this._currentJCTFileName, this._newJCTFileName);

            _bPostSucceeded = postFromDesktop.PostSucceeded;
        }
        #endregion

    }
}
