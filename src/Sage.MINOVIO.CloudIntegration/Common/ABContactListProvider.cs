/*
 * Loads every address-book person and company from the company data folder and turns each row into
 * a PersonContact or CompanyContact. GetContacts creates one data accessor and one command
 * provider and hands both to the person query and then to the company query. Each query opens its
 * own WorkingSet and disposes it on both the normal and the failure path. Companies are enriched
 * from two lookup tables, trades and street addresses, which are matched to each company by its
 * id. Every failure goes through LogExceptionAndThrow, which logs the error and rethrows it as a
 * ContactListProviderException.
 */
using System;
using System.Collections.Generic;
using System.Data;

using Sage.AOF;
using Sage.CRE.CloudConnector.Integration.Interfaces.DataContracts;
using Sage.Data.AOF;
using Sage.Data.CRE;
using Sage.MINOVIO.CloudIntegration.Data;

namespace Sage.MINOVIO.CloudIntegration.Common
{
    /// <summary>
    /// Holds no state, so every call to GetContacts reruns all of its queries against the current
    /// session.
    /// </summary>
    public static class ABContactListProvider
    {
        /// <summary>
        /// Retrieve both Person and Company type contacts
        /// </summary>
        public static void GetContacts(out PersonContact[] personContacts, out CompanyContact[] companyContacts)
        {
            // Both start as null so they can be assigned inside the try; LogExceptionAndThrow
            // always throws, so the lines after the try never see them unset.
            DataAccessor accessor = null;
            ABCommandProvider commander = null;
            
            try
            {
                accessor = new DataAccessor(CRESessionFactory.GetCRESession().CompanyDataFolderConnection);
                commander = new ABCommandProvider();
            }
            catch (Exception e)
            {
                // A failure to reach the session or build the command provider stops here, before
                // any query runs.
                LogExceptionAndThrow(e, "in initialization");
            }

            // Persons are read before companies; if the person query fails, the exception
            // propagates and the company queries never run.
            personContacts = GetPersonContacts(accessor, commander).ToArray();
            companyContacts = GetCompanyContacts(accessor, commander).ToArray();
        }

        #region Get Person contacts

        /// <summary>
        /// Runs the person summary query and maps each returned row into a PersonContact, passing
        /// it through InternalContact; a missing or empty table yields an empty list.
        /// </summary>
        private static List<PersonContact> GetPersonContacts(DataAccessor accessor, ABCommandProvider commander)
        {
            List<PersonContact> personContacts = new List<PersonContact>();
            DataTable dtPersonTable = null;
            WorkingSet ws = null;

            try
            {
                ws = new WorkingSet();
                dtPersonTable = accessor.GetDataTable(commander.Command("spABAllPersonsSummary"), ws);
            }
            catch (Exception e)
            {
                // ws can still be null here if the WorkingSet constructor itself threw.
                if (ws != null)
                {
                    ws.Dispose();
                }
                LogExceptionAndThrow(e, "retrieving person contacts");
            }

            // If the query returned no table, there is nothing to map, and the WorkingSet is still
            // disposed below.
            if (dtPersonTable != null && dtPersonTable.Rows != null)
            {
                string contactId = string.Empty;

                try
                {
                    foreach (DataRow dr in dtPersonTable.Rows)
                    {
                        // Clearing the id first means that if reading PCTID throws, the error
                        // message names no id rather than the id of the previous row.
                        contactId = string.Empty;
                        // A DBNull column becomes an empty string through ToString, so each mapped
                        // field is a string and never null.
                        contactId = dr["PCTID"].ToString();

                        //Covert into internal use Contact type to help in translating to Integration type
                        InternalContact personContact = new InternalContact()
                        {
                            UniqueIdentifier = contactId,
                            ParentCompany = dr["PCCTID"].ToString(),
                            Name = dr["PNAME"].ToString(),
                            Description = dr["PJOBTTL"].ToString(),
                            Status = GetStatusValue(dr["PINACTV"].ToString()),
                            Phone = dr["PBUSPH"].ToString(),
                            Extension = dr["PBUSEXT"].ToString(),
                            Fax = dr["PBUSFAX"].ToString(),
                            Mobile = dr["PMOBPH"].ToString(),
                            Pager = dr["PPAGER"].ToString(),
                            Email = dr["PEMAIL"].ToString(),
                            WebAddress = dr["PWEB"].ToString()
                        };

                        // GetAsPerson sets Type to Person and builds the PersonContact from the
                        // fields set just above.
                        personContacts.Add(personContact.GetAsPerson());
                    }
                }
                catch (Exception e)
                {
                    string additional = ".";

                    if (!string.IsNullOrEmpty(contactId))
                    {
                        additional = " " + contactId + ".";
                    }

                    // The WorkingSet must be disposed here because LogExceptionAndThrow never
                    // returns, so the dispose at the end of the method is skipped on this path.
                    ws.Dispose();
                    LogExceptionAndThrow(e, "reading data for AB Person Contact" + additional);
                }
            }

            // Normal path: the WorkingSet has been used for the last time.
            if (ws != null)
            {
                ws.Dispose();
            }

            return personContacts;
        }

