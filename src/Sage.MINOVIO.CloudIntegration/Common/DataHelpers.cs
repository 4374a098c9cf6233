/*
 * Static helpers for security checks and batch bookkeeping. The security-role queries read from
 * the core connection, while the last-batch queries read and write the company data folder through
 * the payroll or job cost command providers. The role and activity query helpers let exceptions
 * propagate. The batch helpers instead catch, log and report failure through a bool. Every query
 * gets its own WorkingSet, which is disposed in a finally block.
 */
using System.Data;

using Sage.AOF;
using Sage.Data.AOF;
using Sage.Data.CRE;
using Sage.MINOVIO.CloudIntegration.Data;
using System;
using System.IO;
using Sage.Logging;

namespace Sage.MINOVIO.CloudIntegration.Common
{
    public static class DataHelpers
    {

        /// <summary>
        /// Returns the security role activity rows as one table; the caller filters them with
        /// IsValidDataFolder and IsSecurityRoleActivityAccessible.
        /// </summary>
        public static DataTable GetSecurityRoleActivitiesForCompany()
        {
            DataTable dt = null;
            DataAccessor da = new DataAccessor(CRESessionFactory.GetCRESession().CoreConnection);
            CoreCommandProvider command = new CoreCommandProvider();
            WorkingSet ws = new WorkingSet();

            try
            {
                dt = da.GetDataTable(command.Command("GetSecurityRoleActivitiesForCompany"), ws);
            }
            finally
            {
                // The finally block disposes the WorkingSet even when the query throws, and the
                // exception still reaches the caller.
                ws.Dispose();
            }

            return dt;
        }

        public static DataTable GetRolesForSecurityUser(string username)
        {
            DataTable dt = null;
            DataAccessor da = new DataAccessor(CRESessionFactory.GetCRESession().CoreConnection);
            CoreCommandProvider command = new CoreCommandProvider();
            WorkingSet ws = new WorkingSet();

            // The user name has to be in the WorkingSet before the command runs, because the
            // command text refers to @SecurityUserName.
            ws.AddValue("@SecurityUserName", username);

            try
            {
                dt = da.GetDataTable(command.Command("GetRolesForSecurityUser [!String:SecurityUserName:Default:@SecurityUserName]"), ws);
            }
            finally
            {
                ws.Dispose();
            }

            return dt;
        }

        /// <summary>
        /// Reads the folder name from SRSALV1 and the path from SRSALV2. The row is valid only if
        /// both are non-empty and the directory exists on disk.
        /// </summary>
        public static bool IsValidDataFolder(DataRow drSecurityRoleActivity, out string strDataFolderName, out string strDataFolderPath)
        {
            bool validFolder = false;
            strDataFolderName = drSecurityRoleActivity.Field<string>("SRSALV1");
            strDataFolderPath = drSecurityRoleActivity.Field<string>("SRSALV2");

            validFolder = !string.IsNullOrEmpty(strDataFolderName) && !string.IsNullOrEmpty(strDataFolderPath) &&
                           Directory.Exists(strDataFolderPath);

            // On failure both outputs are reset to empty strings, so a caller never receives a
            // name without a usable path.
            if (!validFolder)
            {
                strDataFolderName = string.Empty;
                strDataFolderPath = string.Empty;
            }

            return validFolder;
        }

        /// <summary>
        /// Decides whether the user may use one role activity. With security off, everyone has
        /// access. With security on, an app admin always has access; anyone else needs a row in
        /// dtRolesForUser whose SRRLID equals the activity's SRSARID.
        /// </summary>
        public static bool IsSecurityRoleActivityAccessible(DataTable dtRolesForUser, DataRow drSecurityRoleActivity, 
            bool appAdmin)
        {
            bool hasAccess = false;

            if (CloudUtility.IsSecurityEnabled())
            {
                if (appAdmin)
                {
                    hasAccess = true;
                }
                else
                {
                    string strSecurityRoleActivityRoleId = drSecurityRoleActivity.Field<string>("SRSARID");
                    DataRow[] userRoleActivityRows =
                        dtRolesForUser.Select("SRRLID = '" + (strSecurityRoleActivityRoleId ?? string.Empty).Replace("'", "''") + "'");
                    hasAccess = userRoleActivityRows != null && userRoleActivityRows.Length > 0;
                }
            }
            else
            {
                hasAccess = true;
            }

            return hasAccess;
        }

        /// <summary>
        /// Same shape as GetRolesForSecurityUser but runs the visible-roles query.
        /// </summary>
        public static DataTable GetVisibleRolesForSecurityUser(string username)
        {
            DataTable dt = null;
            DataAccessor da = new DataAccessor(CRESessionFactory.GetCRESession().CoreConnection);
            CoreCommandProvider command = new CoreCommandProvider();
            WorkingSet ws = new WorkingSet();

            ws.AddValue("@SecurityUserName", username);

            try
            {
                dt = da.GetDataTable(command.Command("GetVisibleRolesForSecurityUser [!String:SecurityUserName:Default:@SecurityUserName]"), ws);
            }
            finally
            {
                ws.Dispose();
            }

            return dt;
        }

