/*
 * Turns installed report designs into report descriptors that a remote caller can list and run.
 * Design lists come from the menu design provider, either for all installed applications or for
 * one application and title, and are filtered by the security user's report rights into flat list
 * item elements. BuildOneReport then reads each item. Crystal designs go through the Crystal
 * report object and a classifier. The other supported type goes through XML from TRParamBuilder.
 * Both yield prompt parameters, data-file choices and job or vendor filters, and a design that
 * fails yields a descriptor that carries merged error text instead. Static helpers sum field
 * hashes of the data contracts, and the instance owns a classifier that Dispose releases.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security;
using System.Data;
using System.Diagnostics;

using Sage.Business.Reporting;
using Sage.CRE.CloudConnector.Integration.Interfaces.DataContracts;
using Sage.Data.CRE.Transactional;
using Sage.MINOVIO.CloudIntegration.Common;
using static Sage.Configuration.Paths;
using ReportDescriptor = Sage.CRE.CloudConnector.Integration.Interfaces.DataContracts.ReportDescriptor;

namespace Sage.MINOVIO.ReportAccessor
{
    /// <summary>
    /// Builds a list of reports.
    /// </summary>
    public class ReportListBuilder : IDisposable
    {
        /// <summary>
        /// Credentials and data folder are kept for the builder's lifetime. They drive the security
        /// lookup, opening the data folder to find the RPT file location, the shared connection in
        /// BuildSingleReport, and the not-found message helper.
        /// </summary>
        private string _username;
        private SecureString _securedPassword;
        private string _dataFolderPath;

        /// <summary>
        /// One classifier is reused by every BuildOneReport call made through this instance. Each
        /// call loads a design into it and unloads it afterwards, so this builder handles one
        /// report at a time. WorkerThreadWrapper gives each of its workers a classifier of its own
        /// instead.
        /// </summary>
        private ReportClassifierForCrystal _crClassifier = new ReportClassifierForCrystal();

        /// <summary>
        /// Stores the arguments as given, without checking them. Nothing is opened until a build
        /// method runs.
        /// </summary>
        public ReportListBuilder(string username, SecureString password, string dataFolderPath)
        {
            _username = username;
            _securedPassword = password;
            _dataFolderPath = dataFolderPath;
        }

        /// <summary>
        /// Finalizer path: passing false means only the disposed flag is set, and the classifier is
        /// left alone because other managed objects may already be finalized.
        /// </summary>
        ~ReportListBuilder()
        {
            Dispose(false);
        }

        /// <summary>
        /// Creates an array of report descriptor objects that can be read into and from XML.
        /// </summary>
        /// <returns>An array of report descriptor objects.  Errors encountered (Crystal Designs only) are in "errors"</returns>
        public ReportDescriptor[] BuildReportList(ref List<ErrorInformation> errors, ref List<string> traces)
        {
            // Full build. BuildReportListElement applies security and produces one item per
            // accessible design, and BuildOneReport turns each item into a descriptor. The errors
            // and traces lists passed in are only appended to, never cleared, so a caller can
            // collect several runs into the same lists.
            List<ReportDescriptor> reports = new List<ReportDescriptor>();

            // Null when security is on and the user has no report rows, or when the design
            // provider returned no applications. In that case only a trace line is added and an
            // empty array comes back.
            ReportListElement reportList = BuildReportListElement();
            if (reportList != null)
            {
                foreach (ReportListItemElement item in reportList.ReportListItemElements)
                {
                    try
                    {
                        // BuildOneReport returns null only for unsupported report types, after
                        // recording an error. A design that fails to load still returns a
                        // descriptor that carries error information, so it is added and the caller
                        // can show why it cannot run.
                        ReportDescriptor descriptor = BuildOneReport(item, _crClassifier, ref errors);
                        if (descriptor != null)
                            reports.Add(descriptor);
                    }
                    catch (Exception ex)
                    {
                        // The try sits inside the loop so that an exception from one design skips
                        // just that report. The trace names the design file and path, and
                        // FormatExceptionText then adds the exception details to both lists.
                        traces.Add("ReportList exception for report: " + item.ReportDesignName + " : " + item.ReportPath);
                        CloudUtility.FormatExceptionText(ex, "ReportList exception: ", ref errors, ref traces);
                    }
                }
            }
            else
                traces.Add("BuildReportListElement returned no reports for MINOVIO user: " + _username);
            // Returns an empty array, not null, when nothing was built.
            return reports.ToArray();
        }

        /// <summary>
        /// Creates an array of report descriptor objects that can be read into and from XML.
        /// </summary>
        /// <returns>An array of report descriptor objects.</returns>
        public ReportDescriptor[] BuildReportListNoParamsNoFiles()
        {
            // Light version of the list: no design file is opened, so descriptors carry no
            // parameters or filters. The result stays null when BuildReportListElement returns
            // null.
            ReportDescriptor[] results = null;

            ReportListElement reportList = BuildReportListElement();
            if (reportList != null)
            {
                // The array is sized from the item count, and every item fills exactly one slot in
                // order, so no slot is left null.
                results = new ReportDescriptor[reportList.ReportListItemElements.Count];
                int itemIndex = 0;
                foreach (ReportListItemElement item in reportList.ReportListItemElements)
                {
                    // The unique identifier and the display name are both the menu item name.
                    string uniqueIdentifier = item.MenuPathElement.ReportMenuItemName;
                    string displayName = item.MenuPathElement.ReportMenuItemName;
                    string applicationDisplayName = item.MenuPathElement.ApplicationElement.ApplicationName;
                    string subMenu = item.MenuPathElement.ReportCategoryName;
                    string reportPath = item.ReportPath;
                    // The menu path holds only the application name and the separator.
                    // BuildOneReport instead appends the category, when present, and the report
                    // name.
                    string menuPath = applicationDisplayName + " > ";

                    // Here the identifier is built from the application display name, while
                    // BuildOneReport builds it from the application abbreviation. Identifiers from
                    // this list and from BuildReportList can therefore differ for the same report.
                    results[itemIndex] = new ReportDescriptor(CloudUtility.BuildUniqueIdentifier(applicationDisplayName, displayName),
                            displayName, uniqueIdentifier, subMenu, applicationDisplayName,
                            menuPath, reportPath, null, null);
                    ++itemIndex;
                }
            }

            return results;
        }

        /// <summary>
        /// Creates an array containing only the report matching the report title.
        /// </summary>
        /// <param name="reportTitle">Report title</param>
        /// <param name="errors"></param>
        /// <returns></returns>
        public ReportDescriptor[] BuildSingleReport(string appAbbr, string reportTitle, ref List<ErrorInformation> errors)
        {
            // Builds the descriptor for one report named by application abbreviation and title. It
            // returns a one-element array on success. It returns null when the report is not
            // found, with a message added to errors, or when an exception occurs, with the
            // exception text added.
            ReportDescriptor[] results = null;

            // The connection is opened before the lookup and the build, and held until the finally
            // block.
            DataConnectionProvider sharedConnection = new DataConnectionProvider(_username, _securedPassword, _dataFolderPath);
            bool didEstablish = false;

            try
            {
                sharedConnection.EstablishConnection();
                // The flag is set only after EstablishConnection returns, so a failed open skips
                // Dispose in the finally block.
                didEstablish = true;

                ReportListElement reportList = BuildReportListElementForSingleReport(appAbbr, reportTitle);

                // Exactly one item is required. Zero items covers a user without rights, an
                // application that is not installed, a title with no match and a special design,
                // and all of these produce the same access message.
                if (reportList != null && reportList.ReportListItemElements != null && reportList.ReportListItemElements.Count == 1)
                {
                    results = new ReportDescriptor[1];
                    // This slot can hold null when the design's report type is unsupported,
                    // because BuildOneReport then returns null after adding its own error.
                    results[0] = BuildOneReport(reportList.ReportListItemElements[0], _crClassifier, ref errors);
                }
                else
                {
                    string errorMessage = "Failed to find this report.  User " + _username + " may not have access to the report " + reportTitle + ".";
                    errors.Add(new ErrorInformation(errorMessage, errorMessage));
                }
            }
            catch (Exception ex)
            {
                CloudUtility.FormatExceptionText(ex, "", ref errors);
            }
            finally
            {
                if (didEstablish)
                    sharedConnection.Dispose();
            }
            return results;
        }

        /// <summary>
        /// Creates a list of report list items (included the needed information to create an array of report descriptors).
        /// </summary>
        /// <returns>A list of report list items.</returns>
        public ReportListElement BuildReportListElement()
        {
            // Same flow as BuildReportListElementForSingleReport, but it loads every installed
            // application's designs.
            string classList = string.Empty;

            DataTable dtReportsForUser = null;
            // Only with security enabled is the user's report table fetched. Without security,
            // dtReportsForUser stays null and goes to the access check as is.
            if (CloudUtility.IsSecurityEnabled())
            {
                dtReportsForUser = ReportDataHelpers.GetReportsForSecurityUser_WithoutDuplicates(_username, out classList);
            }

            ReportListElement reportList = null;
            InternalReportList data = null;
            // Designs are loaded only when security is off, or when the user has at least one
            // report row. Otherwise data stays null, the overload below returns null, and the user
            // gets no list at all rather than an empty one.
            if (!CloudUtility.IsSecurityEnabled() || (dtReportsForUser != null && dtReportsForUser.Rows != null && dtReportsForUser.Rows.Count > 0))
                data = GetInternalReportList();

            // The overload drops special designs and any report the access check rejects for this
            // user.
            reportList = BuildReportListElement(dtReportsForUser, data);
            return reportList;
        }

        public ReportListElement BuildReportListElementForSingleReport(string appAbbr, string reportTitle)
        {
            // Single-report counterpart of BuildReportListElement, with the same security gate.
            // Only the design lookup differs: it is narrowed to one application abbreviation and
            // one title.
            string classList = string.Empty;

            DataTable dtReportsForUser = null;
            if (CloudUtility.IsSecurityEnabled())
            {
                dtReportsForUser = ReportDataHelpers.GetReportsForSecurityUser_WithoutDuplicates(_username, out classList);
            }

            ReportListElement reportList = null;
            InternalReportList data = null;
            // Loaded only under the same condition as the full list. Null comes back when the
            // application is not installed, the title does not match or the design is special.
            if (!CloudUtility.IsSecurityEnabled() || (dtReportsForUser != null && dtReportsForUser.Rows != null && dtReportsForUser.Rows.Count > 0))
                data = GetInternalReportList(appAbbr, reportTitle);

            reportList = BuildReportListElement(dtReportsForUser, data);
            return reportList;
        }

        /// <summary>
        /// Sums the per-element hashes into a long, so element order does not matter. For example,
        /// element hashes 10 and -3 give 7 whichever comes first. A null array gives 0. Elements
        /// must not be null, because the fallback in GetHashCode(object) calls the element's own
        /// GetHashCode.
        /// </summary>
        public static long GenerateHashCode(object[] itemArray)
        {
            long itemHashCode = 0;

            if (itemArray != null)
            {
                foreach (object objItem in itemArray)
                {
                    itemHashCode += GetHashCode(objItem);
                }
            }
            return itemHashCode;
        }

        public string[] GetReportPathsToSearch()
        {
            // Order matters. GetReportPath returns the first folder that contains the design file,
            // so the common reports folder wins over the data folder's RPT location.
            List<string> pathList = new List<string>();

            //  common reports folder
            pathList.Add(AccountingPaths.ReportsFolder);

            //  data folder RPT location
            pathList.Add(GetFileLocationForReports());

            return pathList.ToArray();
        }
        /// <summary>
        /// Builds the user-facing not-found text for a design. It lists the design's own directory
        /// first and then every search folder, so the user can see where the file was looked for.
        /// </summary>
        public static ErrorInformation GetErrorMessageReportNotFound(string username, SecureString password, string dataPath, string reportName, string reportPath)
        {
            // A temporary builder is created only to reach GetReportPathsToSearch. Resolving the
            // RPT location opens the data folder, so the credentials given here must be valid.
            ReportListBuilder builder = new ReportListBuilder(username, password, dataPath);
            string[] pathList;
            try
            {
                pathList = builder.GetReportPathsToSearch();
            }
            finally
            {
                builder.Dispose();
            }

            //  is the selected report missing because the designs have been
            //  installed in a different directory?
            string dir = Path.GetDirectoryName(reportPath);

            //  we support designs in multiple folders
            string folders = "\n> " + dir;
            // Each search path is added unless it is empty or exactly equal, as text, to the
            // design's directory. For example, reportPath C:\Designs\A.rpt with search paths
            // C:\Reports and C:\Designs yields "\n> C:\Designs\n> C:\Reports".
            if (pathList != null)
            {
                foreach (string path in pathList)
                {
                    if (!string.IsNullOrEmpty(path) && path != dir)
                    {
                        folders += "\n> " + path;
                    }
                }
            }

            // The resource format string receives the report name as argument 0 and the folder
            // list as argument 1. The same text is used for the raw message and the user-facing
            // message.
            string error = string.Format(Sage.MINOVIO.ReportAccessor.StringResource.InvalidPathError, reportName, folders);
            return new ErrorInformation(error, error);
        }

        #region private methods
        /// <summary>
        /// Picks a field-based hash by runtime type, and the first matching is-check wins. Any
        /// other type falls back to its own GetHashCode. A null item matches no check and reaches
        /// item.GetHashCode(), which throws.
        /// </summary>
        private static int GetHashCode(object item)
        {
            if (item is CompanyContact)
                return GetHashCode(item as CompanyContact);
            if (item is Job)
                return GetHashCode(item as Job);
            if (item is Vendor)
                return GetHashCode(item as Vendor);
            if (item is ReportDescriptor)
                return GetHashCode(item as ReportDescriptor);
            if (item is ReportParam)
                return GetHashCode(item as ReportParam);
            if (item is SingleValueSystemFilterParam)
                return GetHashCode(item as SingleValueSystemFilterParam);
            if (item is PersonContact)
                return GetHashCode(item as PersonContact);
            return (item.GetHashCode());
        }
        /// <summary>
        /// Adds the hashes of every non-null field into a long, with null fields counting 0. Nested
        /// business-type and trade lists are hashed through GenerateHashCode, so their element
        /// order does not matter.
        /// </summary>
        private static int GetHashCode(CompanyContact item)
        {
            long HashCode = 0;
            HashCode += (item.Address1 != null) ? item.Address1.GetHashCode() : 0;
            HashCode += (item.Address2 != null) ? item.Address2.GetHashCode() : 0;
            HashCode += (item.Address3 != null) ? item.Address3.GetHashCode() : 0;
            HashCode += (item.Address4 != null) ? item.Address4.GetHashCode() : 0;
            HashCode += (item.BusinessEnterpriseTypes != null) ? GenerateHashCode(item.BusinessEnterpriseTypes.ToArray()) : 0;
            HashCode += (item.City != null) ? item.City.GetHashCode() : 0;
            HashCode += (item.Country != null) ? item.Country.GetHashCode() : 0;
            HashCode += (item.Email != null) ? item.Email.GetHashCode() : 0;
            HashCode += (item.ExtensionData != null) ? item.ExtensionData.GetHashCode() : 0;
            HashCode += (item.Fax != null) ? item.Fax.GetHashCode() : 0;
            HashCode += (item.Location != null) ? item.Location.GetHashCode() : 0;
            HashCode += (item.Name != null) ? item.Name.GetHashCode() : 0;
            HashCode += (item.Phone != null) ? item.Phone.GetHashCode() : 0;
            HashCode += (item.Region != null) ? item.Region.GetHashCode() : 0;
            HashCode += (item.State != null) ? item.State.GetHashCode() : 0;
            HashCode += (item.Status != null) ? item.Status.GetHashCode() : 0;
            HashCode += (item.Trades != null) ? GenerateHashCode(item.Trades.ToArray()) : 0;
            HashCode += (item.UniqueIdentifier != null) ? item.UniqueIdentifier.GetHashCode() : 0;
            HashCode += (item.WebAddress != null) ? item.WebAddress.GetHashCode() : 0;
            HashCode += (item.Zip != null) ? item.Zip.GetHashCode() : 0;
            // Reduces the long sum into int range. For example, a sum of 3,000,000,000 gives
            // 3,000,000,000 % 2,147,483,646 = 852,516,354. A negative sum keeps its sign under C#
            // %, and its magnitude stays below int.MaxValue, so the cast never overflows.
            return ((int)(HashCode % (int.MaxValue - 1)));
        }

        /// <summary>
        /// Same summing scheme as for CompanyContact, over the job's address, contact, description,
        /// status and identifier fields.
        /// </summary>
        private static int GetHashCode(Job item)
        {
            long HashCode = 0;
            HashCode += (item.Address1 != null) ? item.Address1.GetHashCode() : 0;
            HashCode += (item.Address2 != null) ? item.Address2.GetHashCode() : 0;
            HashCode += (item.City != null) ? item.City.GetHashCode() : 0;
            HashCode += (item.Country != null) ? item.Country.GetHashCode() : 0;
            HashCode += (item.Description != null) ? item.Description.GetHashCode() : 0;
            HashCode += (item.ExtensionData != null) ? item.ExtensionData.GetHashCode() : 0;
            HashCode += (item.Fax != null) ? item.Fax.GetHashCode() : 0;
            HashCode += (item.Mobile != null) ? item.Mobile.GetHashCode() : 0;
            HashCode += (item.Name != null) ? item.Name.GetHashCode() : 0;
            HashCode += (item.Phone != null) ? item.Phone.GetHashCode() : 0;
            HashCode += (item.State != null) ? item.State.GetHashCode() : 0;
            HashCode += (item.Status != null) ? item.Status.GetHashCode() : 0;
            HashCode += (item.UniqueIdentifier != null) ? item.UniqueIdentifier.GetHashCode() : 0;
            HashCode += (item.Zip != null) ? item.Zip.GetHashCode() : 0;
            return ((int)(HashCode % (int.MaxValue - 1)));
        }

        /// <summary>
        /// Same scheme again. The vendor adds its company contact identifier and vendor type to the
        /// fields a job uses.
        /// </summary>
        private static int GetHashCode(Vendor item)
        {
            long HashCode = 0;
            HashCode += (item.Address1 != null) ? item.Address1.GetHashCode() : 0;
            HashCode += (item.Address2 != null) ? item.Address2.GetHashCode() : 0;
            HashCode += (item.City != null) ? item.City.GetHashCode() : 0;
            HashCode += (item.CompanyContactIdentifier != null) ? item.CompanyContactIdentifier.GetHashCode() : 0;
            HashCode += (item.Country != null) ? item.Country.GetHashCode() : 0;
            HashCode += (item.Description != null) ? item.Description.GetHashCode() : 0;
            HashCode += (item.ExtensionData != null) ? item.ExtensionData.GetHashCode() : 0;
            HashCode += (item.Fax != null) ? item.Fax.GetHashCode() : 0;
            HashCode += (item.Mobile != null) ? item.Mobile.GetHashCode() : 0;
            HashCode += (item.Name != null) ? item.Name.GetHashCode() : 0;
            HashCode += (item.Phone != null) ? item.Phone.GetHashCode() : 0;
            HashCode += (item.State != null) ? item.State.GetHashCode() : 0;
            HashCode += (item.Status != null) ? item.Status.GetHashCode() : 0;
            HashCode += (item.UniqueIdentifier != null) ? item.UniqueIdentifier.GetHashCode() : 0;
            HashCode += (item.VendorType != null) ? item.VendorType.GetHashCode() : 0;
            HashCode += (item.Zip != null) ? item.Zip.GetHashCode() : 0;
            return ((int)(HashCode % (int.MaxValue - 1)));
        }

        /// <summary>
        /// Only the unique identifier and the two parameter arrays feed the hash. Two descriptors
        /// that differ only in display name, path or menu path therefore hash the same.
        /// </summary>
        private static int GetHashCode(ReportDescriptor item)
        {
            long HashCode = 0;
            HashCode += (item.UniqueIdentifier != null) ? item.UniqueIdentifier.GetHashCode() : 0;
            HashCode += (item.SystemFilterParams != null) ? GenerateHashCode(item.SystemFilterParams) : 0;
            HashCode += (item.ReportParams != null) ? GenerateHashCode(item.ReportParams) : 0;
            return ((int)(HashCode % (int.MaxValue - 1)));
        }

        /// <summary>
        /// Combines display text, the required flag, the name, and the hash of the parameter's
        /// ToString text, so parameters that differ only in how ToString renders them still hash
        /// apart.
        /// </summary>
        private static int GetHashCode(ReportParam parameter)
        {
            long HashCode = 0;
            HashCode += (parameter.DisplayText != null) ? parameter.DisplayText.GetHashCode() : 0;
            HashCode += parameter.IsRequired.GetHashCode();
            HashCode += (parameter.Name != null) ? parameter.Name.GetHashCode() : 0;
            HashCode += parameter.ToString().GetHashCode();
            return ((int)(HashCode % (int.MaxValue - 1)));
        }

        /// <summary>
        /// Only the runtime type name feeds the hash, and only when the wrapped parameter has an
        /// entity type; otherwise the sum is 0. All such filter parameters with entity types of the
        /// same wrapper type therefore share one hash, whatever their values. SingleFilterParam
        /// must not be null.
        /// </summary>
        private static int GetHashCode(SingleValueSystemFilterParam parameter)
        {
            long HashCode = 0;
            if (parameter.SingleFilterParam.EntityType != null)
            {
                HashCode += parameter.GetType().ToString().GetHashCode();
            }
            return ((int)(HashCode & (long.MaxValue - 1)));
        }

        /// <summary>
        /// Sums the hashes of the person's non-null contact, identifier and description fields,
        /// with null fields counting 0.
        /// </summary>
        private static int GetHashCode(PersonContact item)
        {
            long HashCode = 0;
            HashCode += (item.Email != null) ? item.Email.GetHashCode() : 0;
            HashCode += (item.ExtensionData != null) ? item.ExtensionData.GetHashCode() : 0;
            HashCode += (item.Fax != null) ? item.Fax.GetHashCode() : 0;
            HashCode += (item.Name != null) ? item.Name.GetHashCode() : 0;
            HashCode += (item.Phone != null) ? item.Phone.GetHashCode() : 0;
            HashCode += (item.Status != null) ? item.Status.GetHashCode() : 0;
            HashCode += (item.UniqueIdentifier != null) ? item.UniqueIdentifier.GetHashCode() : 0;
            HashCode += (item.WebAddress != null) ? item.WebAddress.GetHashCode() : 0;
            HashCode += (item.CompanyUniqueIdentifier != null) ? item.CompanyUniqueIdentifier.GetHashCode() : 0;
            HashCode += (item.Description != null) ? item.Description.GetHashCode() : 0;
            HashCode += (item.Extension != null) ? item.Extension.GetHashCode() : 0;
            HashCode += (item.Mobile != null) ? item.Mobile.GetHashCode() : 0;
            HashCode += (item.Pager != null) ? item.Pager.GetHashCode() : 0;
            return ((int)(HashCode & (long.MaxValue - 1)));
        }
        /// <summary>
        /// Instance shortcut that passes the builder's own credentials and data folder to the
        /// static overload.
        /// </summary>
        private ReportDescriptor BuildOneReport(ReportListItemElement item, ReportClassifierForCrystal crClassifier, ref List<ErrorInformation> errors)
        {
            return BuildOneReport(item, crClassifier, ref errors, _username, _securedPassword, _dataFolderPath);
        }

        /// <summary>
        /// Static, so WorkerThreadWrapper can call it with its own classifier and credentials. It
        /// returns a full descriptor on success, a descriptor carrying an error when the design
        /// cannot be read, or null for an unsupported type.
        /// </summary>
        private static ReportDescriptor BuildOneReport(ReportListItemElement item, ReportClassifierForCrystal crClassifier, ref List<ErrorInformation> listErrors,
            string username, SecureString securedPassword, string dataFolderPath)
        {
            string displayName = item.MenuPathElement.ReportMenuItemName;
            string uniqueIdentifier = item.MenuPathElement.ReportMenuItemName;
            // The identifier pairs the application abbreviation with the menu item name.
            string id = CloudUtility.BuildUniqueIdentifier(item.MenuPathElement.ApplicationElement.ApplicationAbbreviation, displayName);

            // The END trace is written only on the success path. Every failure returns before it,
            // so a START without an END in the trace marks a report that failed.
            Trace.WriteLine("START BuildOneReport: " + id);

            bool supportsJobFilter = false;
            bool supportsVendorFilter = false;

            List<ReportParam> reportParams = new List<ReportParam>();

            // Crystal designs are read twice. First the report object supplies prompt and file
            // parameters. Then the classifier decides whether job and vendor filters apply.
            if (item.ReportType == ReportTypeEnum.Crystal)
            {
                try
                {
                    // Throws when the design cannot supply parameters, for example when a
                    // cloud-mode design points at a different data folder than the one this
                    // builder serves.
                    GenerateParameterListForCrystalReport(item.ReportPath, dataFolderPath, out reportParams);
                }
                catch (Exception ex)
                {
                    // The failure becomes an error descriptor instead of an exception, so the
                    // report still appears in the list with the design path and the exception
                    // message.
                    string error = StringResource.FailedToLoadReportError + item.ReportPath + ".\r\n" + ex.Message;
                    ErrorInformation errorInfo = new ErrorInformation(error, error);
                    return new ReportDescriptor(id, displayName, errorInfo);
                }

                // LoadReport returning false sends control to the else branch, which tells a
                // missing file apart from a file that is present but cannot be read.
                if (crClassifier.LoadReport(item.ReportPath))
                {
                    try
                    {
                        // Filters are read only when the tables validate. Otherwise both flags
                        // stay false and the report is offered without job or vendor filters.
                        if (crClassifier.ValidTables(true))
                        {
                            supportsJobFilter = crClassifier.SupportsJobFilter();
                            supportsVendorFilter = crClassifier.SupportsVendorFilter();
                        }
                    }
                    catch (Exception ex)
                    {
                        string error = StringResource.FailedToLoadReportError + item.ReportPath + ".\r\n" + ex.Message;
                        ErrorInformation errorInfo = new ErrorInformation(error, error);
                        return new ReportDescriptor(id, displayName, errorInfo);
                    }
                    finally
                    {
                        crClassifier.UnloadReport();
                    }
                }
                else
                {
                    List<ErrorInformation> errors = new List<ErrorInformation>();
                    // File.Exists decides between the not-found message, which lists the searched
                    // folders, and the invalid-design message.
                    if (!File.Exists(item.ReportPath))
                    {
                        errors.Add(GetErrorMessageReportNotFound(username, securedPassword, dataFolderPath, displayName, item.ReportPath));
                    }
                    else
                    {
                        string error = StringResource.FailedToLoadReportError
                            + String.Format(StringResource.InvalidCrystalDesignError, item.ReportPath);
                        errors.Add(new ErrorInformation(error, error));
                    }
                    return new ReportDescriptor(id, displayName, MergeErrors(errors));
                }
            }
            else if (item.ReportType == ReportTypeEnum.Solvinor)
            {
                // The other supported type. Its prompts, data-file groups and filters arrive as
                // three XML strings from GetTRParams.
                bool didLoadSuccessfully = false;
                List<string> TLErrors = new List<string>();
                List<ErrorInformation> errors = new List<ErrorInformation>();
                string paramXML;
                string fileXML;
                string filterXML;
                // Returns false when the design cannot be read. Messages it produces go into
                // TLErrors whether it succeeds or fails.
                if (TRParamBuilder.GetTRParams(item.ReportPath, out paramXML, out fileXML, out filterXML, ref TLErrors))
                {
                    // Load files
                    List<MultiSelectReportParam> multiFileSelectionList;
                    List<SingleSelectReportParam> singleFileSelectionList;
                    // The file groups are read first, but their parameters are appended after the
                    // prompts below.
                    GenerateFileListForSolvinorReport(fileXML, out multiFileSelectionList, out singleFileSelectionList);

                    // Load parameters
                    GenerateParameterListForSolvinorReport(paramXML, out reportParams);

                    // Check for filters
                    supportsJobFilter = ExtractFilterFromXML(filterXML, "JC_Job");
                    // The element names match the filter parameter names JC_Job and AP_Vendor that
                    // are built further down.
                    supportsVendorFilter = ExtractFilterFromXML(filterXML, "AP_Vendor");

                    // The resulting order is prompt parameters, then multi-select file groups,
                    // then single-select file groups.
                    foreach (MultiSelectReportParam multiParams in multiFileSelectionList)
                    {
                        reportParams.Add(multiParams);
                    }

                    foreach (SingleSelectReportParam singleParam in singleFileSelectionList)
                    {
                        reportParams.Add(singleParam);
                    }

                    didLoadSuccessfully = true;
                }
                else if (!File.Exists(item.ReportPath))
                {
                    // Messages are cleared so that a missing file reports only the not-found text
                    // with its folder list.
                    TLErrors.Clear();
                    errors.Add(GetErrorMessageReportNotFound(username, securedPassword, dataFolderPath, displayName, item.ReportPath));
                }
                else
                {
                    string error = StringResource.FailedToLoadReportError + item.ReportPath;
                    errors.Add(new ErrorInformation(error, error));
                }

                // Any message, even after GetTRParams succeeded, marks the load as failed. If
                // every message is of the ignored kind and no other error was added, MergeErrors
                // returns null and the failed descriptor carries a null error.
                if (TLErrors != null && TLErrors.Count > 0)
                {
                    didLoadSuccessfully = false;
                    foreach (string msg in TLErrors)
                    {
                        // ".rpt not found" messages are ignored
                        if (!msg.EndsWith(".rpt not found."))
                            errors.Add(new ErrorInformation(msg, msg));
                    }
                }

                if (!didLoadSuccessfully)
                    return new ReportDescriptor(id, displayName, MergeErrors(errors));
            }
            else
            {
                // The raw message names the report and its type, and the user-facing message only
                // says the type is unsupported. Both go to the caller's list, and the null return
                // makes callers leave the report out.
                listErrors.Add(new ErrorInformation("BuildOneReport failed with report: " + displayName + " - unsupported report type ("
                    + item.ReportType.ToString() + ")",
                    displayName + " is an unsupported report type."));
                return null;
            }// other report types

            // list is same for both crystal and solvinor
            var applicationName = item.MenuPathElement.ApplicationElement.ApplicationName;
            // Builds the menu path as application, optional category, then report. For example,
            // application "App", category "Cat" and report "Title" give "App > Cat > Title". With
            // an empty category the result is "App > Title".
            var categoryName = item.MenuPathElement.ReportCategoryName;
            var reportPath = item.ReportPath;
            var menuPath = applicationName + " > ";
            if (!String.IsNullOrEmpty(categoryName))
                menuPath += categoryName + " > ";
            menuPath += displayName;

            //  if we support filters, add filter param to report
            var systemFilterParams = new List<SystemFilterParam>();
            // An empty list is passed to the descriptor when neither filter applies, so
            // SystemFilterParams is never null here.
            if (supportsJobFilter || supportsVendorFilter)
            {
                systemFilterParams = new List<SystemFilterParam>();

                if (supportsJobFilter)
                {
                    var tag = new JobEntityTypeTag();
                    // Builds the filter prompt: the name matches the filter element, it is not
                    // required, its group is FILTER, it carries the entity tag, the default is
                    // empty and the maximum length is 256. The vendor prompt below follows the
                    // same shape.
                    var jobParam = new StringReportParam("JC_Job", "Select a JC Job", false, "FILTER", tag, "", 256);
                    systemFilterParams.Add(new SingleValueSystemFilterParam(jobParam));
                }

                if (supportsVendorFilter)
                {
                    var tag = new VendorEntityTypeTag();
                    var vendorParam = new StringReportParam("AP_Vendor", "Select an AP Vendor", false, "FILTER", tag, "", 256);
                    systemFilterParams.Add(new SingleValueSystemFilterParam(vendorParam));
                }
            }

            Trace.WriteLine("END BuildOneReport: " + id);
            // Successful descriptor, carrying the parameters from the Crystal or XML path and any
            // filters.
            return new ReportDescriptor(id, displayName, uniqueIdentifier,
                categoryName, applicationName, menuPath,
                reportPath, reportParams, systemFilterParams);
        }

        private static ErrorInformation MergeErrors(IEnumerable<ErrorInformation> errors)
        {
            // Joins several errors into one by concatenating the raw messages and the user-facing
            // messages separately. Null entries are skipped, and null comes back when nothing
            // remains. New objects are created, so the inputs are never changed.
            ErrorInformation merged = null;
            if (errors != null)
            {
                foreach (ErrorInformation error in errors)
                {
                    if (error == null)
                        continue;
                    if (merged == null)
                    {
                        merged = new ErrorInformation(error.RawErrorMessage, error.UserFacingErrorMessage);
                    }
                    else
                    {
                        // A newline goes in only when both sides are non-empty. For example, raw
                        // texts "A", "" and "B" merge to "A", then stay "A", then become "A\nB".
                        string rawNewline = "\n";
                        if (String.IsNullOrEmpty(merged.RawErrorMessage) || String.IsNullOrEmpty(error.RawErrorMessage))
                            rawNewline = "";
                        string frindlyNewline = "\n";
                        if (String.IsNullOrEmpty(merged.UserFacingErrorMessage) || String.IsNullOrEmpty(error.UserFacingErrorMessage))
                            frindlyNewline = "";
                        merged = new ErrorInformation(
                            merged.RawErrorMessage + rawNewline + error.RawErrorMessage,
                            merged.UserFacingErrorMessage + frindlyNewline + error.UserFacingErrorMessage);
                    }
                }
            }
            return merged;
        }

        private static void GenerateParameterListForCrystalReport(string reportPath, string dataFolderPath, out List<ReportParam> parameters)
        {
            // The list is created first, so the out parameter is set even when the design fails to
            // load. A load that returns false yields an empty list without throwing.
            parameters = new List<ReportParam>();

            Report crReportDesign = new Report();
            try
            {
                //  use Crystal to load the report
                if (crReportDesign.Load(reportPath))
                {
                    //  if report needs the MINOVIO database, ensure that the database
                    //  matches the database in the AccountServer data folder.
                    if (crReportDesign.DescriptionMode == Sage.Data.DescriptionModeEnum.CloudLabel ||
                            crReportDesign.DescriptionMode == Sage.Data.DescriptionModeEnum.CloudReference)
                    {
                        // Cloud-mode designs read a database, so the data folder behind their
                        // connection must be the folder this builder serves. An empty folder or a
                        // different folder throws, and BuildOneReport turns that into an error
                        // descriptor.
                        string reportFolder = crReportDesign.GetDataFolderForReportDSN();
                        if (string.IsNullOrEmpty(reportFolder))
                            throw new Exception(string.Format(StringResource.InvalidDataFolderForReportError, dataFolderPath));
                        // Both folders are compared as full paths, upper-cased and without a trailing
                        // backslash. For example, c:\data\co\ and C:\Data\Co both become C:\DATA\CO
                        // and match.
                        string packageFolder = Path.GetFullPath(reportFolder).ToUpperInvariant().TrimEnd('\\');
                        string serverFolder = Path.GetFullPath(dataFolderPath).ToUpperInvariant().TrimEnd('\\');
                        if (packageFolder != serverFolder)
                        {
                            throw new Exception(string.Format(StringResource.InvalidDataFolderForReportError, dataFolderPath));
                        }
                    }

                    // parameters
                    int pCount = crReportDesign.Parameters.GetParameterCount();
                    // Only parameters that still need a current value become prompts. Parameters whose
                    // value the design already supplies are skipped.
                    for (int pIndex = 0; pIndex < pCount; ++pIndex)
                    {
                        if (crReportDesign.Parameters.GetNeedsCurrentValue(pIndex))
                        {
                            //  build a descriptor for this parameter
                            string name = crReportDesign.Parameters.GetParameterName(pIndex);
                            string prompt = crReportDesign.Parameters.GetParameterPrompt(pIndex);
                            Sage.Business.Reporting.Parameters.ValueType type = crReportDesign.Parameters.GetParameterValueType(pIndex);
                            bool allowCustomValue = crReportDesign.Parameters.GetAllowCustomValue(pIndex);
                            if (crReportDesign.Parameters.GetParameterType(pIndex) == Sage.Business.Reporting.Parameters.ParameterType.DiscreteValue)
                            {
                                // Discrete parameters whose names begin with tsRange( are routed to a
                                // separate handler. The check is case-sensitive and culture-invariant.
                                if (name.StartsWith("tsRange(", false, System.Globalization.CultureInfo.InvariantCulture))
                                {
                                    AddCrystalTSRangeParameter(parameters, name, prompt, allowCustomValue, type);
                                }
                                else
                                {
                                    // Other discrete parameters become one prompt, offered as a
                                    // drop-down when the design lists more than one default value.
                                    AddCrystalDiscreteParameter(parameters, crReportDesign, pIndex, name, prompt, allowCustomValue, type);
                                }
                            }
                            else // a range value
                            {
                                // A range parameter becomes two prompts, one for the start of the
                                // range and one for the end.
                                AddCrystalRangeParameter(parameters, crReportDesign, pIndex, name, prompt, allowCustomValue, type);
                            }
                        }
                    }

                    //  add the file select boxes
                    if (crReportDesign.DescriptionMode != Sage.Data.DescriptionModeEnum.CloudLabel
                            && crReportDesign.DescriptionMode != Sage.Data.DescriptionModeEnum.CloudReference)
                    {
                        // File selection boxes are offered only for designs that are not in cloud
                        // mode. Cloud-mode designs were already tied to this data folder above.
                        Array parameterArray;
                        crReportDesign.GetAskFileList(out parameterArray);
                        // Each ask-file entry is either a bare name or a name followed by a
                        // parenthesized, comma-separated list of codes.
                        if (parameterArray != null && parameterArray.GetLength(0) > 0)
                        {
                            for (int i = 0; i < parameterArray.GetLength(0); ++i)
                            {
                                string tableName = parameterArray.GetValue(i).ToString();
                                string currentTableName = tableName;
                                List<KeyName> selectableData = new List<KeyName>();

                                // Parses an entry such as PRM(A, B). The table name becomes PRM, and
                                // the remaining text "A, B)" is split at commas into the codes A and
                                // B. An entry with no parenthesis, or one that starts with it, gets no
                                // choices and so no box.
                                int selectableBeginningIndex = tableName.IndexOf('(');
                                if (selectableBeginningIndex > 0)
                                {
                                    currentTableName = tableName.Substring(0, selectableBeginningIndex);
                                    tableName = tableName.Substring(selectableBeginningIndex + 1);

                                    selectableBeginningIndex = tableName.IndexOf(',');
                                    List<string> rawCodes = new List<string>();
                                    while (selectableBeginningIndex > 0)
                                    {
                                        string code = tableName.Substring(0, selectableBeginningIndex);
                                        code = code.Trim();
                                        rawCodes.Add(code);
                                        tableName = tableName.Remove(0, selectableBeginningIndex + 1);
                                        selectableBeginningIndex = tableName.IndexOf(',');
                                    }
                                    // After the last comma, the closing parenthesis and the spaces are
                                    // stripped, and what remains is the final code.
                                    tableName = tableName.TrimEnd(')');
                                    tableName = tableName.Trim();
                                    rawCodes.Add(tableName);

                                    List<string> fileNames = new List<string>();
                                    foreach (string code in rawCodes)
                                    {
                                        // Every code's file names are merged into one list. Duplicates
                                        // and blank names are dropped, and the list is sorted
                                        // case-insensitively in the current culture.
                                        List<string> ret = FileHelpers.GetFileNamesForFileExtensionAndCode(currentTableName, code);
                                        foreach (string s in ret)
                                        {
                                            if (!fileNames.Contains(s)
                                                    && s != "")
                                            {
                                                fileNames.Add(s);
                                            }
                                        }
                                    }
                                    fileNames.Sort(StringComparer.CurrentCultureIgnoreCase);

                                    foreach (string fileName in fileNames)
                                    {
                                        selectableData.Add(new KeyName(fileName, fileName));
                                    }
                                }

                                // More than one file always shows a box. Exactly one file shows a box
                                // only when the file extension's ask state says so. No files means no
                                // box.
                                bool showParameter = selectableData.Count > 1;
                                if (!showParameter && selectableData.Count == 1)
                                    showParameter = FileHelpers.GetAskFileStateForFileExtension(currentTableName);
                                if (showParameter)
                                {
                                    // The parameter name is <SINGLE_FILE> followed by the table name.
                                    // The prompt is the table name's first two characters plus its
                                    // file descriptor, so table names need at least two characters.
                                    string fileSelectParamName = "<SINGLE_FILE>" + currentTableName;
                                    string fileSelectParamPrompt = currentTableName.Substring(0, 2)
                                            + " " + FileHelpers.GetFileDescriptorForFileExtension(currentTableName);
                                    parameters.Add(new SingleSelectReportParam(fileSelectParamName,
                                            fileSelectParamPrompt,
                                            true, "FILES", "", selectableData, false));
                                }
                            }
                        }

                        //  add file select control for all table names
                        List<string> fileTypes = new List<string>();
                        // The types covered by ask-file entries are recorded by their first three
                        // characters, so the table loop below does not offer them a second time.
                        // Entries therefore need at least three characters.
                        if (parameterArray != null && parameterArray.Length > 0)
                        {
                            foreach (string fileType in parameterArray)
                            {
                                string shortFileType = fileType.Substring(0, 3);
                                if (!fileTypes.Contains(shortFileType))
                                {
                                    fileTypes.Add(shortFileType);
                                }
                            }
                        }

                        // Each table whose file type is not yet covered gets a box built from the
                        // default file names for that type, using the same show rule as above.
                        string[] tableNames = crReportDesign.GetTableNames(true);
                        foreach (string tableName in tableNames)
                        {
                            string fileType = crReportDesign.GetFileType(tableName);
                            // Recording the type here also stops two tables of the same type from
                            // producing two boxes.
                            if (!fileTypes.Contains(fileType))
                            {
                                fileTypes.Add(fileType);
                                List<string> fileNames = new List<string>();
                                List<string> ret = FileHelpers.GetDefaultFileNamesForFileExtension(fileType);
                                foreach (string s in ret)
                                {
                                    if (!fileNames.Contains(s)
                                            && s != "")
                                    {
                                        fileNames.Add(s);
                                    }
                                }
                                fileNames.Sort(StringComparer.CurrentCultureIgnoreCase);

                                List<KeyName> selectableData = new List<KeyName>();
                                foreach (string fileName in fileNames)
                                {
                                    selectableData.Add(new KeyName(fileName, fileName));
                                }

                                bool showParameter = selectableData.Count > 1;
                                if (!showParameter && selectableData.Count == 1)
                                    showParameter = FileHelpers.GetAskFileStateForFileExtension(fileType);
                                if (showParameter)
                                {
                                    string fileSelectParamName = "<SINGLE_FILE>" + fileType;
                                    string fileSelectParamPrompt = fileType.Substring(0, 2)
                                            + " " + FileHelpers.GetFileDescriptorForFileExtension(fileType);
                                    parameters.Add(new SingleSelectReportParam(fileSelectParamName,
                                            fileSelectParamPrompt,
                                            true, "FILES", "", selectableData, false));
                                }
                            }
                        }
                    }
                }
            }
            finally
            {
                // Releases the Crystal design once its parameters and file lists have been read.
                crReportDesign.Dispose();
            }
        }

        private static void GenerateFileListForSolvinorReport(string strFilesXML, out List<MultiSelectReportParam> multiFileSelectionList, out List<SingleSelectReportParam> singleFileSelectionList)
        {
            // Reads the data-file XML. Both out lists start empty, so a different root element
            // yields no file parameters rather than an error.
            multiFileSelectionList = new List<MultiSelectReportParam>();
            singleFileSelectionList = new List<SingleSelectReportParam>();

            System.Xml.Linq.XElement rootNode = System.Xml.Linq.XElement.Parse(strFilesXML);
            if (rootNode.Name.ToString().Equals("DataFilesUsedForReport", StringComparison.CurrentCultureIgnoreCase))
            {
                foreach (System.Xml.Linq.XElement styleNode in rootNode.Elements())
                {
                    if (styleNode.Name.ToString().Equals("DataFileSelectionGroup", StringComparison.CurrentCultureIgnoreCase))
                    {
                        // "ReportFileList"
                        System.Xml.Linq.XAttribute needUIAttrib = styleNode.Attribute("NeedUI");
                        // Only groups marked NeedUI="true" get a control. The other groups need no
                        // user choice.
                        if (needUIAttrib != null && needUIAttrib.Value.ToString().Equals("true", StringComparison.CurrentCultureIgnoreCase))
                        {
                            System.Xml.Linq.XAttribute fileGroupType = styleNode.Attribute("Name");
                            System.Xml.Linq.XAttribute minSelected = styleNode.Attribute("MinSelected");
                            System.Xml.Linq.XAttribute maxSelected = styleNode.Attribute("MaxSelected");
                            System.Xml.Linq.XAttribute multiSelectSupport = styleNode.Attribute("MultipleFilesPossible");

                            bool isAllowedMultiSelect = true;

                            // Multi-select is assumed unless MultipleFilesPossible parses as
                            // false. An unparseable value keeps the default of true.
                            if ((multiSelectSupport != null) && !(bool.TryParse(multiSelectSupport.Value,out isAllowedMultiSelect)))
                            {
                                isAllowedMultiSelect = true;
                            }

                            List<string> initSelection = new List<string>();
                            List<KeyName> validSelection = new List<KeyName>();

                            // A group missing any of Name, MinSelected, MaxSelected or
                            // MultipleFilesPossible is skipped without an error.
                            if (fileGroupType != null && minSelected != null && maxSelected != null && multiSelectSupport != null)
                            {
                                foreach (System.Xml.Linq.XElement fileNameNode in styleNode.Elements())
                                {
                                    if (fileNameNode.Name.ToString().Equals("FileName", StringComparison.CurrentCultureIgnoreCase))
                                    {
                                        System.Xml.Linq.XAttribute fileName = fileNameNode.Attribute("Name");
                                        System.Xml.Linq.XAttribute fileInitialVal = fileNameNode.Attribute("InitialValue");

                                        if (fileName != null)
                                        {
                                            // Every named file becomes a choice, with the name
                                            // used as both key and label. Its InitialValue
                                            // attribute must be present and parse as a boolean,
                                            // because bool.Parse throws otherwise.
                                            validSelection.Add(new KeyName(fileName.Value, fileName.Value));

                                            if (bool.Parse(fileInitialVal.Value))
                                            {
                                                initSelection.Add(fileName.Value);
                                            }
                                        }
                                    }
                                }

                                if (isAllowedMultiSelect)
                                {
                                    // The name is <MULTI_FILE> followed by the group name, and the
                                    // minimum and maximum counts must parse as ushort.
                                    multiFileSelectionList.Add(new MultiSelectReportParam("<MULTI_FILE>" + fileGroupType.Value,
                                            fileGroupType.Value, "FILES", initSelection, validSelection,
                                            ushort.Parse(minSelected.Value), ushort.Parse(maxSelected.Value), false));
                                }
                                else
                                {
                                    // Single-select group: it is required when MinSelected is
                                    // above zero, and it defaults to the first file marked
                                    // initial. For example, MinSelected 1 with A marked initial
                                    // and B unmarked gives a required choice that defaults to A.
                                    string fileName = "";
                                    if (initSelection != null && initSelection.Count > 0)
                                    {
                                        fileName = initSelection[0];
                                    }
                                    singleFileSelectionList.Add(new SingleSelectReportParam("<SINGLE_FILE>" + fileGroupType.Value,
                                            fileGroupType.Value, (ushort.Parse(minSelected.Value)>0), "FILES", fileName, validSelection, false));
                                }
                            }
                        }
                    }
                }
            }
        }

        private static bool ExtractFilterFromXML(string filterXML, string filterName)
        {
            // Returns true only when the filter XML has a child element named filterName whose
            // Filter attribute parses as true. An empty string, a missing element or unparseable
            // text gives false. A matching element must carry a Filter attribute.
            bool isFilterable = false;

            if (!string.IsNullOrEmpty(filterXML))
            {
                var filters = System.Xml.Linq.XElement.Parse(filterXML);
                if (filters != null)
                {
                    var job = filters.Element(filterName);
                    if (job != null)
                    {
                        bool.TryParse(job.Attribute("Filter").Value, out isFilterable);
                    }
                }
            }

            return isFilterable;
        }

        private static void GenerateParameterListForSolvinorReport(string strParamsXML, out List<ReportParam> parameters)
        {
            // Reads the prompt XML into parameters, always returning a list. Empty XML or a
            // different root element leaves the list empty.
            parameters = new List<ReportParam>();

            if (string.IsNullOrEmpty(strParamsXML))
                return;

            System.Xml.Linq.XElement rootNode = System.Xml.Linq.XElement.Parse(strParamsXML);
            if (rootNode != null && rootNode.Name != null && rootNode.Name.ToString().Equals("ReportParameters", StringComparison.CurrentCultureIgnoreCase))
            {
                foreach (System.Xml.Linq.XElement paramNode in rootNode.Elements())
                {
                    if (paramNode.Name.ToString().Equals("ReportParameter", StringComparison.CurrentCultureIgnoreCase))
                    {
                        string paramName = string.Empty;
                        string paramPrompt = string.Empty;
                        string paramType = string.Empty;
                        bool isRequired = false;

                        // Attributes are matched case-insensitively and unknown ones are ignored.
                        // IsRequired must be boolean text, because Convert.ToBoolean throws
                        // otherwise.
                        foreach (System.Xml.Linq.XAttribute attrib in paramNode.Attributes())
                        {
                            if (attrib.Name.ToString().Equals("Name", StringComparison.CurrentCultureIgnoreCase))
                            {
                                paramName = attrib.Value;
                            }
                            else if (attrib.Name.ToString().Equals("Prompt", StringComparison.CurrentCultureIgnoreCase))
                            {
                                paramPrompt = attrib.Value;
                            }
                            else if (attrib.Name.ToString().Equals("IsRequired", StringComparison.CurrentCultureIgnoreCase))
                            {
                                isRequired = Convert.ToBoolean(attrib.Value);
                            }
                            else if (attrib.Name.ToString().Equals("Type", StringComparison.CurrentCultureIgnoreCase))
                            {
                                paramType = attrib.Value;
                            }
                        }

                        // A null result, from a type that is not handled or a missing type
                        // element, is left out of the list.
                        ReportParam reportparam = GenerateSolvinorParamInfo(paramNode, paramType, paramName, paramPrompt, isRequired);
                        if (reportparam != null)
                        {
                            parameters.Add(reportparam);
                        }
                    }
                }
            }
            return;
        }

        private static ReportParam GenerateSolvinorParamInfo(System.Xml.Linq.XElement paramElement, string strParamType, string paramName, string paramPrompt, bool isRequired)
        {
            // Picks a builder from the Type attribute and then the matching child element. Type
            // values are compared exactly and case-sensitively.
            System.Xml.Linq.XElement paramTypeElem = paramElement;

            if (strParamType == "Check Box")
            {
                var boolParamTypeElem = paramTypeElem.Element("CheckBoxType");
                if ((boolParamTypeElem != null) && boolParamTypeElem.Name.ToString().Equals("CheckBoxType", StringComparison.CurrentCultureIgnoreCase))
                {
                    return GenerateSolvinorParamInfoForCheckBoxType(boolParamTypeElem, paramName, paramPrompt, isRequired);
                }
            }
            else if (strParamType == "Numeric")
            {
                var boolParamTypeElem = paramTypeElem.Element("NumericType");
                if ((boolParamTypeElem != null) && boolParamTypeElem.Name.ToString().Equals("NumericType", StringComparison.CurrentCultureIgnoreCase))
                {
                    return GenerateSolvinorParamInfoForNumericType(boolParamTypeElem, paramName, paramPrompt, isRequired);
                }
            }
            else if (strParamType == "Numeric (%)")
            {
            }
            else if (strParamType == "Date")
            {
                var dateParamTypeElem = paramTypeElem.Element("DateType");
                if ((dateParamTypeElem != null) && dateParamTypeElem.Name.ToString().Equals("DateType", StringComparison.CurrentCultureIgnoreCase))
                {
                    return GenerateSolvinorParamInfoForDateType(dateParamTypeElem, paramName, paramPrompt, isRequired);
                }
            }
            else if (strParamType == "AddlText")
            {
                var addTextParamTypeElem = paramTypeElem.Element("AddlTextType");
                if ((addTextParamTypeElem != null) && addTextParamTypeElem.Name.ToString().Equals("AddlTextType", StringComparison.CurrentCultureIgnoreCase))
                {
                    return GenerateSolvinorParamInfoForAddlTextType(paramName, paramPrompt);
                }
            }
            else if ((strParamType == "Alpha") || (strParamType == "Name") ||
                     (strParamType == "Phone") || (strParamType == "Social Security") ||
                     (strParamType == "Option Button") || (strParamType == "List"))
            {
                // For this family the Type value only opens the branch, and the first child
                // element present decides the parameter. The order tried is AlphaType, PhoneType,
                // SocialSecurityType, OptionButtonType, then ListType. A Phone parameter with an
                // AlphaType child therefore becomes a plain string parameter.
                string initValue = "";
                var alphaParamTypeElem = paramTypeElem.Element("AlphaType");
                if ((alphaParamTypeElem != null) && (alphaParamTypeElem.Name.ToString().Equals("AlphaType", StringComparison.CurrentCultureIgnoreCase)))
                {
                    return GenerateSolvinorParamInfoForAlphaType(alphaParamTypeElem, paramName, paramPrompt, isRequired);
                }

                alphaParamTypeElem = paramTypeElem.Element("PhoneType");
                if ((alphaParamTypeElem != null) && (alphaParamTypeElem.Name.ToString().Equals("PhoneType", StringComparison.CurrentCultureIgnoreCase)))
                {
                    return GenerateSolvinorParamInfoForPhoneType(alphaParamTypeElem, paramName, paramPrompt, isRequired);
                }

                alphaParamTypeElem = paramTypeElem.Element("SocialSecurityType");
                if ((alphaParamTypeElem != null) && (alphaParamTypeElem.Name.ToString().Equals("SocialSecurityType", StringComparison.CurrentCultureIgnoreCase)))
                {
                    return GenerateSolvinorParamInfoForSocialSecurityType(alphaParamTypeElem, paramName, paramPrompt, isRequired);
                }

                alphaParamTypeElem = paramTypeElem.Element("OptionButtonType");
                if ((alphaParamTypeElem != null) && (alphaParamTypeElem.Name.ToString().Equals("OptionButtonType", StringComparison.CurrentCultureIgnoreCase)))
                {
                    // Option-button parameters always receive the empty initValue above.
                    return GenerateSolvinorParamInfoForOptionButtonType(alphaParamTypeElem, paramName, paramPrompt, isRequired, initValue);
                }

                alphaParamTypeElem = paramTypeElem.Element("ListType");
                if ((alphaParamTypeElem != null) && (alphaParamTypeElem.Name.ToString().Equals("ListType", StringComparison.CurrentCultureIgnoreCase)))
                {
                    return GenerateSolvinorParamInfoForListType(alphaParamTypeElem, paramName, paramPrompt, isRequired);
                }
            }
            else if (strParamType == "Time")
            {
                var timeParamTypeElem = paramTypeElem.Element("TimeType");
                if ((timeParamTypeElem != null) && timeParamTypeElem.Name.ToString().Equals("TimeType", StringComparison.CurrentCultureIgnoreCase))
                {
                    return GenerateSolvinorParamInfoForTimeType(timeParamTypeElem, paramName, paramPrompt, isRequired);
                }
            }
            // Null when the type is not handled or its expected child element is missing.
            return null;
        }

        private static BooleanReportParam GenerateSolvinorParamInfoForCheckBoxType(System.Xml.Linq.XElement paramTypeElem, string paramName, string paramPrompt, bool isRequired)
        {
            // The check box defaults to false unless an InitialValue attribute supplies boolean
            // text.
            bool initValue = false;
            foreach (System.Xml.Linq.XAttribute attrib in paramTypeElem.Attributes())
            {
                if (attrib.Name.ToString().Equals("InitialValue", StringComparison.CurrentCultureIgnoreCase))
                {
                    initValue = Convert.ToBoolean(attrib.Value);
                }
            }
            return new BooleanReportParam(paramName, paramPrompt, isRequired, "PARAM", initValue);
        }



        private static ReportParam GenerateSolvinorParamInfoForNumericType(System.Xml.Linq.XElement paramTypeElem, string paramName, string paramPrompt, bool isRequired)
        {
            // Collects the numeric format from attributes, then derives the bounds and the sign
            // class from it.
            ushort numDigits = 0;
            bool signed = false;
            bool commas = false;
            bool leaveBlankBeforeAppendingZero = false;
            bool disallowZero = false;
            ushort decimalPlaces = 0;
            decimal rangeFrom = 0.0M;
            bool isRangeFromDefined = false;
            decimal rangeTo = 0.0M;
            bool isRangeToDefined = false;
            decimal? defaultValue = null;

            foreach (System.Xml.Linq.XAttribute attrib in paramTypeElem.Attributes())
            {
                if (attrib.Name.ToString().Equals("NumDigits", StringComparison.CurrentCultureIgnoreCase))
                {
                    numDigits = Convert.ToUInt16(attrib.Value);
                }
                else if (attrib.Name.ToString().Equals("Signed", StringComparison.CurrentCultureIgnoreCase))
                {
                    signed = Convert.ToBoolean(attrib.Value);
                }
                else if (attrib.Name.ToString().Equals("Commas", StringComparison.CurrentCultureIgnoreCase))
                {
                    commas = Convert.ToBoolean(attrib.Value);
                }
                else if (attrib.Name.ToString().Equals("LeaveBlankZero", StringComparison.CurrentCultureIgnoreCase))
                {
                    leaveBlankBeforeAppendingZero = Convert.ToBoolean(attrib.Value);
                }
                else if (attrib.Name.ToString().Equals("DisallowZero", StringComparison.CurrentCultureIgnoreCase))
                {
                    disallowZero = Convert.ToBoolean(attrib.Value);
                }
                else if (attrib.Name.ToString().Equals("DecimalPlaces", StringComparison.CurrentCultureIgnoreCase))
                {
                    decimalPlaces = Convert.ToUInt16(attrib.Value);
                }
                else if (attrib.Name.ToString().Equals("RangeOfValuesFrom", StringComparison.CurrentCultureIgnoreCase))
                {
                    rangeFrom = Convert.ToDecimal(attrib.Value);
                    isRangeFromDefined = true;
                }
                else if (attrib.Name.ToString().Equals("RangeOfValuesTo", StringComparison.CurrentCultureIgnoreCase))
                {
                    rangeTo = Convert.ToDecimal(attrib.Value);
                    isRangeToDefined = true;
                }
                else if (attrib.Name.ToString().Equals("InitialValue", StringComparison.CurrentCultureIgnoreCase))
                {
                    decimal initValue;
                    if (decimal.TryParse(attrib.Value, out initValue))
                    {
                        // The initial value is stored without its decimal point, so it is divided
                        // by 10 to the power of the decimal places. For example, 12345 with
                        // DecimalPlaces 2 gives 123.45. The divisor uses the DecimalPlaces value
                        // read so far, so that attribute must come before InitialValue in the
                        // element.
                        defaultValue = Decimal.Divide(initValue, (decimal)Math.Pow(10.0, (double)decimalPlaces));
                    }
                }
            }

            // Explicit range attributes win. Otherwise ReportUtility derives the limits from digit
            // count, decimal places, sign and the zero rule.
            decimal maxValue = (isRangeToDefined) ? rangeTo : ReportUtility.CalculateMaxValue(numDigits, decimalPlaces);
            decimal minValue = (isRangeFromDefined) ? rangeFrom : ReportUtility.CalculateMinValue(numDigits, decimalPlaces, signed, disallowZero);

            ReportParameterIntegerTypes paramType = ReportParameterIntegerTypes.Normal;
            // A range of 0 to 999 gives AbsOnly, -50 to 0 gives NegOnly and -5 to 10 gives Normal.
            // Because the first check wins, 0 to 0 gives AbsOnly.
            if (minValue >= 0 && maxValue >= 0)
            {
                paramType = ReportParameterIntegerTypes.AbsOnly;
            }
            else if (minValue <= 0 && maxValue <= 0)
            {
                paramType = ReportParameterIntegerTypes.NegOnly;
            }

            // The digit arguments are integer digits and total digits. For example, NumDigits 7
            // with DecimalPlaces 2 passes 5 and 7.
            return new DecimalReportParam(paramName, paramPrompt, isRequired, "PARAM", defaultValue, numDigits - decimalPlaces, numDigits,
                            minValue, maxValue, paramType, commas, disallowZero, leaveBlankBeforeAppendingZero);
        }

        static ReportParam GenerateSolvinorParamInfoForDateType(System.Xml.Linq.XElement paramTypeElem, string paramName, string paramPrompt, bool isRequired)
        {
            // DateEntryFormat Month_Day or Month_Year selects a partial date. Any other value
            // leaves a full date.
            bool isCurrentDate = false;
            bool isPartialDate = false;
            bool isPartialMonthDay = false; // If isPartialDate = true, false => MM/YYYY, true => MM/DD

            foreach (System.Xml.Linq.XAttribute attrib in paramTypeElem.Attributes())
            {
                if (attrib.Name.ToString().Equals("DateEntryFormat", StringComparison.CurrentCultureIgnoreCase))
                {
                    if (attrib.Value.ToString().Equals("Month_Day", StringComparison.CurrentCultureIgnoreCase))
                    {
                        isPartialDate = true;
                        isPartialMonthDay = true;
                    }
                    else if (attrib.Value.ToString().Equals("Month_Year", StringComparison.CurrentCultureIgnoreCase))
                    {
                        isPartialDate = true;
                        isPartialMonthDay = false;
                    }
                }
                else if (attrib.Name.ToString().Equals("IsCurrentDate", StringComparison.CurrentCultureIgnoreCase))
                {
                    isCurrentDate = Convert.ToBoolean(attrib.Value);
                }
            }


            var initValNode = paramTypeElem.Element("InitialValue");

            DateTime? dtInit = null;
            // An initial value is read only when the prompt does not default to the current date.
            if (!isCurrentDate && initValNode != null && initValNode.Name.ToString().Equals("InitialValue", StringComparison.CurrentCultureIgnoreCase))
            {
                // A month or day of 0 becomes 1, and a year of 0 becomes 1900. A missing Month or
                // Day attribute leaves 0, which makes the DateTime constructor below throw.
                ushort month = 0;
                ushort day = 0;
                ushort year = 1900;

                foreach (System.Xml.Linq.XAttribute attrib in initValNode.Attributes())
                {
                    if (attrib.Name.ToString().Equals("Month", StringComparison.CurrentCultureIgnoreCase))
                    {
                        month = Convert.ToUInt16(attrib.Value);
                        if (month == 0)
                            month = 1;
                    }
                    else if (attrib.Name.ToString().Equals("Day", StringComparison.CurrentCultureIgnoreCase))
                    {
                        day = Convert.ToUInt16(attrib.Value);
                        if (day == 0)
                            day = 1;
                    }
                    else if (attrib.Name.ToString().Equals("Year", StringComparison.CurrentCultureIgnoreCase))
                    {
                        year = Convert.ToUInt16(attrib.Value);
                        if (year == 0)
                            year = 1900;
                    }
                }

                try
                {
                    // An impossible date, such as Month 2 with Day 30, or a missing part throws
                    // here, and dtInit stays null.
                    dtInit = new DateTime((int)year, (int)month, (int)day, 0, 0, 0);
                }
                catch { }
            }

            // Month_Day gives a month-day parameter, Month_Year a month-year parameter, and
            // anything else a full date parameter. All three use the full DateTime range as
            // bounds.
            if (isPartialDate)
            {
                if (isPartialMonthDay)
                {
                    return new DateMonthDayReportParam(paramName, paramPrompt, isRequired, "", dtInit, DateTime.MinValue,
                            DateTime.MaxValue, isCurrentDate);
                }
                else
                {
                    return new DateMonthYearReportParam(paramName, paramPrompt, isRequired, "", dtInit, DateTime.MinValue,
                            DateTime.MaxValue, isCurrentDate);
                }
            }
            else
            {
                return new DateReportParam(paramName, paramPrompt, isRequired, "PARAM", dtInit, DateTime.MinValue,
                        DateTime.MaxValue, isCurrentDate);
            }
        }

        static InformationalTextReportParam GenerateSolvinorParamInfoForAddlTextType(string paramName, string paramPrompt)
        {
            // Informational text only, with no required flag and no default value.
            return new InformationalTextReportParam(paramName, paramPrompt, "PARAM");
        }

        private static StringReportParam GenerateSolvinorParamInfoForAlphaType(System.Xml.Linq.XElement paramTypeElem, string paramName, string paramPrompt, bool isRequired)
        {
            // MaximumChars must parse as ushort. When absent the length stays 0.
            int numMaxDigits = 0;
            string initValue = "";
            foreach (System.Xml.Linq.XAttribute attrib in paramTypeElem.Attributes())
            {
                if (attrib.Name.ToString().Equals("MaximumChars", StringComparison.CurrentCultureIgnoreCase))
                {
                    numMaxDigits = Convert.ToUInt16(attrib.Value);
                }
                else if (attrib.Name.ToString().Equals("InitialValue", StringComparison.CurrentCultureIgnoreCase))
                {
                    initValue = attrib.Value;
                }
            }
            return new StringReportParam(paramName, paramPrompt, isRequired, "PARAM", initValue, numMaxDigits);
        }

        private static PhoneNumberReportParam GenerateSolvinorParamInfoForPhoneType(System.Xml.Linq.XElement paramTypeElem, string paramName, string paramPrompt, bool isRequired)
        {
            string initValue = "";
            foreach (System.Xml.Linq.XAttribute attrib in paramTypeElem.Attributes())
            {
                if (attrib.Name.ToString().Equals("InitialValue", StringComparison.CurrentCultureIgnoreCase))
                {
                    initValue = attrib.Value;
                }
            }
            return new PhoneNumberReportParam(paramName, paramPrompt, isRequired, "PARAM", initValue);
        }

        private static SocialSecurityNumberReportParam GenerateSolvinorParamInfoForSocialSecurityType(System.Xml.Linq.XElement paramTypeElem, string paramName, string paramPrompt, bool isRequired)
        {
            // Dashes are stripped before the number is parsed. For example, 123-45-6789 becomes
            // 123456789. Text that does not parse as int gives 0.
            string initValue = "";
            foreach (System.Xml.Linq.XAttribute attrib in paramTypeElem.Attributes())
            {
                if (attrib.Name.ToString().Equals("InitialValue", StringComparison.CurrentCultureIgnoreCase))
                {
                    initValue = attrib.Value;
                    int index;
                    while ((index = initValue.IndexOfAny(new char[] { '-' })) != -1)
                    {
                        initValue = initValue.Remove(index, 1);
                    }
                }
            }
            int nDefaultSSNValue;
            if (!int.TryParse(initValue, out nDefaultSSNValue))
            {
                nDefaultSSNValue = 0;
            }
            return new SocialSecurityNumberReportParam(paramName, paramPrompt, isRequired, "PARAM", nDefaultSSNValue);
        }

        private static StringReportParam GenerateSolvinorParamInfoForOptionButtonType(System.Xml.Linq.XElement paramTypeElem, string paramName, string paramPrompt, bool isRequired, string defaultValue)
        {
            // Option buttons become free-text string parameters of length 0, with no list of
            // choices.
            return new StringReportParam(paramName, paramPrompt, isRequired, "PARAM", defaultValue, 0);
        }

        static SingleSelectReportParam GenerateSolvinorParamInfoForListType(System.Xml.Linq.XElement paramTypeElem, string paramName, string paramPrompt, bool isRequired)
        {
            // The PromptItemList child must exist. Each Item's Name becomes both key and label,
            // and the initial value is not checked against those items.
            List<KeyName> selectableData = new List<KeyName>();
            string initValue = "";
            foreach (System.Xml.Linq.XAttribute attrib in paramTypeElem.Attributes())
            {
                if (attrib.Name.ToString().Equals("InitialValue", StringComparison.CurrentCultureIgnoreCase))
                {
                    initValue = attrib.Value;
                }
            }

            var itemListElem = paramTypeElem.Element("PromptItemList");
            if (itemListElem.Name.ToString().Equals("PromptItemList", StringComparison.CurrentCultureIgnoreCase))
            {
                foreach (System.Xml.Linq.XElement itemElem in itemListElem.Elements())
                {
                    if (itemElem.Name.ToString().Equals("Item", StringComparison.CurrentCultureIgnoreCase))
                    {
                        foreach (System.Xml.Linq.XAttribute attrib in itemElem.Attributes())
                        {
                            if (attrib.Name.ToString().Equals("Name", StringComparison.CurrentCultureIgnoreCase))
                            {
                                selectableData.Add(new KeyName(attrib.Value, attrib.Value));
                            }
                        }
                    }
                }
            }
            return new SingleSelectReportParam(paramName, paramPrompt, isRequired, "PARAM", initValue, selectableData, false);
        }

        private static ReportParam GenerateSolvinorParamInfoForTimeType(System.Xml.Linq.XElement paramTypeElem, string paramName, string paramPrompt, bool isRequired)
        {
            // TypeOfTime Elapsed_Time selects an elapsed-time parameter, and any other value a
            // time of day. IsCurrentTime must parse with bool.Parse.
            TimeSpan? initTimespan = null;
            bool isElapsedTime = false;
            bool isCurrentTime = false;

            foreach (System.Xml.Linq.XAttribute attrib in paramTypeElem.Attributes())
            {
                if (attrib.Name.ToString().Equals("TypeOfTime", StringComparison.CurrentCultureIgnoreCase))
                {
                    if (attrib.Value.ToString().Equals("Elapsed_Time", StringComparison.CurrentCultureIgnoreCase))
                    {
                        isElapsedTime = true;
                    }
                }
                else if (attrib.Name.ToString().Equals("IsCurrentTime", StringComparison.CurrentCultureIgnoreCase))
                {
                    isCurrentTime = bool.Parse(attrib.Value);
                }
            }

            var initValueElem = paramTypeElem.Element("InitialValue");

            // As with dates, an initial value is read only when the prompt does not default to the
            // current time.
            if (!isCurrentTime && initValueElem != null && initValueElem.Name.ToString().Equals("InitialValue", StringComparison.CurrentCultureIgnoreCase))
            {
                ushort hours = 0;
                ushort minutes = 0;
                ushort seconds = 0;

                foreach (System.Xml.Linq.XAttribute attrib in initValueElem.Attributes())
                {
                    if (attrib.Name.ToString().Equals("Hour", StringComparison.CurrentCultureIgnoreCase))
                    {
                        hours = Convert.ToUInt16(attrib.Value);
                    }
                    else if (attrib.Name.ToString().Equals("Minute", StringComparison.CurrentCultureIgnoreCase))
                    {
                        minutes = Convert.ToUInt16(attrib.Value);
                    }
                    else if (attrib.Name.ToString().Equals("Second", StringComparison.CurrentCultureIgnoreCase))
                    {
                        seconds = Convert.ToUInt16(attrib.Value);
                    }
                }

                try
                {
                    // If building the TimeSpan throws, initTimespan stays null.
                    initTimespan = new TimeSpan((int)hours, (int)minutes, (int)seconds);
                }
                catch { }
            }

            if (isElapsedTime)
            {
                return new TimeElapsedReportParam(paramName, paramPrompt, isRequired, "PARAM", initTimespan,
                        TimeSpan.MinValue, TimeSpan.MaxValue);
            }
            else
            {
                return new TimeOfDayReportParam(paramName, paramPrompt, isRequired, "PARAM", initTimespan,
                        isCurrentTime, TimeSpan.MinValue, TimeSpan.MaxValue);
            }
        }

        private static void AddCrystalRangeParameter(List<ReportParam> root, Report report, int paramIndex,
                string name, string prompt, bool allowCustomValue, Sage.Business.Reporting.Parameters.ValueType valueType)
        {
            // Suffixes name the two halves of the range. A prompt ending in : or . takes the
            // bracketed form. For example, "Date:" gives "Date: (Start of Range)", while "Date"
            // gives "Date - Start of Range:".
            const string fromRangeSuffix = " - Start of Range:";
            const string toRangeSuffix = " - End of Range:";

            object from, to;
            // The design's default range supplies the default for each half.
            report.Parameters.GetParameterDefaultRange(paramIndex, out from, out to);

            object currentFrom, currentTo;
            report.Parameters.GetParameterCurrentRange(paramIndex, out currentFrom, out currentTo);

            string fromSuffix = fromRangeSuffix;
            string toSuffix = toRangeSuffix;
            if (prompt.EndsWith(":") || prompt.EndsWith("."))
            {
                fromSuffix = " (Start of Range)";
                toSuffix = " (End of Range)";
            }
            // The two halves are named with Start and End appended to the parameter name, so the
            // run side can pair them.
            AddSingleCrystalRangeParameter(root, name + " Start", prompt + fromSuffix, valueType, from, allowCustomValue);
            AddSingleCrystalRangeParameter(root, name + " End", prompt + toSuffix, valueType, to, allowCustomValue);
        }

        private static void AddSingleCrystalRangeParameter(List<ReportParam> root, string name, string prompt,
                Sage.Business.Reporting.Parameters.ValueType valueType, object defaultValue, bool allowCustomValue)
        {
            // The choice list holds at most one value, so CreateCrystalParameter never makes a
            // drop-down for a range end. The raw default object, not a KeyName, is passed as the
            // default.
            KeyName[] values = null;
            if (defaultValue != null)
            {
                values = new KeyName[1];
                values[0] = new KeyName(defaultValue.ToString(), defaultValue.ToString());
            }

            root.Add(CreateCrystalParameter(name, prompt, valueType, values, defaultValue, allowCustomValue, 255 /* no info in report */));
        }

        private static void AddCrystalDiscreteParameter(List<ReportParam> root, Report report, int paramIndex,
                string name, string prompt, bool allowCustomValue, Sage.Business.Reporting.Parameters.ValueType valueType)
        {
            Array parameterArray;
            // The design's default values become the choices, with a null value turned into an
            // empty entry. The first value is passed on as the default.
            report.Parameters.GetParameterDefaultValues(paramIndex, out parameterArray);

            KeyName[] values = null;
            KeyName v = null;
            if (parameterArray != null && parameterArray.GetLength(0) > 0)
            {
                values = new KeyName[parameterArray.GetLength(0)];
                int index = 0;
                foreach (object o in parameterArray)
                {
                    if (o != null)
                        values[index++] = new KeyName(o.ToString(), o.ToString());
                    else
                        values[index++] = new KeyName("", "");
                }
                v = values[0];
            }

            root.Add(CreateCrystalParameter(name, prompt, valueType, values, v, allowCustomValue, 255 /* no info in report */));
        }

        private static void AddCrystalTSRangeParameter(List<ReportParam> root, string name, string prompt,
                bool allowCustomValue, Sage.Business.Reporting.Parameters.ValueType valueType)
        {
        }

        private static ReportListElement BuildReportListElement(DataTable dtReportsForUser, InternalReportList reportList)
        {
            // Walks applications, categories and reports in order, copying every report that is
            // not special and passes the access check into one flat list. Null input gives null
            // output.
            ReportListElement reportListElement = null;

            if (reportList != null)
            {
                reportListElement = new ReportListElement();
                if (reportList.ReportApps != null)
                {
                    foreach (InternalApplication application in reportList.ReportApps)
                    {
                        if (application.Categories != null)
                        {
                            foreach (InternalCategory category in application.Categories)
                            {
                                if (category.Reports != null)
                                {
                                    foreach (InternalReport report in category.Reports)
                                    {
                                        // The access check is given the security table, which may
                                        // be null when security is off, along with the application
                                        // abbreviation and the report title.
                                        if (!IsSpecialReport(report) &&
                                                ReportDataHelpers.IsReportAccessibleToUser(dtReportsForUser, application._applAbbr, report._name) == true)
                                        {
                                            ReportListItemElement reportListItem = CreateReportListItemElement(application, category, report);
                                            reportListElement.AddReportListItemElement(reportListItem);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return reportListElement;
        }

        private static bool IsSpecialReport(InternalReport report)
        {
            // Converts the stored integer type with the same mapping that the list item element
            // uses.
            return ReportListItemElement.ReportTypeIntToEnum(report._reportType) == ReportTypeEnum.Special;
        }

        private static bool IsSpecialReport(int reportTypeInt)
        {
            return ReportListItemElement.ReportTypeIntToEnum(reportTypeInt) == ReportTypeEnum.Special;
        }

        private InternalReportList GetInternalReportList(string appAbbr, string reportTitle)
        {
            // Builds a list holding one application, one category and one report. It is null when
            // the application is not installed, the application has no designs, no title matches
            // or the matching design is special.
            InternalReportList reportList = null;

            Sage.GoldInterop.tsxInstalledApps tsxInstalled = new Sage.GoldInterop.tsxInstalledApps();
            Sage.GoldInterop.tsxInstalledApps.tsInstalledAppInfo[] appInfo = tsxInstalled.GetApplicationInfo();

            string appTitle = string.Empty;
            // The application's display title comes from the installed-application information
            // rather than from the design provider.
            if (IsAppInstalled(appAbbr, appInfo, out appTitle))
            {
                MnuDesignProvider mnu = new MnuDesignProvider();
                IDesignInfoCollection designInfos = mnu.DesignsFromAppAbbreviation(appAbbr);

                if (designInfos != null && designInfos.Count > 0)
                {
                    IDesignInfo report = null;
                    // The first design whose title matches, compared case-insensitively in the
                    // current culture, is used.
                    if (IsReportAvailable(reportTitle, designInfos, out report))
                    {
                        if (report != null && !IsSpecialReport(report.ReportType))
                        {
                            //  fill up the InternalApplication class
                            InternalApplication internalApplication = new InternalApplication();
                            internalApplication._applAbbr = appAbbr;
                            internalApplication._applName = appTitle;
                            internalApplication._numReportNames = 1;

                            InternalCategory internalCategory = new InternalCategory();
                            internalCategory._subMenu = report.SubMenu;
                            internalApplication.AddCategory(internalCategory);

                            string[] searchPaths = GetReportPathsToSearch();

                            InternalReport internalReport = new InternalReport();
                            internalReport._reportType = report.ReportType;
                            internalReport._name = report.Title;
                            // The path is resolved by the same rules as in the full list, so
                            // single and full builds find the same file.
                            internalReport._filePath = GetReportPath(report.ReportPath, searchPaths);
                            internalReport._designName = Path.GetFileName(internalReport._filePath);
                            internalCategory.AddReport(internalReport);

                            reportList = new InternalReportList();
                            reportList.AddApplication(internalApplication);
                        }
                    }
                }
            }
            return reportList;
        }

        private string GetReportPath(string reportName, string[] searchPaths)
        {
            //  add the .rpt extension if necessary
            string reportNameWithExtension = reportName;
            // Adds the .rpt extension when none is given. If the file is not at the stated path,
            // it looks in each search folder by file name. For example, C:\Old\X becomes
            // C:\Old\X.rpt, and when that file is missing the first search folder holding X.rpt
            // wins. If nothing is found, the name is returned as originally given, without the
            // added extension.
            if (!Path.HasExtension(reportName))
                reportNameWithExtension += ".rpt";

            string fileName = Path.GetFileName(reportNameWithExtension);

            if (!File.Exists(reportNameWithExtension))
            {
                //  the report isn't where the design file
                //  says it should be, so find a report
                //  with matching file name
                foreach (var searchPath in searchPaths)
                {
                    string combinedPath = Path.Combine(searchPath, fileName);
                    if (File.Exists(combinedPath))
                        return combinedPath;
                }
            }
            else
                return reportNameWithExtension;

            //  give up
            return reportName;
        }

        private string GetFileLocationForReports()
        {
            // Reads FILE_LOCATIONS from the data folder, opening it with the password in plain
            // text. It falls back to the data folder path itself.
            string location = string.Empty;

            DataFolder dataFolder = new DataFolder(_dataFolderPath, CursorMode.ServerSide, _username, CloudUtility.ToUnencryptedString(_securedPassword));
            var dt = dataFolder.Files("FILE_LOCATIONS");
            if (dt != null && dt.Rows != null)
            {
                foreach (DataRow row in dt.Rows)
                {
                    // The match is case-insensitive, and when several rows are RPT rows the last
                    // one wins.
                    if (row["FILE_ABBR"].ToString().Equals("RPT", StringComparison.CurrentCultureIgnoreCase))
                    {
                        location = row["DATA_PATH"].ToString();
                    }
                }
            }

            if (string.IsNullOrEmpty(location))
                location = _dataFolderPath;

            return location;
        }

        private static bool IsReportAvailable(string reportTitle, IDesignInfoCollection designInfos, out IDesignInfo designInfo)
        {
            // Linear scan that sets the out value only on a match and leaves it null otherwise.
            bool isAvailable = false;
            designInfo = null;

            foreach (IDesignInfo candidate in designInfos)
            {
                if (candidate.Title.Equals(reportTitle, StringComparison.CurrentCultureIgnoreCase))
                {
                    designInfo = candidate;
                    isAvailable = true;
                    break;
                }
            }

            return isAvailable;
        }

        private static bool IsAppInstalled(string appAbbr, Sage.GoldInterop.tsxInstalledApps.tsInstalledAppInfo[] appInfo, out string appDisplayName)
        {
            // The abbreviation is matched case-insensitively. The display name stays empty when no
            // match is found.
            bool isInstalled = false;

            appDisplayName = string.Empty;

            for (int index = 0; index < appInfo.Length; ++index)
            {
                if (appInfo[index].Abbreviation.Equals(appAbbr, StringComparison.CurrentCultureIgnoreCase))
                {
                    appDisplayName = appInfo[index].DisplayName;
                    isInstalled = true;
                    break;
                }
            }

            return isInstalled;
        }

        private InternalReportList GetInternalReportList()
        {
            // Builds the internal tree of every installed application's designs. It is null when
            // the provider returns no applications, and an empty list when the provider returns
            // applications but none has designs.
            InternalReportList reportList = null;

            MnuDesignProvider mnu = new MnuDesignProvider();
            //  AB contains 2 design files with the name "ABCHKI1.MNU" and this causes this crash
            mnu.AddNoEISApp("AB");
            IAppDesignInfoCollection[] appDesignCollection = mnu.InstalledDesigns();
            if (appDesignCollection != null && appDesignCollection.Length > 0)
            {
                //  build an array of paths that we will search for report
                string[] searchPaths = GetReportPathsToSearch();

                reportList = new InternalReportList();
                foreach (IAppDesignInfoCollection appDesginInfo in appDesignCollection)
                {
                    string applicationAbbreviation = appDesginInfo.AppAbbrev;
                    string applicationTitle = appDesginInfo.DisplayName;
                    IDesignInfoCollection designInfoCollection = appDesginInfo.DesignInfoCollection;
                    if (designInfoCollection != null && designInfoCollection.Count > 0)
                    {
                        InternalApplication internalApplication = new InternalApplication();
                        internalApplication._applAbbr = applicationAbbreviation;
                        internalApplication._applName = applicationTitle;
                        // The count is taken before special designs are filtered out, so it can
                        // exceed the number of reports actually added.
                        internalApplication._numReportNames = (ushort)designInfoCollection.Count;
                        foreach (IDesignInfo designInfo in designInfoCollection)
                        {
                            int reportType = designInfo.ReportType;
                            if (!IsSpecialReport(reportType))
                            {
                                string subMenu = designInfo.SubMenu;
                                string name = designInfo.Title;

                                //  find report
                                //  some designs don't have "ReportPath" but Crystal doesn't report
                                //  it as an error
                                string reportPath = string.Empty;
                                // A design without a report path still gets a path string here,
                                // and the load failure later becomes the error shown for that
                                // report.
                                reportPath = GetReportPath(designInfo.ReportPath, searchPaths);

                                // Reports are grouped under their submenu. An empty submenu is
                                // never matched, so each such report gets a category of its own.
                                InternalCategory category = FindCategory(internalApplication, subMenu);
                                if (category == null)
                                {
                                    category = new InternalCategory();
                                    category._subMenu = subMenu;
                                    internalApplication.AddCategory(category);
                                }

                                InternalReport internalReport = new InternalReport();
                                internalReport._reportType = reportType;
                                internalReport._name = name;
                                internalReport._filePath = reportPath;
                                internalReport._designName = Path.GetFileName(reportPath);
                                category.AddReport(internalReport);
                            }
                        }
                        reportList.AddApplication(internalApplication);
                    }
                }
            }
            return reportList;
        }

        private static InternalCategory FindCategory(InternalApplication app, string subMenu)
        {
            // The match is case-insensitive. A null application or an empty submenu returns null,
            // which makes the caller create a new category.
            InternalCategory category = null;

            if (app != null && !string.IsNullOrEmpty(subMenu))
            {
                if (app.Categories != null)
                {
                    foreach (InternalCategory c in app.Categories)
                    {
                        if (c._subMenu.Equals(subMenu, StringComparison.CurrentCultureIgnoreCase))
                        {
                            category = c;
                            break;
                        }
                    }
                }
            }

            return category;
        }

        private static ReportListItemElement CreateReportListItemElement(InternalApplication application, InternalCategory category, InternalReport report)
        {
            // Copies the internal application, category and report fields into the list item
            // element. The report type is converted from its stored integer form to the enum.
            ApplicationElement applicationElement = new ApplicationElement();
            applicationElement.ApplicationAbbreviation = application._applAbbr;
            applicationElement.ApplicationName = application._applName;

            MenuPathElement menuPathElement = new MenuPathElement();
            menuPathElement.ApplicationElement = applicationElement;
            menuPathElement.ReportCategoryName = category._subMenu;
            menuPathElement.ReportMenuItemName = report._name;

            ReportListItemElement item = new ReportListItemElement();
            item.MenuPathElement = menuPathElement;
            item.ReportType = ReportListItemElement.ReportTypeIntToEnum(report._reportType);
            item.ReportDesignName = report._designName;
            item.ReportPath = report._filePath;

            return item;
        }

        private static ReportParam CreateCrystalParameter(string name, string prompt, Sage.Business.Reporting.Parameters.ValueType type, IEnumerable<KeyName> selectionValues, object defaultValue, bool allowCustomValue, ushort length)
        {
            // Date bounds run from 1900-01-01 to 9999-12-31, and time bounds cover one day.
            var minDate = new DateTime(1900, 1, 1);
            var maxDate = new DateTime(9999, 12, 31);
            var minTime = new TimeSpan(0, 0, 0);
            var maxTime = new TimeSpan(23, 59, 59);

            try
            {
                // A range half passes its raw default and a discrete parameter a KeyName (empty for a null
                // default, which counts as none): the date and time branches read the raw value, the others a KeyName.
                bool isDateOrTime = type == Sage.Business.Reporting.Parameters.ValueType.Date || type == Sage.Business.Reporting.Parameters.ValueType.DateTime
                    || type == Sage.Business.Reporting.Parameters.ValueType.Time;
                if (isDateOrTime && defaultValue is KeyName)
                    defaultValue = ((KeyName)defaultValue).Name.Length == 0 ? null : type == Sage.Business.Reporting.Parameters.ValueType.Time ? (object)TimeSpan.Parse(((KeyName)defaultValue).Name) : DateTime.Parse(((KeyName)defaultValue).Name);
                else if (!isDateOrTime && defaultValue != null && !(defaultValue is KeyName))
                    defaultValue = new KeyName(defaultValue.ToString(), defaultValue.ToString());

                // More than one choice gives a required drop-down for every type except Boolean,
                // defaulting to the Name of a KeyName default.
                if ((selectionValues != null) && (selectionValues.Count() > 1) && (type != Sage.Business.Reporting.Parameters.ValueType.Boolean))
                {
                    var kn = defaultValue as KeyName;
                    return new SingleSelectReportParam(name, prompt, true, "PARAM", kn == null ? null : kn.Name, selectionValues, allowCustomValue);
                }

                switch (type)
                {
                    case Sage.Business.Reporting.Parameters.ValueType.Boolean:
                        {
                            var kn = defaultValue as KeyName;
                            // True only when the default is a KeyName whose Name parses as true. A
                            // missing default gives false.
                            return new BooleanReportParam(name, prompt, true, "PARAM", kn != null && kn.Name.Length > 0 && bool.Parse(kn.Name));
                        }
                    case Sage.Business.Reporting.Parameters.ValueType.Date:
                    case Sage.Business.Reporting.Parameters.ValueType.DateTime:
                        {
                            var isDateTime = type == Sage.Business.Reporting.Parameters.ValueType.DateTime;

                            bool useBaseDate = false;
                            // A missing default becomes 2000-01-01, and the flag tells the
                            // parameter that this base date is only a placeholder.
                            if (defaultValue == null)
                            {
                                defaultValue = new DateTime(2000, 1, 1);
                                useBaseDate = true;
                            }

                            if (isDateTime)
                            {
                                return new DateTimeReportParam(name, prompt, true, "PARAM", (DateTime)defaultValue, minDate, maxDate, useBaseDate);
                            }

                            return new DateReportParam(name, prompt, true, "PARAM", (DateTime)defaultValue, minDate, maxDate, useBaseDate);
                        }
                    case Sage.Business.Reporting.Parameters.ValueType.Time:
                        {
                            // A missing default becomes midnight, with the same placeholder flag.
                            var useBaseDate = false;
                            if (defaultValue == null)
                            {
                                defaultValue = new TimeSpan(0, 0, 0);
                                useBaseDate = true;
                            }

                            return new TimeOfDayReportParam(name, prompt, true, "PARAM", (TimeSpan)defaultValue, useBaseDate, minTime, maxTime);
                        }
                    case Sage.Business.Reporting.Parameters.ValueType.Currency:
                        {
                            var kn = defaultValue as KeyName;
                            // The default is the KeyName's Name parsed as decimal, or 0.0 when
                            // there is none. The parameter is not required and uses 2 decimal
                            // places and 12 digits.
                            var currencyDefaultValue = decimal.Parse(kn == null || kn.Name.Length == 0 ? "0.0" : kn.Name);

                            return new CurrencyReportParam(name, prompt, false, "PARAM", currencyDefaultValue, 2, 12, new decimal(-1, -1, -1, true, 0), new decimal(-1, -1, -1, false, 0), ReportParameterIntegerTypes.Normal, true, false, false);
                        }
                    case Sage.Business.Reporting.Parameters.ValueType.Number:
                        {
                            var kn = defaultValue as KeyName;
                            var doubleDefaultValue = decimal.Parse(kn == null || kn.Name.Length == 0 ? "0.0" : kn.Name);

                            return new DecimalReportParam(name, prompt, false, "PARAM", doubleDefaultValue, 2, 12, new decimal(-1, -1, -1, true, 0), new decimal(-1, -1, -1, false, 0), ReportParameterIntegerTypes.Normal, true, false, false);
                        }
                    case Sage.Business.Reporting.Parameters.ValueType.String:
                        {
                            var kn = defaultValue as KeyName;
                            // The default is the KeyName's Name, or null, and the length passed in
                            // is the maximum.
                            return new StringReportParam(name, prompt, false, "PARAM", kn == null ? null : kn.Name, length);
                        }
                }
            }
            catch (Exception ex)
            {
                // Any failure, such as a default that does not parse or cast, ends with a null
                // result, as does a value type with no case above.
                string message = ex.Message;
            }
            return null;
        }
        #endregion

        #region IDisposeable members

        /// <summary>
        /// True if this object has already been disposed.
        /// </summary>
        bool _alreadyDisposed = false;

        /// <summary>
        /// This object implements the IDisposable interface, so user's should always
        /// cleanup by calling Dispose().
        /// </summary>
        public void Dispose()
        {
            // Releases the classifier now and suppresses the finalizer, which would otherwise only
            // set the flag.
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Builds one report descriptor on a worker thread.
        /// </summary>
        private class WorkerThreadWrapper : IDisposable
        {
            /// <summary>
            /// The counter and the event are static, so they are shared by every wrapper. The event
            /// starts signalled, so a wait with nothing queued returns at once.
            /// </summary>
            static private int workCount = 0; // Number of worker threads queued that are not done
            static public System.Threading.ManualResetEvent allDoneEvent = new System.Threading.ManualResetEvent(true);

            List<ErrorInformation> _errors = new List<ErrorInformation>();

            List<string> _traces = new List<string>();

            /// <summary>
            /// Report built by the worker
            /// </summary>
            ReportDescriptor _outReport;

            /// <summary>
            /// List Item Element
            /// </summary>
            ReportListItemElement _reportListItem;

            /// <summary>
            /// ClassIfier for Crystal
            /// </summary>
            ReportClassifierForCrystal _Local_crClassifier;

            /// <summary>
            /// Dispose check
            /// </summary>
            bool _alreadyDisposed;

            string _username;
            SecureString _password;
            string _dataPath;

            /// <summary>
            /// Creating a wrapper counts it as pending and resets the event. A waiter is therefore
            /// held from creation until the last DoWork finishes.
            /// </summary>
            public WorkerThreadWrapper(ReportListItemElement reportListItem, string user, SecureString password, string datapath)
            {
                System.Threading.Interlocked.Increment(ref workCount); 
                allDoneEvent.Reset();
                _reportListItem = reportListItem;
                _username = user;
                _password = password;
                _dataPath = datapath;
                // Each worker owns its classifier, because BuildOneReport loads a design into the
                // classifier it is given and unloads it again.
                _Local_crClassifier = new ReportClassifierForCrystal();
            }
            ~WorkerThreadWrapper()
            {
                Dispose(false);
            }

            /// <summary>
            /// Builds the descriptor for the wrapped item into OutReport, Errors and Traces, then
            /// marks this worker as done. The state argument is not read.
            /// </summary>
            public void DoWork(Object state)
            {
                // Build the report description object for this report
                try
                {
                    _outReport = null;
                    _outReport = BuildOneReport(_reportListItem, _Local_crClassifier, ref _errors, _username, _password, _dataPath); 
                }
                catch (Exception ex)
                {
                    // On an exception the error and the trace both name the design and its path,
                    // then the exception details are added to both lists.
                    _errors.Add(new ErrorInformation("ReportList exception for report:" + _reportListItem.ReportDesignName + " : " + _reportListItem.ReportPath));
                    _traces.Add("Report failed to load: " + _reportListItem.ReportDesignName + " : " + _reportListItem.ReportPath);
                    CloudUtility.FormatExceptionText(ex, "ReportList exception: ", ref _errors, ref _traces);
                }

                // The counter is decremented whether the build succeeded or failed, so the event
                // is always set once the last worker finishes.
                System.Threading.Interlocked.Decrement(ref workCount);
                if (workCount == 0)
                {
                    allDoneEvent.Set(); //Signal that all threads have finished
                    if (workCount > 0) //If other threads have started decrementing meanwhile, reset it
                        allDoneEvent.Reset();
                }
            }

            public ReportDescriptor OutReport
            {
                get { return _outReport; }
            }

            public ReportListItemElement ReportListItem
            {
                get { return _reportListItem; }
            }

            public List<ErrorInformation> Errors
            {
                get { return _errors; }
            }

            public List<string> Traces
            {
                get { return _traces; }
            }

            #region IDisposable members

            /// <summary>
            /// Releases the worker's own classifier and suppresses the finalizer.
            /// </summary>
            public void Dispose()
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }

            /// <summary>
            /// Releases the Crystal classifier.
            /// </summary>
            protected virtual void Dispose(bool isDisposing)
            {
                // Repeated calls do nothing. Only an explicit Dispose releases the classifier.
                if (_alreadyDisposed)
                    return;

                if (isDisposing)
                {
                    _Local_crClassifier.Dispose();
                }

                _alreadyDisposed = true;
            }

            #endregion
        }

        /// <summary>
        /// Releases unmanaged resources.
        /// </summary>
        /// <param name="isDisposing">False when called by the finalizer (managed object
        /// references are invalid).</param>
        protected virtual void Dispose(bool isDisposing)
        {
            // Runs at most once. The classifier is disposed only on an explicit Dispose call,
            // never from the finalizer.
            if (_alreadyDisposed)
                return;

            if (isDisposing)
            {
                _crClassifier.Dispose();
            }

            _alreadyDisposed = true;
        }

        #endregion
    }
}
