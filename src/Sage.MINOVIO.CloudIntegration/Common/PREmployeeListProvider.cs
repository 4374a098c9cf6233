/*
 * Supplies payroll employees through the shared ListProviderBase flow by running
 * spEmployeesSummary. Each row's ENAME is split into last, first and suffix parts. Department and
 * pay group ids are swapped for names looked up in tables that are fetched on first use and
 * cached. The rehire and termination dates decide whether the employee is active.
 */
using System;
using System.Data;
using Sage.Data.AOF;
using Sage.AOF;
using System.Diagnostics;
using Sage.CRE.CloudConnector.Integration.Interfaces.DataContracts;
using System.Text.RegularExpressions;
using Sage.MINOVIO.CloudIntegration.Data;

namespace Sage.MINOVIO.CloudIntegration.Common
{
    internal class PREmployeeListProvider : ListProviderBase<Employee>
    {
        /// <summary>
        /// Fetched on the first lookup. While either table is still null, each later lookup
        /// requests it again.
        /// </summary>
        private DataTable _departments;
        private DataTable _payGroups;

        protected override string EntityName { get { return "Employee"; } }
        protected override string EntitiesName { get { return "Employees"; } }
        protected override string DataFileType { get { return PRM.FileType; } }
        protected override string ApplicationName { get { return PRM.Application; } }
        protected override string ApplAbbr { get { return PRM.ApplAbbr; } }
        protected override CommandProviderBase CommandProvider { get { return new PRCommandProvider(); } }
        protected override string StoredProcedureName               { get { return "spEmployeesSummary"; } }

        internal override string GetRowKeyValues(DataRow row)
        {
            string empId = row["EMPID"].ToString();
            return string.Format("{0} {1}", EntityName, empId);
        }

        protected override Employee CreateEntity(DataRow row)
        {
            string employeeName = row["ENAME"].ToString();
            string firstName = string.Empty;
            string lastName = string.Empty;
            string suffix = string.Empty;
            ParseFullNameIntoParts(employeeName, out firstName, out lastName, out suffix);

            // Two fields are passed as empty strings, and active is the inverse of
            // IsEmployeeTerminated.
            Employee employee = new Employee(
                row["EMPID"].ToString()
                , employeeName
                , suffix
                , firstName
                , string.Empty
                , lastName
                , row["ETITLE"].ToString()
                , row["EEMAIL"].ToString()
                , row["EPHONE"].ToString()
                , string.Empty
                , row["EOCCUP"].ToString()
                , DepartmentName(row["EDEPT"].ToString())
                , PayGroupName(row["EPGID"].ToString())
                , !IsEmployeeTerminated(row["EREHIRE"].ToString(), row["ETERM"].ToString())
                );

            return employee;
        }

        /// <summary>
        /// Splits on semicolons into at most three parts. Because the pattern captures the
        /// delimiter, Regex.Split also returns each semicolon, so the name parts sit at indices 0,
        /// 2 and 4. For example, Last;First;Sfx gives Last, ;, First, ;, Sfx. A fourth part would
        /// stay inside the suffix text.
        /// </summary>
        private static void ParseFullNameIntoParts(string fullName, out string firstName, out string lastName, out string suffix)
        {
            firstName = lastName = suffix = string.Empty;

            if (!string.IsNullOrEmpty(fullName))
            {
                Regex semiColonDelimiter = new Regex("(;)");
                string[] namePieces = semiColonDelimiter.Split(fullName, 3);

                if (namePieces.Length > 0)
                {
                    lastName = namePieces[0].Trim();

                    if (namePieces.Length > 2)
                    {
                        firstName = namePieces[2].Trim();
                    }

                    if (namePieces.Length > 4)
                    {
                        suffix = namePieces[4].Trim();
                    }
                }
            }
        }

        /// <summary>
        /// Returns the id itself when the table could not be fetched or has no DEPT match;
        /// otherwise returns DNAME of the first match.
        /// </summary>
        private string DepartmentName(string departmentId)
        {
            string departmentName = departmentId;
            if (_departments == null)
            {
                PRDepartmentListProvider deptProvider = new PRDepartmentListProvider();
                _departments = deptProvider.GetDataTable();
            }

            if (_departments == null)
            {
                Trace.WriteLine("Unable to retrieve the Department list");
            }
            else
            {
                DataRow[] deptRows = _departments.Select(string.Format("DEPT = '{0}'", EscapeFilterValue(departmentId)));
                if (deptRows.Length > 0)
                {
                    departmentName = deptRows[0]["DNAME"].ToString();
                }
            }

            return departmentName;
        }

        /// <summary>
        /// Same lookup as DepartmentName against the pay group table: it matches GROUP, returns
        /// GNAME, and falls back to the id.
        /// </summary>
        private string PayGroupName(string payGroupId)
        {
            string payGroupName = payGroupId;
            if (_payGroups == null)
            {
                PRPayGroupListProvider deptProvider = new PRPayGroupListProvider();
                _payGroups = deptProvider.GetDataTable();
            }

            if (_payGroups == null)
            {
                Trace.WriteLine("Unable to retrieve the Pay Group list");
            }
            else
            {
                DataRow[] deptRows = _payGroups.Select(string.Format("GROUP = '{0}'", EscapeFilterValue(payGroupId)));
                if (deptRows.Length > 0)
                {
                    payGroupName = deptRows[0]["GNAME"].ToString();
                }
            }

            return payGroupName;
        }

        /// <summary>
        /// An employee counts as terminated only with a parseable termination date other than the
        /// minimum. A parseable rehire date clears that unless it is earlier than the termination
        /// date, so a same-day rehire counts as not terminated.
        /// </summary>
        private bool IsEmployeeTerminated(string rehireDateAsString, string termDateAsString)
        {
            bool terminated = false;

            DateTime termDate;
            if (DateTime.TryParse(termDateAsString, out termDate) && termDate != DateTime.MinValue)
            {
                // Is terminated, if there is a valid date.
                terminated = true;

                // If the employee has been rehired after the
                // term date, then the employee is not terminated.
                DateTime rehireDate;
                if (DateTime.TryParse(rehireDateAsString, out rehireDate) && rehireDate != DateTime.MinValue)
                {
                    terminated = (rehireDate < termDate);
                }
            }

            return terminated;

        }
    }
}
