using System.Runtime.InteropServices;

namespace Sage.Data.CRE
{
    /// <summary>
    /// Sets the connection information for the accounting, system, estimating
    /// and SM data.
    /// </summary>
    [Guid("3F5AE0CE-C309-4927-9252-547C2C169ED7")]
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [AutomationProxy(true)]
    public interface ISetConnectionInfo
    {
        /// <summary>
        /// Sets the accounting connection information.
        /// </summary>
        /// <param name="dataFolderPath">Path of the accounting data folder.</param>
        /// <param name="userId">User id.</param>
        /// <param name="password">Password.</param>
        /// <param name="passwordEncoded">True if the password is encoded.</param>
        void SetAccountingInfo(string dataFolderPath, string userId, string password, bool passwordEncoded);

        /// <summary>
        /// Sets the system connection information.
        /// </summary>
        /// <param name="userId">User id.</param>
        /// <param name="password">Password.</param>
        /// <param name="passwordEncoded">True if the password is encoded.</param>
        void SetSystemInfo(string userId, string password, bool passwordEncoded);

        /// <summary>
        /// Sets the estimating estimate connection information.
        /// </summary>
        /// <param name="estimatePath">Path of the estimate.</param>
        /// <param name="password">Password.</param>
        /// <param name="passwordEncoded">True if the password is encoded.</param>
        void SetEstimatingEstimateInfo(string estimatePath, string password, bool passwordEncoded);

        /// <summary>
        /// Sets the estimating database connection information.
        /// </summary>
        /// <param name="dataPath">Path of the estimating database.</param>
        /// <param name="password">Password.</param>
        /// <param name="passwordEncoded">True if the password is encoded.</param>
        void SetEstimatingDatabaseInfo(string dataPath, string password, bool passwordEncoded);

        /// <summary>
        /// Sets the SM connection information.
        /// </summary>
        /// <param name="serverName">Server name.</param>
        /// <param name="serverDSN">Server DSN.</param>
        void SetSMConnectionInfo(string serverName, string serverDSN);
    }
}
