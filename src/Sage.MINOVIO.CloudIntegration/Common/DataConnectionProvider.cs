/*
 * Opens a session for one user and, when a data folder path is given, for one company's data
 * folder, checking credentials and access along the way. EstablishConnection chooses the route. A
 * null or empty path stops after the core session and the credential check. Any other path runs
 * the same check, then confirms the folder exists and that the user may use it, opens a
 * DataFolder, publishes company information and opens the native data connection. Credentials are
 * stored at construction and turned into plain text each time they are passed on. Dispose closes
 * the folder, ends the native connection and removes the session value from the working set,
 * running only once.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security;
using Sage.AOF;
using Sage.Data.AOF;
using Sage.Data.CRE;
using Sage.IO;
using Sage.Business.AOF;
using Sage.Business.Security;

namespace Sage.MINOVIO.CloudIntegration.Common
{
    /// <summary>
    /// Create an instance, call EstablishConnection, and call Dispose when finished, because the
    /// native connection is ended only in Dispose(bool).
    /// </summary>
    public class DataConnectionProvider : IDisposable
    {
        #region NativeMethods
        /// <summary>
        /// Carries a StringResource message and an optional inner exception; since the type is
        /// private, callers can only catch it as Exception.
        /// </summary>
        private class DataConnectionProviderException : Exception
        {
            public DataConnectionProviderException(string message)
                : base(message)
            {
            }

            public DataConnectionProviderException(string message, Exception innerException)
                : base(message, innerException)
            { }
        }

        /// <summary>
        /// Native entry points in the helper library; each returns a one-byte boolean, marshaled as
        /// I1 so any nonzero byte reads as true.
        /// </summary>
        [DllImport(tsReportMenuAccessorDllName, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool EstablishDataConnection(string dataFolderPath, string username, string password);

        [DllImport(tsReportMenuAccessorDllName, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool LoginOperator(string username, string password);

        [DllImport(tsReportMenuAccessorDllName, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool LogoutOperator();

        /// <summary>
        /// TerminateDataConnection is called from Dispose(bool) on both the explicit and the
        /// finalizer path.
        /// </summary>
        [DllImport(tsReportMenuAccessorDllName, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool TerminateDataConnection();

        #endregion

        private const string tsReportMenuAccessorDllName = "tsReportMenuAccessor.dll";

        private string _username;
        /// <summary>
        /// Kept as a SecureString and converted with CloudUtility.ToUnencryptedString each time a
        /// plain-text password is needed.
        /// </summary>
        private SecureString _password;
        private string _dataFolderPath;
        /// <summary>
        /// Set at the end of Dispose(bool) so the cleanup, including the native terminate call,
        /// runs only once even if both Dispose and the finalizer reach it.
        /// </summary>
        private bool _alreadyDisposed;
        /// <summary>
        /// Created by the first accounting connection and reused by later calls, then closed and
        /// cleared in Dispose.
        /// </summary>
        private Sage.Data.CRE.Transactional.DataFolder _dataFolder;

        /// <summary>
        /// Initializes a new instance of the <see cref="DataConnectionProvider"/> class.
        /// </summary>
        /// <param name="username">The username.</param>
        /// <param name="password">The password.</param>
        /// <param name="dataFolderPath">The data folder path. An empty string means the core</param>
        public DataConnectionProvider(string username, SecureString password, string dataFolderPath)
        {
            // Only stores the values; nothing is checked or opened until EstablishConnection is
            // called.
            _username = username;
            _password = password;
            _dataFolderPath = dataFolderPath;
        }

        /// <summary>
        /// Finalizes an instance of the <see cref="DataConnectionProvider"/> class.
        /// </summary>
        ~DataConnectionProvider()
        {
            // Passes false, so the folder and working set are not touched; only the native
            // connection is ended.
            Dispose(false);
        }

        /// <summary>
        /// Establishes the connection.
        /// </summary>
        public void EstablishConnection()
        {
            // Both null and empty select the core route; for example, "" gives a core session
            // only, while a folder path adds the folder checks and the folder opening.
            if (string.IsNullOrEmpty(_dataFolderPath))
            {
                EstablishCoreConnection();
            }
            else
            {
                EstablishAccountingConnection();
            }
        }

        /// <summary>
        /// Sets the record level security flag.
        /// </summary>
        /// <param name="useRLS"></param>
        public static void SetRecordLevelSecurityFlag(bool useRLS)
        {
            // Static, so it acts on whichever session CRESessionFactory returns, not on this
            // instance. It sets the "rls" flag on that session's company data folder connection,
            // cast to ConnectionInfo.
            CRESession session = CRESessionFactory.GetCRESession();
            ConnectionInfo co = (ConnectionInfo)session.CompanyDataFolderConnection;
            co.SetFlag("rls", useRLS);
        }

        #region Private Methods
        /// <summary>
        /// Establishes the core connection.
        /// </summary>
        private void EstablishCoreConnection()
        {
            bool isValidated = false;

            CRESession session = CRESessionFactory.GetCRESession();
            // The user name and password go onto the session before
            // ConnectionProvider.EstablishCoreConnection receives it.
            session.UserName = _username;
            session.Password = CloudUtility.ToUnencryptedString(_password);
            ConnectionProvider.EstablishCoreConnection(session);
            
            // Credentials are checked only when security is enabled; otherwise the method throws
            // SecurityNotEnabledError, after the core connection has already been made.
            if (CloudUtility.IsSecurityEnabled())
            {
                // An empty user name fails before any native call or validation.
                if (string.IsNullOrEmpty(_username))
                {
                    throw new DataConnectionProviderException(StringResource.UsernamePasswordError);
                }              
                // The operator is logged out before validation. A false return or any exception
                // from that native call ends here with LoginOrDataFolderAccessError.
                try
                {
                    // ensure we are logged out before checking for access
                    isValidated = LogoutOperator();
                }
                catch (Exception)
                {
                    isValidated = false;
                }
                
                if (!isValidated)
                {
                    throw new DataConnectionProviderException(string.Format(StringResource.LoginOrDataFolderAccessError, _dataFolderPath));
                }

                UserServices.UserError validationErrorCode;
                UserServices userServices = null;
                // Any exception while building UserServices or validating becomes
                // SecurityComponentError, with the original as inner exception. Because that catch
                // always throws, validationErrorCode is always assigned when it is read below.
                try
                {
                    userServices = new UserServices();
                    userServices.EntityService = EntityServiceFactory.Create(session);
                    userServices.UserIdentifier = _username;
                    userServices.ClearTextPassword = _password;
                    isValidated = userServices.ValidateCredentials(UserServices.AuthenticationIdentifier.RuntimeAuthentication);
                    validationErrorCode = userServices.GetLastAuthenticationError();
                }
                catch (Exception ex)
                {
                    throw new DataConnectionProviderException(StringResource.SecurityComponentError, ex);
                }

                // Maps the last authentication error to a message: disabled, expired and locked
                // accounts get messages naming the user, and any other code gets the generic
                // UsernamePasswordError.
                if (!isValidated)
                {
                    if (validationErrorCode == UserServices.UserError.AccountDisabled)
                    {
                        throw new DataConnectionProviderException(string.Format(StringResource.AccountDisabled, _username));
                    }
                    else if (validationErrorCode == UserServices.UserError.PasswordExpired)
                    {
                        throw new DataConnectionProviderException(string.Format(StringResource.PasswordExpired, _username));
                    }
                    else if (validationErrorCode == UserServices.UserError.AccountLocked)
                    {
                        throw new DataConnectionProviderException(string.Format(StringResource.AccountLocked, _username));
                    }
                    else
                    {
                        throw new DataConnectionProviderException(StringResource.UsernamePasswordError);
                    }
                }
            }
            else
            {
                throw new DataConnectionProviderException(StringResource.SecurityNotEnabledError);
            }
        }

        /// <summary>
        /// Establishes the accounting connection.
        /// </summary>
        private void EstablishAccountingConnection()
        {
            try
            {
                // Steps run in order (credentials, folder existence, access, opening), and each
                // failure throws before the later steps run. For example, a missing folder is
                // reported only after login has succeeded.
                EstablishCoreConnection();

                if (!System.IO.Directory.Exists(_dataFolderPath))
                {
                    throw new DataConnectionProviderException(string.Format(StringResource.PathForCompanyError, _dataFolderPath));
                }

                // Access is checked only after the folder is known to exist.
                if (UserHasAccessToDataFolder())
                {

                    try
                    {
                        // Reuses an already opened folder, so calling EstablishConnection again
                        // does not open a second one.
                        if (_dataFolder == null)
                        {
                            _dataFolder = new Sage.Data.CRE.Transactional.DataFolder(_dataFolderPath, Sage.Data.CRE.Transactional.CursorMode.Optimistic, _username, CloudUtility.ToUnencryptedString(_password));
                        }

                        // Company information is published with an empty first argument, the
                        // folder path and the plain-text credentials, before the native connection
                        // is opened.
                        Sage.ApplicationServices.UI.PublishCompanyInformation pubCompany = new Sage.ApplicationServices.UI.PublishCompanyInformation();
                        pubCompany.PublishCompany("", _dataFolderPath, _username, CloudUtility.ToUnencryptedString(_password));

                    // eStablish Data Connection
                        if (!EstablishDataConnection(_dataFolderPath, _username, CloudUtility.ToUnencryptedString(_password)))
                        {
                            // A false return from the native call becomes
                            // LoginOrDataFolderAccessError naming the folder path.
                            throw new DataConnectionProviderException(string.Format(StringResource.LoginOrDataFolderAccessError, _dataFolderPath));
                        }
                    }
                    catch(Exception)
                    {
                        
                        // The bare throw passes the exception on with its original stack trace.
                        throw;
                    }
                }
                else
                {
                    throw new DataConnectionProviderException(string.Format(StringResource.DataFolderAccessError, _username, _dataFolderPath));
                }
            }
            catch (Exception)
            {
                
                // Rethrows every exception from the steps above unchanged, including the
                // DataConnectionProviderException messages.
                throw;
            }
        }

        /// <summary>
        /// Returns true if the current user has access to the selected data folder
        /// </summary>
        /// <returns></returns>
        private bool UserHasAccessToDataFolder()
        {
            // Stays false unless the user is an administrator or a listed folder matches the path.
            bool userHasAccessToDataFolder = false;

            DataConnectionVerifier verifier = new DataConnectionVerifier();
            // Administrators are granted access without listing folders.
            bool hasAdministratorAccess = verifier.ValidApplicationAdministrator(_username).IsValid;

            // An administrator has access to all data folders
            // so no need to do the following

            if (hasAdministratorAccess)
            {
                userHasAccessToDataFolder = true;
            }
            else
            {
                // hasAdministratorAccess is always false on this branch.
                DataFolderListProvider c_dataFolderListProvider = new DataFolderListProvider(_username, _password, hasAdministratorAccess);
                Sage.CRE.CloudConnector.Integration.Interfaces.DataContracts.Connection[] dataFolders = c_dataFolderListProvider.GetDataFolderList();

                // A null or empty folder list leaves the result false, which denies access.
                if (dataFolders != null && dataFolders.Length > 0)
                {
                    foreach (Sage.CRE.CloudConnector.Integration.Interfaces.DataContracts.Connection dataFolder in dataFolders)
                    {
                        // The path gets PathUtils.AddTrailingSeparator before comparison. The
                        // comparison ignores letter case under the current culture, so the first
                        // listed entry that matches apart from case grants access and ends the
                        // search.
                        string fullPathWithSeparater = _dataFolderPath;
                        PathUtils.AddTrailingSeparator(ref fullPathWithSeparater);

                        if (dataFolder.ConnectionInformation.Equals(fullPathWithSeparater, StringComparison.CurrentCultureIgnoreCase))
                        {
                            userHasAccessToDataFolder = true;
                            break;
                        }
                    }
                }
            }
            return userHasAccessToDataFolder;
        }

        /// <summary>
        /// Disposes of the resources (other than memory) used by
        ///     the DataConnectionProvider class.
        /// </summary>
        /// <param name="isDisposing">
        /// True to release all resources; otherwise, False.
        /// </param>
        protected virtual void Dispose(bool isDisposing)
        {
            //Make sure only executed once
            if (_alreadyDisposed)
            {
                return;
            }

            if (isDisposing)
            {
                // The folder is closed only on explicit dispose, because a finalizer must not
                // touch other managed objects.
                if (_dataFolder != null)
                {
                    _dataFolder.Close();
                    _dataFolder = null;
                }
            }

            // Runs on both paths, even if EstablishConnection never ran or failed part way.
            TerminateDataConnection();

            if (isDisposing)
            {
                //All our data is stored in session.
                //So remove it.
                WorkingSet workingSet = new WorkingSet();
                // Removes the value stored under Constants.Session for any thread; this happens
                // only on explicit dispose.
                if (workingSet.Contains(Sage.AOF.Constants.Session, WorkingSetScope.AnyThread))
                {
                    workingSet.RemoveValue(Sage.AOF.Constants.Session, WorkingSetScope.AnyThread);
                }
                workingSet.Dispose();
            }

            _alreadyDisposed = true;

        }
        #endregion
        #region IDisposable Members

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or 
        /// resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            // Suppressing finalization after cleanup keeps the finalizer from repeating it.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