        /// <summary>
        /// Linear scan that stops at the first row whose SecurityActivityId text matches exactly,
        /// case-sensitively; a null table gives false.
        /// </summary>
        public static bool ActivityFound(DataTable dtActivities, string securityActivityId)
        {
            bool activityFound = false;

            if (dtActivities != null && dtActivities.Rows != null)
            {
                foreach (DataRow dr in dtActivities.Rows)
                {
                    if (dr["SecurityActivityId"].ToString().Equals(securityActivityId))
                    {
                        activityFound = true;
                        break;
                    }
                }
            }

            return activityFound;
        }

        #region last batch helpers

        /// <summary>
        /// Reads LASTBAT from the first row of the payroll last-batch query. It returns false only
        /// when an exception was logged, and batchId stays empty when there are no rows or the call
        /// fails.
        /// </summary>
        public static bool GetLastPRBatchId(out string batchId)
        {
            bool success = true;
            batchId = string.Empty;
            DataTable dt = null;

            try
            {
                DataAccessor da = new DataAccessor(CRESessionFactory.GetCRESession().CompanyDataFolderConnection);
                CommandProviderBase command = new PRCommandProvider();
                WorkingSet ws = new WorkingSet();

                try
                {
                    dt = da.GetDataTable(command.Command("spLastPRBatch"), ws);
                }
                finally
                {
                    ws.Dispose();
                }

                // If there are no rows, batchId stays the empty string set above and the method
                // still reports success.
                if (dt.Rows.Count > 0)
                {
                    batchId = dt.Rows[0]["LASTBAT"].ToString();
                }
            }
            catch (Exception ex)
            {
                LogHelper.CreateEntry(Common.StringResource.SCATimeEntry, "Error getting last PR batch", ex);
                success = false;
            }

            return success;

        }

        /// <summary>
        /// Stores batchId as the payroll last batch through the update command; errors are logged
        /// and reported as false instead of being thrown.
        /// </summary>
        public static bool SetLastPRBatchId(string batchId)
        {
            bool success = true;

            try
            {
                DataAccessor da = new DataAccessor(CRESessionFactory.GetCRESession().CompanyDataFolderConnection);
                CommandProviderBase command = new PRCommandProvider();
                WorkingSet ws = new WorkingSet();
                ws.AddValue("@LASTBAT", batchId);

                try
                {
                    da.ExecuteNonQueryCommand(command.Command("spLastPRBatch_UPDATE [!String:@LASTBAT]"), ws);
                }
                finally
                {
                    ws.Dispose();
                }

            }
            catch (Exception ex)
            {
                LogHelper.CreateEntry(Common.StringResource.SCATimeEntry, "Error setting last PR batch", ex);
                success = false;
            }

            return success;
        }

        /// <summary>
        /// Job cost counterpart of GetLastPRBatchId, using JCCommandProvider and a different
        /// procedure name.
        /// </summary>
        public static bool GetLastJCBatchId(out string batchId)
        {
            bool success = true;
            batchId = string.Empty;
            DataTable dt = null;

            try
            {
                DataAccessor da = new DataAccessor(CRESessionFactory.GetCRESession().CompanyDataFolderConnection);
                CommandProviderBase command = new JCCommandProvider();
                WorkingSet ws = new WorkingSet();

                try
                {
                    dt = da.GetDataTable(command.Command("spLastBatch"), ws);
                }
                finally
                {
                    ws.Dispose();
                }

                if (dt.Rows.Count > 0)
                {
                    batchId = dt.Rows[0]["LASTBAT"].ToString();
                }
            }
            catch (Exception ex)
            {
                LogHelper.CreateEntry(Common.StringResource.SCATimeEntry, "Error getting last JC batch", ex);
                success = false;
            }

            return success;

        }

        /// <summary>
        /// Job cost counterpart of SetLastPRBatchId.
        /// </summary>
        public static bool SetLastJCBatchId(string batchId)
        {
            bool success = true;

            try
            {
                DataAccessor da = new DataAccessor(CRESessionFactory.GetCRESession().CompanyDataFolderConnection);
                CommandProviderBase command = new JCCommandProvider();
                WorkingSet ws = new WorkingSet();
                ws.AddValue("@LASTBAT", batchId);

                try
                {
                    da.ExecuteNonQueryCommand(command.Command("spLastBatch_UPDATE [!String:@LASTBAT]"), ws);
                }
                finally
                {
                    ws.Dispose();
                }

            }
            catch (Exception ex)
            {
                LogHelper.CreateEntry(Common.StringResource.SCATimeEntry, "Error setting last JC batch", ex);
                success = false;
            }

            return success;

        }

        #endregion
    }
}