        #endregion

        #region Get Company contacts

        /// <summary>
        /// Runs three queries on one WorkingSet: company summaries, all trades, and all street
        /// addresses. It then builds one CompanyContact per company row, using in-memory lookups
        /// against the two other tables.
        /// </summary>
        private static List<CompanyContact> GetCompanyContacts(DataAccessor accessor, ABCommandProvider commander)
        {
            List<CompanyContact> companyContacts = new List<CompanyContact>();
            DataTable dtCompanyTable = null;
            DataTable dtTradesTable = null;
            DataTable dtAddressTable = null;
            WorkingSet ws = null;

            try
            {
                ws = new WorkingSet();
                dtCompanyTable = accessor.GetDataTable(commander.Command("spABAllCompaniesSummary"), ws);
            }
            catch (Exception e)
            {
                if (ws != null)
                {
                    ws.Dispose();
                }
                LogExceptionAndThrow(e, "retrieving company contacts");
            }

            try
            {
                // Reuses the WorkingSet from the company query; a failure here disposes it and
                // then throws.
                dtTradesTable = accessor.GetDataTable(commander.Command("spGetAllTrades"), ws);
            }
            catch (Exception e)
            {
                ws.Dispose();
                LogExceptionAndThrow(e, "retrieving Trades");
            }

            try
            {
                dtAddressTable = accessor.GetDataTable(commander.Command("spGetAllStreetAddresses"), ws);
            }
            catch (Exception e)
            {
                ws.Dispose();
                LogExceptionAndThrow(e, "retrieving Address information");
            }

            if (dtCompanyTable != null && dtCompanyTable.Rows != null)
            {
                string id = string.Empty;

                try
                {
                    foreach (DataRow dr in dtCompanyTable.Rows)
                    {
                        id = string.Empty;
                        id = dr["CCTID"].ToString();

                        // Single quotes are doubled so the id stays a valid literal inside the
                        // DataTable.Select expression; for example, id O'Neil becomes TCCTID =
                        // 'O''Neil'.
                        string filter = "TCCTID = '" + id.Replace("'", "''") + "'";
                        // Select returns an empty array when the company has no trades, which
                        // GetTrades turns into an empty array.
                        DataRow[] trades = dtTradesTable.Select(filter);

                        //Covert into internal use Contact type to help in translating to Integration type
                        InternalContact company = new InternalContact()
                        {
                            UniqueIdentifier = id,
                            Name = dr["CNAME"].ToString(),
                            Status = GetStatusValue(dr["CINACTV"].ToString()),
                            BusinessType = dr["CTYPE"].ToString(),
                            BusinessEnterpriseType = GetBusinessEnterpriseTypes(dr["CMBE"].ToString(), dr["CWBE"].ToString(),
                                                                                   dr["CSBE"].ToString(), dr["CDBE"].ToString(),
                                                                                   dr["CVBE"].ToString()),
                            Trades = GetTrades(trades),
                            Region = dr["CREGION"].ToString(),
                            Location = dr["CLOC"].ToString(),
                            Phone = dr["CPRIPHN"].ToString(),
                            Fax = dr["CPRIFAX"].ToString(),
                            Email = dr["CEMAIL"].ToString(),
                            WebAddress = dr["CWEB"].ToString()
                        };

                        // Same quote doubling as the trade filter, this time matched against the
                        // address table's ACTID column.
                        filter = "ACTID = '" + id.Replace("'", "''") + "'";
                        DataRow[] addresses = dtAddressTable.Select(filter);

                        // Address fields are filled only when exactly one address row matches;
                        // with zero or several matches they stay null in the CompanyContact.
                        if (addresses.Length == 1)
                        {
                            company.Address1 = addresses[0]["AADD1"].ToString();
                            company.Address2 = addresses[0]["AADD2"].ToString();
                            company.Address3 = addresses[0]["AADD3"].ToString();
                            company.Address4 = addresses[0]["AADD4"].ToString();
                            company.City = addresses[0]["ACITY"].ToString();
                            company.State = addresses[0]["ASTATE"].ToString();
                            company.PostalCode = addresses[0]["APSTLCD"].ToString();
                            company.Country = addresses[0]["ACNTRY"].ToString();
                        }

                        // GetAsCompany sets Type to Company and builds the CompanyContact,
                        // including any address fields set above.
                        companyContacts.Add(company.GetAsCompany());
                    }
                }
                catch (Exception e)
                {
                    string additional = ".";

                    // The id is appended only if it was read before the failure; for example, a
                    // failure on company ABC gives "... Contact ABC.", otherwise just ".".
                    if (!string.IsNullOrEmpty(id))
                    {
                        additional = " " + id + ".";
                    }

                    ws.Dispose();
                    LogExceptionAndThrow(e, "reading data for AB Company Contact" + additional);
                }
            }

            if (ws != null)
            {
                ws.Dispose();
            }

            return companyContacts;
        }

