/*
 * Builds the list of reports a user may run under role-based security, and checks an application
 * and task pair against that list. GetReportsForSecurityUser_WithoutDuplicates takes the roles
 * visible to the user and calls GetReportsForSecurityRole for each one. It folds the rows into a
 * table shaped by GetReportsForSecurityRole_SchemaOnly, sending repeated SecurityActivityIds to a
 * second table, and writes a readable text with XML. IsReportAccessibleToUser then scans that
 * table. When security is disabled, the lookup returns null and the check grants every report.
 */
using System;

namespace Sage.MINOVIO.ReportAccessor
{
    /// <summary>
    /// public enumeration to distinguish different reports.
    /// </summary>
    public enum ReportTypeEnum : int
    {
        /// <summary>
        /// UndefinedType is set to 9999 so that it stays apart from the 0-based report type values
        /// below.
        /// </summary>
        UndefinedType = 9999,
        Solvinor = 0,
        Special = 1,
        Crystal = 2
    };

    /// <summary>
    /// Report Data Helpers
    /// </summary>
    public static class ReportDataHelpers
    {
        /// <summary>
        /// Return a datatable of reports available to specified sec role
        /// </summary>
        /// <param name="roleID"></param>
        /// <returns></returns>
        public static System.Data.DataTable GetReportsForSecurityRole(string roleID)
        {
            System.Data.DataTable dt = null;

            Sage.Data.AOF.DataAccessor dta = new Sage.Data.AOF.DataAccessor(Sage.Data.CRE.CRESessionFactory.GetCRESession().CoreConnection);

            Sage.MINOVIO.CloudIntegration.Data.CoreCommandProvider cp = new Sage.MINOVIO.CloudIntegration.Data.CoreCommandProvider();

            Sage.AOF.WorkingSet ws = new Sage.AOF.WorkingSet();

            try
            {
                // The key must match the @SecurityRoleId token in the command text on the next
                // line, or the parameter is not bound.
                ws.AddValue("@SecurityRoleId", roleID);

                dt = dta.GetDataTable(cp.Command("GetReportsForSecurityRole [!String:SecurityRoleId:Default:@SecurityRoleId]"), ws);
            }
            finally
            {
                // Disposing in finally releases the working set even when the query throws; the
                // exception still reaches the caller.
                ws.Dispose();
            }

            return dt;
        }


        /// <summary>
        /// Return the schema of the security role reports datatable
        /// </summary>
        /// <returns></returns>
        public static System.Data.DataTable GetReportsForSecurityRole_SchemaOnly()
        {
            System.Data.DataTable dt = null;

            Sage.Data.AOF.DataAccessor dta = new Sage.Data.AOF.DataAccessor(Sage.Data.CRE.CRESessionFactory.GetCRESession().CoreConnection);

            Sage.MINOVIO.CloudIntegration.Data.CoreCommandProvider cp = new Sage.MINOVIO.CloudIntegration.Data.CoreCommandProvider();

            // Returns no report rows, only the columns, which serve as the starting shape for both
            // the merged and the duplicate tables in GetReportsForSecurityUser_WithoutDuplicates.
            dt = dta.GetDataTable(cp.Command("GetReportsForSecurityRole_SchemaOnly"));

            return dt;
        }



