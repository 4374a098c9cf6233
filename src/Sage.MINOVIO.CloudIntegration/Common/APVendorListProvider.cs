/*
 * Builds the array of accounts payable vendors for the cloud integration. GetVendors gets the
 * vendor summary rows from GetVendorsDataTable, which queries only when the AP application is
 * installed. It maps each row through an InternalContact into a Vendor, with GetVendorType and
 * GetStatusValue turning coded columns into display text. A failure in either the fetch or the
 * mapping is logged as a severe error and rethrown as the nested VendorListProviderException.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Sage.CRE.CloudConnector.Integration.Interfaces.DataContracts;
using Sage.Business.CRE;
using Sage.Logging;
using Sage.MINOVIO.ApplicationAccessor;
using System.Runtime.Serialization;

namespace Sage.MINOVIO.CloudIntegration.Common
{
    public static class APVendorListProvider
    {
        /// <summary>
        /// Returns one Vendor per row, in row order. The array is empty when AP is not installed or
        /// the query returns no rows.
        /// </summary>
        public static Vendor[] GetVendors()
        {
            List<Vendor> vendors = new List<Vendor>();
            DataTable dt = null;
            try
            {
                dt = GetVendorsDataTable();
            }
            catch (Exception ex)
            {
                FormattingService formattingService = new FormattingService();

                // provide useful logging
                LogEntry entry = new LogEntry();
                entry.LogType = LogType.Error;
                entry.Severity = LogSeverity.Severe;
                entry.Task = formattingService.ReplaceDescriptions(string.Format(StringResource.GetVendorRecords));

                string message = formattingService.ReplaceDescriptions(string.Format(StringResource.ErrorRetrievingVendors));
                entry.Message = message;
                entry.Details = ex.ToString();
                // The log entry is written with the generic retrieval message before the checks
                // below run, so only the thrown exception carries the more specific text.
                entry.Create();

                // The in-use and corrupt cases match the exception text exactly, and a missing
                // table matches on two fragments. Any other message keeps the generic text.
                if (ex.Message.Equals("File in use"))
                    message = string.Format(StringResource.ErrorAPMInUse);
                else if (ex.Message.Equals("Corrupt data"))
                    message = string.Format(StringResource.ErrorAPMCorrupt);
                else if (ex.Message.Contains("The table") && ex.Message.Contains("is not available in this Sage CRE data provider connection"))
                    message = string.Format(StringResource.ErrorAPMNotFound);
                // The original exception stays as the inner exception, so its full details remain
                // reachable.
                throw new VendorListProviderException(message, ex);
            }
            if (dt != null && dt.Rows != null) // there may be no records - this is not an error
            {
                // Declared outside the try so the catch can name the vendor whose row failed.
                string vendorName = string.Empty;
                try
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        // Cleared before each row, so a failure while reading this row's VENDOR
                        // column reports no name rather than the previous vendor's name.
                        vendorName = string.Empty;
                        vendorName = row["VENDOR"].ToString();

                        // VENDOR is both the unique identifier and the name. VTYPE and VINACT are
                        // coded columns that the helpers below convert to display text.
                        InternalContact vendorContactInfo = new InternalContact()
                        {
                            UniqueIdentifier    = vendorName,
                            ParentCompany       = row["VCOMPID"].ToString(),
                            Name                = row["VENDOR"].ToString(),
                            Description         = row["VNAME"].ToString(),
                            BusinessType        = GetVendorType(row["VTYPE"].ToString()),
                            Address1            = row["VADDR1"].ToString(),
                            Address2            = row["VADDR2"].ToString(),
                            City                = row["VCITY"].ToString(),
                            State               = row["VSTATE"].ToString(),
                            PostalCode          = row["VZIP"].ToString(),
                            Phone               = row["VPHONE"].ToString(),
                            Fax                 = row["VFAX"].ToString(),
                            Status              = GetStatusValue(row["VINACT"].ToString())
                        };
                        vendors.Add(vendorContactInfo.GetAsVendor());
                    }
                }
                catch (Exception ex)
                {
                    FormattingService formattingService = new FormattingService();

                    // provide nicer log/UI messages
                    LogEntry entry = new LogEntry();
                    entry.LogType = LogType.Error;
                    entry.Severity = LogSeverity.Severe;
                    entry.Task = formattingService.ReplaceDescriptions(string.Format(StringResource.GetVendorRecords));

                    string message = formattingService.ReplaceDescriptions(string.Format(StringResource.ErrorReadingVendorData));

                    // The vendor name is appended directly after the resource text, with no
                    // separator added here.
                    if (!string.IsNullOrEmpty(vendorName))
                        message = message + vendorName;

                    entry.Message = message;
                    entry.Details = ex.ToString();
                    entry.Create();

                    throw new VendorListProviderException(message, ex);
                }
            }

            return vendors.ToArray();
        }

        /// <summary>
        /// Custom exception for the vendor list provider.
        /// </summary>
        [Serializable]
        public class VendorListProviderException : ApplicationException
        {
            /// <summary>
            /// The provider itself throws only through the message-and-inner-exception overload.
            /// </summary>
            public VendorListProviderException() { }

            public VendorListProviderException(string message)
                : base(message) { }

            public VendorListProviderException(string message, Exception innerEx)
                : base(message, innerEx) { }

            /// <summary>
            /// Lets the runtime's serialization rebuild the exception, as a [Serializable]
            /// exception requires.
            /// </summary>
            protected VendorListProviderException(SerializationInfo info, StreamingContext context)
                : base(info, context) { }
        }

        #region private static methods

        /// <summary>
        /// Returns null, not an empty table, when AP is not installed, and GetVendors treats that
        /// as no vendors.
        /// </summary>
        private static DataTable GetVendorsDataTable()
        {
            DataTable dt = null;

            if (Sage.MINOVIO.ApplicationAccessor.ApplicationAccessor.IsApplicationInstalled("AP"))
            {
                Sage.Data.AOF.DataAccessor dac = new Sage.Data.AOF.DataAccessor(Sage.Data.CRE.CRESessionFactory.GetCRESession().CompanyDataFolderConnection);
                Data.APCommandProvider commandProvider = new Data.APCommandProvider();
                // The working set is disposed as soon as the query returns; only the returned
                // DataTable outlives this block.
                using (Sage.AOF.WorkingSet ws = new Sage.AOF.WorkingSet())
                {
                    dt = dac.GetDataTable(commandProvider.Command("spAPAllVendorsSummary"), ws);
                }
            }

            return dt;
        }

        /// <summary>
        /// Maps a numeric vendor type code to its display name. Text that is not an integer, or an
        /// integer that matches no case, gives an empty string.
        /// </summary>
        private static string GetVendorType(string venType)
        {
            FormattingService formattingService = new FormattingService();

            string displayVendorType = string.Empty;

            int vendorType;
            bool parsed = int.TryParse(venType, out vendorType);
            if (parsed)
            {
                switch (vendorType)
                {
                    case (int)VendorTypeCode.Supplier:
                        displayVendorType = formattingService.ReplaceDescriptions("[50I]");
                        break;
                    case (int)VendorTypeCode.Subcontractor:
                        displayVendorType = formattingService.ReplaceDescriptions("[51I]");
                        break;
                    case (int)VendorTypeCode.Rental:
                        displayVendorType = formattingService.ReplaceDescriptions("[52I]");
                        break;
                    case (int)VendorTypeCode.Summary: 
                        // Summary is returned as literal text rather than through a description
                        // token.
                        displayVendorType = "Summary";
                        break;
                    case (int)VendorTypeCode.Freight: 
                        displayVendorType = formattingService.ReplaceDescriptions("[500I]");
                        break;
                    case (int)VendorTypeCode.CashPayee: 
                        displayVendorType = formattingService.ReplaceDescriptions("[200I] [6I]");
                        break;
                }
            }
            return displayVendorType;
        }

        /// <summary>
        /// Turns the VINACT flag into Active or Inactive. bool.TryParse accepts True or False in
        /// any letter case, so values such as 1 or an empty string give an empty result.
        /// </summary>
        private static string GetStatusValue(string statusAsString)
        {
            string displayStatus = string.Empty;

            bool inactive;
            if (bool.TryParse(statusAsString, out inactive))
            {
                if (inactive)
                {
                    displayStatus = "Inactive";
                }
                else
                {
                    displayStatus = "Active";
                }
            }

            return displayStatus;
        }
        
        #endregion
    }
}