        #endregion

        #region GetStatusValue

        /// <summary>
        /// Maps the inactive flag to a status word by parsing it as a bool: "True" gives
        /// "Inactive", "False" gives "Active", and anything unparsable, such as the empty string
        /// from a DBNull, gives an empty string.
        /// </summary>
        private static string GetStatusValue(string statusAsString)
        {
            string retStatus = string.Empty;
            bool status;

            if (bool.TryParse(statusAsString, out status))
            {
                retStatus = status ? "Inactive" : "Active";
            }

            return retStatus;
        }

        #endregion

        #region GetTrades

        /// <summary>
        /// Collects the TTRADE value from each matched trade row in row order; a null array gives
        /// an empty result.
        /// </summary>
        private static string[] GetTrades(DataRow[] dataRows)
        {
            List<string> trades = new List<string>();

            if(dataRows != null)
            {
                foreach (DataRow dr in dataRows)
                {
                    trades.Add(dr["TTRADE"].ToString());
                }
            }

            return trades.ToArray();
        }

        #endregion

        #region GetBusinessEnterpriseTypes

        /// <summary>
        /// Adds a code for each flag that parses as true, always in the order MBE, WBE, SBE, DBE,
        /// VBE. For example, "True", "False", "True", "", "false" gives ["MBE", "SBE"]; empty or
        /// unparsable flags are skipped.
        /// </summary>
        private static string[] GetBusinessEnterpriseTypes(string mbe, string wbe, string sbe, string dbe, string vbe)
        {
            List<string> beTypes = new List<string>();
            bool status;

            if (bool.TryParse(mbe, out status))
            {
                if(status)
                {
                    beTypes.Add("MBE");
                }
            }

            if (bool.TryParse(wbe, out status))
            {
                if (status)
                {
                    beTypes.Add("WBE");
                }
            }

            if (bool.TryParse(sbe, out status))
            {
                if (status)
                {
                    beTypes.Add("SBE");
                }
            }

            if (bool.TryParse(dbe, out status))
            {
                if (status)
                {
                    beTypes.Add("DBE");
                }
            }

            if (bool.TryParse(vbe, out status))
            {
                if (status)
                {
                    beTypes.Add("VBE");
                }
            }

            return beTypes.ToArray();
        }

        #endregion

        #region LogExceptionAndThrow

        /// <summary>
        /// Always throws: it logs an error entry and then raises a ContactListProviderException
        /// that wraps ex. Callers therefore dispose their resources before calling it.
        /// </summary>
        private static void LogExceptionAndThrow(System.Exception ex, string location)
        {
            Sage.Logging.LogEntry entry = new Sage.Logging.LogEntry();
            entry.LogType = Sage.Logging.LogType.Error;
            entry.Severity = Sage.Logging.LogSeverity.Error;
            entry.Task = string.Format(StringResource.GetContactRecords);

            // The location text is appended directly to the resource message, so callers pass
            // phrases such as "in initialization".
            string userMessage = string.Format(StringResource.ErrorContactList) + location;

            entry.Message = userMessage;
            entry.Details = ex.ToString();
            // The log entry is written before the message is replaced below, so the log always
            // keeps the generic message with its location plus the full exception text.
            entry.Create();

            // These messages are matched by exact or partial text, so a change in the wording of
            // the underlying exception falls through to the generic message.
            if (ex.Message.Equals("File in use"))
            {
                userMessage = string.Format(StringResource.ErrorABMInUse);
            }
            else if (ex.Message.Equals("Corrupt data"))
            {
                userMessage = string.Format(StringResource.ErrorABMCorrupt);
            }
            else if (ex.Message.Contains("The table") && ex.Message.Contains("is not available in this Sage CRE data provider connection"))
            {
                userMessage = string.Format(StringResource.ErrorABMNotFound);
            }

            // The original exception is kept as the inner exception, so callers can still inspect
            // the underlying error.
            throw new ContactListProviderException(userMessage, ex);
        }

        #endregion

        #region ContactListProviderException

        /// <summary>
        /// Nested exception type raised for every failure in this provider; it carries the
        /// user-facing message.
        /// </summary>
        [Serializable()]
        public class ContactListProviderException : System.ApplicationException
        {
            //
            // For guidelines regarding the creation of new exception types, see
            //    http://msdn.microsoft.com/library/default.asp?url=/library/en-us/cpgenref/html/cpconerrorraisinghandlingguidelines.asp
            // and
            //    http://msdn.microsoft.com/library/default.asp?url=/library/en-us/dncscol/html/csharp07192001.asp
            //

            public ContactListProviderException()
            {
            }

            public ContactListProviderException(string message) : base(message)
            {
            }

            public ContactListProviderException(string message, System.Exception innerEx) : base(message, innerEx)
            {
            }

            /// <summary>
            /// Deserialization constructor used by the runtime serializer for this [Serializable]
            /// type.
            /// </summary>
            protected ContactListProviderException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
            {   
            }
        }
        #endregion
    }
}