        /// <summary>
        /// Return a datatable of reports available to user
        /// </summary>
        /// <param name="username"></param>
        /// <param name="strXML"></param>
        /// <returns></returns>
        public static System.Data.DataTable GetReportsForSecurityUser_WithoutDuplicates(string username, out string strXML)
        {
            System.Data.DataTable dtReports = null;
            
            string strMsg = string.Empty;
            string strDups = string.Empty;
            string strAppsTasksToSeach = string.Empty;

            // With security off, strXML is set to an empty string and null is returned, and
            // IsReportAccessibleToUser then allows every report.
            if (!Sage.MINOVIO.CloudIntegration.Common.CloudUtility.IsSecurityEnabled())
            {
                strXML = strMsg;
                return null;
            }

            //
            // 1) Get list of roles available to user
            //
            System.Data.DataTable dtRoles = Sage.MINOVIO.CloudIntegration.Common.DataHelpers.GetVisibleRolesForSecurityUser(username);

            // If no roles come back, the method returns null with an empty strXML, as in the
            // disabled case.
            if (dtRoles != null && dtRoles.Rows != null)
            {
                dtReports = ReportDataHelpers.GetReportsForSecurityRole_SchemaOnly();
                // A second empty copy of the same schema collects rows whose SecurityActivityId
                // was already taken, so they can be reported but not returned.
                System.Data.DataTable dtDuplicates = ReportDataHelpers.GetReportsForSecurityRole_SchemaOnly();



                //
                // 2) Now get list of reports available for each role...
                //
                foreach (System.Data.DataRow drRole in dtRoles.Rows)
                {
                    string roleID = drRole["SecurityRoleId"].ToString();

                    System.Data.DataTable dtReportsForRole = ReportDataHelpers.GetReportsForSecurityRole(roleID);

                    if (dtReportsForRole != null && dtReportsForRole.Rows != null)
                    {
                        // While the result is still empty, the whole role table is merged in with
                        // its key; rows in that first merged batch are not passed through
                        // ActivityFound. If a role returns no rows, the table stays empty and the
                        // next role takes this branch again.
                        if (dtReports != null && dtReports.Rows != null && dtReports.Rows.Count == 0)
                        {
                            dtReports.Merge(dtReportsForRole, false, System.Data.MissingSchemaAction.AddWithKey);
                        }
                        else if (dtReports.Rows != null)
                        {
                            //
                            // 3) Only add new Report SecurityActivityIds.  Exclude duplicates...
                            //
                            foreach (System.Data.DataRow dr in dtReportsForRole.Rows)
                            {
                                // For later roles, each row is copied only if its
                                // SecurityActivityId is not already present, so the first role to
                                // supply an activity wins.
                                if (!Sage.MINOVIO.CloudIntegration.Common.DataHelpers.ActivityFound(dtReports,
                                    dr["SecurityActivityId"].ToString()))
                                {
                                    System.Data.DataRow drNew = dtReports.NewRow();

                                    foreach (System.Data.DataColumn dc in dtReports.Columns)
                                    {
                                        // Copying by the target table's column names drops any
                                        // extra columns the role table carries.
                                        drNew[dc.ColumnName] = dr[dc.ColumnName];
                                    }

                                    dtReports.Rows.Add(drNew);
                                }
                                else
                                {
                                    System.Data.DataRow drNew = dtDuplicates.NewRow();

                                    foreach (System.Data.DataColumn dc in dtDuplicates.Columns)
                                    {
                                        drNew[dc.ColumnName] = dr[dc.ColumnName];
                                    }

                                    dtDuplicates.Rows.Add(drNew);
                                }
                            }
                        }

                    }
                }

                if (dtReports == null || dtReports.Rows == null 
                    || dtReports.Rows.Count == 0)
                {
                    // An empty result still returns the empty table, not null, along with this
                    // message.
                    strMsg = string.Format(System.Globalization.CultureInfo.CurrentCulture, "Reports for user '{0}' were not found!", username); 
                }
                else
                {
                    // The header count and the XML dump are built before the duplicate and name
                    // sections are appended at the end of this branch.
                    strMsg = string.Format("{0} reports were found. See below...\r\n\r\n", dtReports.Rows.Count);

                    // This relies on the schema-only table belonging to a DataSet; the names are
                    // set before the XML conversion.
                    dtReports.DataSet.DataSetName = "ReportsForCurrentUserDataSet";
                    dtReports.TableName = "ReportsForCurrentUser";



                    strMsg = strMsg + Sage.MINOVIO.CloudIntegration.Common.CloudUtility.ToStringAsXml(dtReports);


                    if (dtReports.Rows.Count > 0)
                    {
                        strAppsTasksToSeach = "\r\n\r\nReport Names follow...\r\n";

                        foreach (System.Data.DataRow dr in dtReports.Rows)
                        {
                            // Application is the first two characters of AlternateActivityId, so a
                            // value such as "ABX1" with Task "Print" and Description "Sales"
                            // yields "Description: Sales, Application:AB, Task,Print". Values
                            // shorter than two characters make Substring throw.
                            strAppsTasksToSeach = strAppsTasksToSeach + string.Format("\r\n{0}: {1}, {2}:{3}, {4},{5}", "Description", dr["Description"].ToString(),
                              "Application", dr["AlternateActivityId"].ToString().Substring(0, 2), "Task", dr["Task"].ToString());

                        }
                    }

                    if (dtDuplicates.Rows.Count > 0)
                    {
                        strDups = string.Format("\r\n\r\n{0} duplicate reports were found. See below...\r\n\r\n", dtDuplicates.Rows.Count);

                        dtDuplicates.DataSet.DataSetName = "ReportsForCurrentUserDataSet";
                        // The duplicates are given the same DataSet and table names as the main
                        // list.
                        dtDuplicates.TableName = "ReportsForCurrentUser";

                        strDups = strDups + Sage.MINOVIO.CloudIntegration.Common.CloudUtility.ToStringAsXml(dtDuplicates);

                        strMsg = strMsg + strDups;
                    }

                    // The final text order is the header, the reports XML, then the duplicates
                    // block if there is one, then the name list.
                    strMsg = strMsg + strAppsTasksToSeach;
                }

            }

            strXML = strMsg;

            return dtReports;
        }


        /// <summary>
        /// Validate applAbbr and task are found in security report data
        /// </summary>
        /// <param name="dtReportsForUser"></param>
        /// <param name="applAbbr"></param>
        /// <param name="task"></param>
        /// <returns></returns>
        public static bool IsReportAccessibleToUser(System.Data.DataTable dtReportsForUser, string applAbbr, string task)
        {
            bool bReportEnabled = false;

            // With security off, access is granted whatever table is passed, including null.
            if (!Sage.MINOVIO.CloudIntegration.Common.CloudUtility.IsSecurityEnabled())
            {
                bReportEnabled = true;
            }
            else
            {
                // With security on, a null or empty table leaves the result false.
                if (dtReportsForUser != null
                    && dtReportsForUser.Rows != null && dtReportsForUser.Rows.Count > 0)
                {
                    //
                    //  See if applAbbr/task exists in our dataset.
                    //
                    foreach (System.Data.DataRow dr in dtReportsForUser.Rows)
                    {
                        // The check uses the same two-character prefix rule as the name list,
                        // ignoring case in the current culture: AlternateActivityId "abX1" with
                        // Task "PRINT" matches applAbbr "AB" and task "print". The scan stops at
                        // the first match.
                        if (dr["AlternateActivityId"].ToString().Substring(0, 2).Equals(applAbbr,
                            StringComparison.CurrentCultureIgnoreCase)
                            && dr["Task"].ToString().Equals(task, StringComparison.CurrentCultureIgnoreCase))
                        {
                            bReportEnabled = true;
                            break; //Exit Search
                        }
                    }
                }
            }
            return bReportEnabled;
        }

    }
}
