/*
 * Turns cloud connector data contracts and service responses into multi-line plain text, with one
 * Generate overload per type, chosen by the compiler from the argument's static type. Response
 * formatters write a status block and pass their error and trace lists to two shared list helpers.
 * List-style responses run each entity through a per-entity formatter, close it with a numbered
 * end marker and then add a common footer. Entities with no hand-written overload go through a
 * reflection walker that lists public properties and recurses into nested objects and collections,
 * indenting two spaces per level. The class has no fields: every call builds its own StringBuilder
 * and returns a fresh string, so calls can come in any order.
 */
namespace Sage.MINOVIO.CloudIntegration
{
    using System;
    using System.Collections;
    using System.Linq;
    using System.Diagnostics;
    using System.Reflection;
    using System.Collections.Generic;
    using System.Security;
    using System.Text;
    using Sage.CRE.CloudConnector.Integration.Interfaces.DataContracts;
    using Sage.MINOVIO.CloudIntegration.Common;

    /// <summary>
    /// Holds methods to output test output
    /// </summary>
    public static class OutputText
    {
        #region Output:  CompanyContact
        /// <summary>
        /// Method to output a CompanyContact
        /// </summary>
        /// <param name="contact">CompanyContact to output.</param>
        /// <returns>String version of the CompanyContact.</returns>
        internal static string Generate(CompanyContact contact)
        {
            // Builds a fixed-order property listing for a company contact, with each scalar line
            // written as label plus value. StringBuilder.Append writes nothing for a null value,
            // so a missing property still gets its label with an empty value. A null contact
            // throws NullReferenceException, because GetType is called on it first.
            StringBuilder allPropsSB = new StringBuilder();
            // The runtime type's full name, namespace included, heads the block, so a subclass
            // instance shows its own name rather than CompanyContact.
            allPropsSB.Append("Type: ").Append(contact.GetType().ToString()).AppendLine();
            allPropsSB.Append("  UniqueIdentifier: ").Append(contact.UniqueIdentifier).AppendLine();
            allPropsSB.Append("  Name: ").Append(contact.Name).AppendLine();
            allPropsSB.Append("  Status:  ").Append(contact.Status).AppendLine();
            // The heading line is written whether or not the list exists, so a null list leaves
            // the heading with nothing under it. Each entry sits on its own line indented four
            // spaces, two deeper than the property labels.
            allPropsSB.Append("  BusinessEnterpriseType: ").AppendLine();
            if (contact.BusinessEnterpriseTypes != null)
            {
                foreach (string type in contact.BusinessEnterpriseTypes)
                {
                    allPropsSB.Append("    ").Append(type).AppendLine();
                }
            }

            // Uses the same heading-then-entries layout as the enterprise types above; for
            // example, two trades give three lines: the heading and two indented names.
            allPropsSB.Append("  Trades: ").AppendLine();
            if (contact.Trades != null)
            {
                foreach (string trade in contact.Trades)
                {
                    allPropsSB.Append("    ").Append(trade).AppendLine();
                }
            }

            allPropsSB.Append("  Region: ").Append(contact.Region).AppendLine();
            allPropsSB.Append("  Location: ").Append(contact.Location).AppendLine();
            allPropsSB.Append("  Address1: ").Append(contact.Address1).AppendLine();
            allPropsSB.Append("  Address2: ").Append(contact.Address2).AppendLine();
            allPropsSB.Append("  Address3: ").Append(contact.Address3).AppendLine();
            allPropsSB.Append("  Address4: ").Append(contact.Address4).AppendLine();
            allPropsSB.Append("  City: ").Append(contact.City).AppendLine();
            allPropsSB.Append("  State: ").Append(contact.State).AppendLine();
            // The label reads PostalCode although the value comes from the Zip property, so
            // searches over the output must use the label, not the property name.
            allPropsSB.Append("  PostalCode: ").Append(contact.Zip).AppendLine();
            allPropsSB.Append("  Country: ").Append(contact.Country).AppendLine();
            allPropsSB.Append("  Phone: ").Append(contact.Phone).AppendLine();
            allPropsSB.Append("  ExtensionData: ").Append(contact.ExtensionData).AppendLine();
            allPropsSB.Append("  Fax: ").Append(contact.Fax).AppendLine();
            allPropsSB.Append("  Email: ").Append(contact.Email).AppendLine();
            allPropsSB.Append("  WebAddress: ").Append(contact.WebAddress).AppendLine();

            return allPropsSB.ToString();
        }
        #endregion Output:  CompanyContact

        #region Output:  Job
        /// <summary>
        /// Method to output a Job
        /// </summary>
        /// <param name="contact">Job to output.</param>
        /// <returns>String version of the Job.</returns>
        internal static string Generate(Job contact)
        {
            // Uses the same label-value layout as the company contact but has no list properties,
            // so every line is a single scalar; the parameter keeps the name contact.
            StringBuilder allPropsSB = new StringBuilder();
            allPropsSB.Append("Type: ").Append(contact.GetType().ToString()).AppendLine();
            allPropsSB.Append("  UniqueIdentifier: ").Append(contact.UniqueIdentifier).AppendLine();
            allPropsSB.Append("  Name: ").Append(contact.Name).AppendLine();
            allPropsSB.Append("  Description: ").Append(contact.Description).AppendLine();
            allPropsSB.Append("  Status:  ").Append(contact.Status).AppendLine();
            allPropsSB.Append("  Address1: ").Append(contact.Address1).AppendLine();
            allPropsSB.Append("  Address2: ").Append(contact.Address2).AppendLine();
            allPropsSB.Append("  City: ").Append(contact.City).AppendLine();
            allPropsSB.Append("  State: ").Append(contact.State).AppendLine();
            allPropsSB.Append("  Zip: ").Append(contact.Zip).AppendLine();
            allPropsSB.Append("  Country: ").Append(contact.Country).AppendLine();
            allPropsSB.Append("  Mobile: ").Append(contact.Mobile).AppendLine();
            allPropsSB.Append("  Phone: ").Append(contact.Phone).AppendLine();
            allPropsSB.Append("  ExtensionData: ").Append(contact.ExtensionData).AppendLine();
            allPropsSB.Append("  Fax: ").Append(contact.Fax).AppendLine();
            return allPropsSB.ToString();
        }
        #endregion Output:  Job

        #region Output:  Vendor
        /// <summary>
        /// Method to output a Vendor
        /// </summary>
        /// <param name="contact">Vendor to output.</param>
        /// <returns>String version of the Vendor.</returns>
        internal static string Generate(Vendor contact)
        {
            // Mirrors the job listing, adding the parent company (taken from
            // CompanyContactIdentifier) and the vendor type after the identifier and description.
            StringBuilder allPropsSB = new StringBuilder();
            allPropsSB.Append("Type: ").Append(contact.GetType().ToString()).AppendLine();
            allPropsSB.Append("  UniqueIdentifier: ").Append(contact.UniqueIdentifier).AppendLine();
            allPropsSB.Append("  ParentCompany: ").Append(contact.CompanyContactIdentifier).AppendLine();
            allPropsSB.Append("  Name: ").Append(contact.Name).AppendLine();
            allPropsSB.Append("  Description: ").Append(contact.Description).AppendLine();
            allPropsSB.Append("  VendorType: ").Append(contact.VendorType).AppendLine();
            allPropsSB.Append("  Status:  ").Append(contact.Status).AppendLine();
            allPropsSB.Append("  Address1: ").Append(contact.Address1).AppendLine();
            allPropsSB.Append("  Address2: ").Append(contact.Address2).AppendLine();
            allPropsSB.Append("  City: ").Append(contact.City).AppendLine();
            allPropsSB.Append("  State: ").Append(contact.State).AppendLine();
            allPropsSB.Append("  Zip: ").Append(contact.Zip).AppendLine();
            allPropsSB.Append("  Country: ").Append(contact.Country).AppendLine();
            allPropsSB.Append("  Mobile: ").Append(contact.Mobile).AppendLine();
            allPropsSB.Append("  Phone: ").Append(contact.Phone).AppendLine();
            allPropsSB.Append("  ExtensionData: ").Append(contact.ExtensionData).AppendLine();
            allPropsSB.Append("  Fax: ").Append(contact.Fax).AppendLine();
            return allPropsSB.ToString();
        }
        #endregion Output:  Vendor

        #region Output:  PersonContact
        /// <summary>
        /// Method to output a PersonContact
        /// </summary>
        /// <param name="contact">PersonContact to output.</param>
        /// <returns>String version of the PersonContact.</returns>
        internal static string Generate(PersonContact contact)
        {
            // The ParentCompany line is filled from CompanyUniqueIdentifier, and Email is written
            // under the EmailAddress label.
            StringBuilder allPropsSB = new StringBuilder();
            allPropsSB.Append("Type: ").Append(contact.GetType().ToString()).AppendLine();
            allPropsSB.Append("  UniqueIdentifier: ").Append(contact.UniqueIdentifier).AppendLine();
            allPropsSB.Append("  ParentCompany: ").Append(contact.CompanyUniqueIdentifier).AppendLine();
            allPropsSB.Append("  Name: ").Append(contact.Name).AppendLine();
            allPropsSB.Append("  Description: ").Append(contact.Description).AppendLine();
            allPropsSB.Append("  Status:  ").Append(contact.Status).AppendLine();
            allPropsSB.Append("  BusinessEnterpriseType: ").AppendLine();
            allPropsSB.Append("  Phone: ").Append(contact.Phone).AppendLine();
            allPropsSB.Append("  Extension: ").Append(contact.Extension).AppendLine();
            allPropsSB.Append("  ExtensionData: ").Append(contact.ExtensionData).AppendLine();
            allPropsSB.Append("  Fax: ").Append(contact.Fax).AppendLine();
            allPropsSB.Append("  Mobile: ").Append(contact.Mobile).AppendLine();
            allPropsSB.Append("  Pager: ").Append(contact.Pager).AppendLine();
            allPropsSB.Append("  EmailAddress: ").Append(contact.Email).AppendLine();
            allPropsSB.Append("  WebAddress: ").Append(contact.WebAddress).AppendLine();

            return allPropsSB.ToString();
        }
        #endregion Output:  PersonContact

        #region Output:  ValidApplicationAdministratorResponse
        /// <summary>
        /// Method to retrieve the Application Administrator validation response as a string.
        /// </summary>
        /// <param name="response">The ValidApplicationAdministratorResponse.</param>
        /// <param name="username">The username.</param>
        /// <param name="password">The password.</param>
        /// <returns>The ValidApplicationAdministratorResponse as a string.</returns>
        public static string Generate(ValidApplicationAdministratorResponse response, string username, SecureString password)
        {
            // Credential-style responses all start with the same two lines: the user name
            // upper-cased with the current culture, then a fixed run of asterisks. The password
            // argument's contents are not read. The username must be non-null, because ToUpper is
            // called on it.
            StringBuilder sb = new StringBuilder();
            sb.Append("Username: ").Append(username.ToUpper()).AppendLine();
            sb.Append("Password: ").Append("********").AppendLine();
            // Booleans render as Yes/No here, whereas the list-style formatters further down
            // append the bool directly and print True/False.
            sb.Append("Success? ").Append(response.Succeeded ? "Yes" : "No").AppendLine();
            sb.Append("Valid Application Administrator? ").Append(response.IsValid ? "Yes" : "No").AppendLine();
            // Errors and traces go to the two list helpers, which return an empty string for a
            // null list, so a response with neither adds no further lines.
            sb.Append(OutputText.Generate("  Error: ", response.Errors));
            sb.Append(OutputText.Generate("  Warning/Trace: ", response.Traces));
            return sb.ToString();
        }
        #endregion

        #region Output:  ValidCredentialsResponse
        /// <summary>
        /// Method to retrieve the credentials validation response as a string.
        /// </summary>
        /// <param name="response">The ValidCredentialsResponse.</param>
        /// <param name="username">The username.</param>
        /// <param name="password">The password.</param>
        /// <returns>The ValidCredentialsResponse as a string.</returns>
        public static string Generate(ValidCredentialsResponse response, string username, SecureString password)
        {
            // Same layout as the administrator check; only the label on the fourth line differs.
            StringBuilder sb = new StringBuilder();
            sb.Append("Username: ").Append(username.ToUpper()).AppendLine();
            sb.Append("Password: ").Append("********").AppendLine();
            sb.Append("Success? ").Append(response.Succeeded ? "Yes" : "No").AppendLine();
            sb.Append("Valid Credentials? ").Append(response.IsValid ? "Yes" : "No").AppendLine();
            sb.Append(OutputText.Generate("  Error: ", response.Errors));
            sb.Append(OutputText.Generate("  Warning/Trace: ", response.Traces));

            return sb.ToString();
        }
        #endregion

        #region Output:  ValidConnectionsForCredentialsResponse
        /// <summary>
        /// Method to retrieve the ValidConnectionsForCredentialsResponse as a string.
        /// </summary>
        /// <param name="response">The ValidConnectionsForCredentialsResponse.</param>
        /// <param name="username">The username.</param>
        /// <param name="password">The password.</param>
        /// <returns>The ValidConnectionsForCredentialsResponse as a string.</returns>
        public static string Generate(ValidConnectionsForCredentialsResponse response, string username, SecureString password)
        {
            // Between the Success line and the error list, the connection formatter writes its own
            // header, which repeats the user name when security is enabled, so the name can appear
            // twice.
            StringBuilder sb = new StringBuilder();
            sb.Append("Username: ").Append(username.ToUpper()).AppendLine();
            sb.Append("Password: ").Append("********").AppendLine();
            sb.Append("Success? ").Append(response.Succeeded ? "Yes" : "No").AppendLine();
            // Passes on the same username and password so that the nested header matches the lines
            // above.
            sb.Append(OutputText.Generate(response.Connections, username, password));
            sb.Append(OutputText.Generate("  Error: ", response.Errors));
            sb.Append(OutputText.Generate("  Warning/Trace: ", response.Traces));
            return sb.ToString();
        }
        #endregion

        #region Output: ApplicationAdministratorCredentialsRequiredResponse
        /// <summary>
        /// Method to retrieve the ApplicationAdministratorCredentialsRequiredResponse as a string.
        /// </summary>
        /// <param name="response">The ApplicationAdministratorCredentialsRequiredResponse.</param>
        /// <returns>The ApplicationAdministratorCredentialsRequiredResponse response as a string.</returns>
        public static string Generate(ApplicationAdministratorCredentialsRequiredResponse response)
        {
            // Status-only responses carry no user details; the layout is Success, then one flag as
            // Yes/No, then errors and traces.
            StringBuilder sb = new StringBuilder();
            sb.Append("Success? ").Append(response.Succeeded ? "Yes" : "No").AppendLine();
            sb.Append("Is Required? ").Append(response.IsRequired ? "Yes" : "No").AppendLine();
            sb.Append(OutputText.Generate("  Error: ", response.Errors));
            sb.Append(OutputText.Generate("  Warning/Trace: ", response.Traces));
            return sb.ToString();
        }
        #endregion Output: ApplicationAdministratorCredentialsRequiredResponse

        #region Output: ValidateConnectionResponse
        /// <summary>
        /// Method to retrieve the ValidateConnectionResponse as a string.
        /// </summary>
        /// <param name="response">The ValidateConnectionResponse.</param>
        /// <returns>The ValidateConnectionResponse response as a string.</returns>
        public static string Generate(ValidateConnectionResponse response)
        {
            // Same status layout as the administrator-required response, reporting the
            // connection-valid flag instead.
            StringBuilder sb = new StringBuilder();
            sb.Append("Success? ").Append(response.Succeeded ? "Yes" : "No").AppendLine();
            sb.Append("Is Connection Valid? ").Append(response.IsValidConnection ? "Yes" : "No").AppendLine();
            sb.Append(OutputText.Generate("  Error: ", response.Errors));
            sb.Append(OutputText.Generate("  Warning/Trace: ", response.Traces));
            return sb.ToString();
        }
        #endregion Output: ValidateConnectionResponse

        #region Output:  GetInterfaceVersionResponse
        /// <summary>
        /// Method to retrieve the GetInterfaceVersionResponse as a string.
        /// </summary>
        /// <param name="response">The GetInterfaceVersionResponse.</param>
        /// <returns>The GetInterfaceVersionResponse response as a string.</returns>
        public static string Generate(GetInterfaceVersionResponse response)
        {
            // The version is appended after its label; a null version leaves the label with
            // nothing after it.
            StringBuilder sb = new StringBuilder();
            sb.Append("Success? ").Append(response.Succeeded ? "Yes" : "No").AppendLine();
            sb.Append("Version: ").Append(response.InterfaceVersion).AppendLine();
            sb.Append(OutputText.Generate("  Error: ", response.Errors));
            sb.Append(OutputText.Generate("  Warning/Trace: ", response.Traces));
            return sb.ToString();
        }
        #endregion Output:  GetInterfaceVersionResponse

        #region Output: GetProductVersionResponse
        /// <summary>
        /// Method to retrieve the GetProductVersionResponse as a string.
        /// </summary>
        /// <param name="response">The GetProductVersionResponse.</param>
        /// <returns>The GetProductVersionResponse response as a string.</returns>
        public static string Generate(GetProductVersionResponse response)
        {
            // Product-version counterpart of the interface-version formatter, with the same line
            // order.
            StringBuilder sb = new StringBuilder();
            sb.Append("Success? ").Append(response.Succeeded ? "Yes" : "No").AppendLine();
            sb.Append("Version: ").Append(response.ProductVersion).AppendLine();
            sb.Append(OutputText.Generate("  Error: ", response.Errors));
            sb.Append(OutputText.Generate("  Warning/Trace: ", response.Traces));
            return sb.ToString();
        }
        #endregion Output: GetProductVersionResponse

        #region Output:  Traces
        /// <summary>
        /// Method to String.concatenate traces provided.
        /// </summary>
        /// <param name="header">Value to display before each trace.</param>
        /// <param name="traces">An enumerable object of traces.</param>
        /// <returns>The given enumerable of traces concatenated into a string.</returns>
        public static string Generate(string header, IEnumerable<string> traces)
        {
            // Writes one line per trace, each prefixed with the header exactly as given; callers
            // supply their own indentation and trailing space. Null or empty input yields an empty
            // string, never null, so callers can append the result unconditionally. For example,
            // header "X: " and traces {"a","b"} give "X: a" and "X: b" on two lines.
            StringBuilder sb = new StringBuilder();
            if (traces != null)
            {
                foreach (string trace in traces)
                {
                    sb.Append(header).Append(trace).AppendLine();
                }
            }
            return sb.ToString();
        }
        #endregion Output:  Traces

        #region Output:  Errors
        /// <summary>
        /// Method to String.concatenate errors provided.
        /// </summary>
        /// <param name="header">Value to display before each error.</param>
        /// <param name="errors">An enumerable object of errors.</param>
        /// <returns>The given enumerable of errors concatenated into a string.</returns>
        public static string Generate(string header, IEnumerable<ErrorInformation> errors)
        {
            // For each error, the user-facing message wins when it is non-empty; only otherwise is
            // the raw message used, so an entry with both set shows just the user-facing text. If
            // the raw message is also null, the line holds only the header, because concatenating
            // null adds nothing.
            StringBuilder sb = new StringBuilder();
            if (errors != null)
            {
                foreach (ErrorInformation ex in errors)
                {
                    // string.IsNullOrEmpty treats null and "" alike, so an empty user-facing
                    // message falls back to the raw one rather than printing a bare header.
                    if (!string.IsNullOrEmpty(ex.UserFacingErrorMessage))
                    {
                        sb.AppendLine(header + ex.UserFacingErrorMessage);
                    }
                    else
                    {
                        sb.AppendLine(header + ex.RawErrorMessage);
                    }
                }
            }

            return sb.ToString();
        }
        #endregion Output:  Errors

        #region Output:  Connection
        /// <summary>
        /// Method to output a Connection
        /// </summary>
        /// <param name="companies">An array of connections to return as a string.</param>
        /// <param name="username">The username.</param>
        /// <param name="password">The password.</param>
        /// <returns>String version of a connection.</returns>
        public static string Generate(Connection[] companies, string username, SecureString password)
        {
            // The header reads "Data Folder List" and adds "for USER, ********" only when
            // CloudUtility reports security enabled. The colon and a blank line follow in both
            // cases, e.g. "Data Folder List for ADMIN, ********:".
            StringBuilder sb = new StringBuilder();
            sb.Append("Data Folder List ");
            if (CloudUtility.IsSecurityEnabled())
            {
                sb.Append("for ").Append(username.ToUpper()).Append(", ").Append("********");
            }

            sb.Append(":").AppendLine().AppendLine();
            // GetLength(0) on a one-dimensional array equals its Length, so null and empty arrays
            // both get the no-access sentence instead of an empty list.
            if (companies == null || companies.GetLength(0) == 0)
            {
                sb.Append("This user does not have access to any data folders.").AppendLine();
            }
            else
            {
                // Each connection takes three lines plus a blank separator: the name, the raw
                // connection information under the Path label, and the displayable form.
                foreach (Connection company in companies)
                {
                    sb.Append("Name = ").Append(company.Name).AppendLine();
                    sb.Append("Path = ").Append(company.ConnectionInformation).AppendLine();
                    sb.Append("Display path = ").Append(company.DisplayableConnectionInformation).AppendLine().AppendLine();
                }
            }
            return sb.ToString();
        }
        #endregion Output:  Connection

        #region Output:  RequestReportResponse
        /// <summary>
        /// Method to output a requested report
        /// </summary>
        /// <param name="reportResponse">RequestReportResponse to output.</param>
        /// <returns>String version of the requested report.</returns>
        public static string Generate(RequestReportResponse reportResponse)
        {
            // Starts with a blank line and prints Success through bool.ToString, so it reads True
            // or False; the errors and traces follow.
            StringBuilder allPropsSB = new StringBuilder();
            allPropsSB.AppendLine()
                .Append("Success: ").Append(reportResponse.Succeeded.ToString())
                .AppendLine();

            allPropsSB.Append(OutputText.Generate("  Error: ", reportResponse.Errors));
            allPropsSB.Append(OutputText.Generate("  Warning/Trace: ", reportResponse.Traces));
            return allPropsSB.ToString();
        }
        #endregion Output:  RequestReportResponse

        #region Output:  GetJobsResponse
        /// <summary>
        /// Method to output a GetJobsResponse
        /// </summary>
        /// <param name="jobResponse">GetJobsResponse to output.</param>
        /// <returns>String version of the GetJobsResponse.</returns>
        public static string Generate(GetJobsResponse jobResponse)
        {
            // Each job goes through the hand-written Job overload, because a non-generic exact
            // match wins over the generic Generate<T>. Each job is followed by an end marker
            // numbered from 1.
            StringBuilder allPropsSB = new StringBuilder();
            if (jobResponse.Jobs != null)
            {
                int jobCount = 0;
                foreach (Job job in jobResponse.Jobs)
                {
                    allPropsSB.Append(OutputText.Generate(job));
                    jobCount++;
                    allPropsSB.Append("End of job ").Append(jobCount.ToString());
                    allPropsSB.AppendLine().AppendLine();
                }
            }

            // After the entities comes a fixed footer: Success, then an error section or "No
            // Errors.", then a trace section or "No Traces / Warnings.", then an optional
            // no-changes note, and finally the hash value.
            allPropsSB.AppendLine();
            allPropsSB.Append("Success: ");
            allPropsSB.Append(jobResponse.Succeeded).AppendLine();
            // Null and zero-length error arrays are treated alike, and a non-empty list gets a
            // blank line first. Errors here use the unindented "Error: " header, while the vendor
            // and contact formatters indent theirs by two spaces.
            if (jobResponse.Errors == null || jobResponse.Errors.Length == 0)
            {
                allPropsSB.AppendLine("No Errors.");
            }
            else
            {
                allPropsSB.AppendLine();
                allPropsSB.Append(OutputText.Generate("Error: ", jobResponse.Errors));
            }

            if (jobResponse.Traces == null || jobResponse.Traces.Count == 0)
            {
                allPropsSB.AppendLine("No Traces / Warnings.");
            }
            else
            {
                allPropsSB.AppendLine();
                allPropsSB.Append(OutputText.Generate("  Warning/Trace: ", jobResponse.Traces));
            }

            // Only a true NoChangesDetected adds the note; false adds nothing, not even a blank
            // line.
            if (jobResponse.NoChangesDetected)
            {
                allPropsSB.AppendLine();
                allPropsSB.AppendLine("No Changes Detected.");
            }

            allPropsSB.AppendLine();
            allPropsSB.Append("Hash value: ");
            // The hashed token ends the text with no trailing newline, so a caller appending more
            // output needs its own line break first.
            allPropsSB.Append(jobResponse.HashedToken);
            return allPropsSB.ToString();
        }
        #endregion Output:  GetJobsResponse

        #region Output:  GetVendorsResponse
        /// <summary>
        /// Method to output a GetVendorsResponse
        /// </summary>
        /// <param name="vendorResponse">GetVendorsResponse to output.</param>
        /// <returns>String version of the GetVendorsResponse.</returns>
        public static string Generate(GetVendorsResponse vendorResponse)
        {
            StringBuilder allPropsSB = new StringBuilder();
            if (vendorResponse.Vendors != null)
            {
                int vendorCount = 0;
                foreach (Vendor vendor in vendorResponse.Vendors)
                {
                    allPropsSB.Append(OutputText.Generate(vendor));
                    vendorCount++;
                    allPropsSB.Append("End of vendor ").Append(vendorCount.ToString());
                    allPropsSB.AppendLine().AppendLine();
                }
            }

            allPropsSB.AppendLine();
            allPropsSB.Append("Success: ");
            allPropsSB.Append(vendorResponse.Succeeded).AppendLine();
            if (vendorResponse.Errors == null || vendorResponse.Errors.Length == 0)
            {
                allPropsSB.AppendLine("No Errors.");
            }
            else
            {
                allPropsSB.AppendLine();
                allPropsSB.Append(OutputText.Generate("  Error: ", vendorResponse.Errors));
            }

            if (vendorResponse.Traces == null || vendorResponse.Traces.Count == 0)
            {
                allPropsSB.AppendLine("No Traces / Warnings.");
            }
            else
            {
                allPropsSB.AppendLine();
                allPropsSB.Append(OutputText.Generate("  Warning/Trace: ", vendorResponse.Traces));
            }

            if (vendorResponse.NoChangesDetected)
            {
                allPropsSB.AppendLine();
                allPropsSB.AppendLine("No Changes Detected.");
            }

            allPropsSB.AppendLine();
            allPropsSB.Append("Hash value: ");
            allPropsSB.Append(vendorResponse.HashedToken);
            return allPropsSB.ToString();
        }
        #endregion Output:  GetVendorsResponse

        #region Output:  GetContactsResponse
        /// <summary>
        /// Method to output a GetContactsResponse
        /// </summary>
        /// <param name="contactResponse">GetContactsResponse to output.</param>
        /// <returns>String version of the GetContactsResponse.</returns>
        public static string Generate(GetContactsResponse contactResponse)
        {
            // Person contacts come first, then company contacts, each numbered separately from 1,
            // so "End of Person contact 1" and "End of Company contact 1" can both appear.
            StringBuilder allPropsSB = new StringBuilder();
            if (contactResponse.PersonContacts != null)
            {
                int personCount = 0;
                foreach (PersonContact person in contactResponse.PersonContacts)
                {
                    allPropsSB.Append(OutputText.Generate(person));
                    personCount++;
                    allPropsSB.Append("End of Person contact ").Append(personCount.ToString());
                    allPropsSB.AppendLine().AppendLine();
                }
            }

            if (contactResponse.CompanyContacts != null)
            {
                int companyCount = 0;
                foreach (CompanyContact company in contactResponse.CompanyContacts)
                {
                    allPropsSB.Append(OutputText.Generate(company));
                    companyCount++;
                    allPropsSB.Append("End of Company contact ").Append(companyCount.ToString());
                    allPropsSB.AppendLine().AppendLine();
                }
            }

            allPropsSB.AppendLine();
            allPropsSB.Append("Success: ");
            allPropsSB.Append(contactResponse.Succeeded).AppendLine();
            if (contactResponse.Errors == null || contactResponse.Errors.Length == 0)
            {
                allPropsSB.AppendLine("No Errors.");
            }
            else
            {
                allPropsSB.AppendLine();
                allPropsSB.Append(OutputText.Generate("  Error: ", contactResponse.Errors));
            }

            // Unlike the other list formatters, traces here go under one "Traces / Warnings: "
            // heading, and each is printed as is with no per-line prefix.
            if (contactResponse.Traces == null || contactResponse.Traces.Count == 0)
            {
                allPropsSB.AppendLine("No Traces / Warnings.");
            }
            else
            {
                allPropsSB.AppendLine();
                allPropsSB.AppendLine("Traces / Warnings: ");
                foreach (string trace in contactResponse.Traces)
                {
                    allPropsSB.AppendLine(trace);
                }
            }

            if (contactResponse.NoChangesDetected)
            {
                allPropsSB.AppendLine();
                allPropsSB.AppendLine("No Changes Detected.");
            }

            allPropsSB.AppendLine();
            allPropsSB.Append("Hash value: ");
            allPropsSB.Append(contactResponse.HashedToken);
            return allPropsSB.ToString();
        }
        #endregion Output:  GetContactsResponse

        #region Output: EntityContainer<T>
        /// <summary>
        /// Generate the output for an EntityContainer<T>.
        /// </summary>
        /// <typeparam name="T">Type of EntityContainer<T> </typeparam>
        /// <param name="responseObj">The EntityContainer<T>.</param>
        /// <returns>String representation of theEntityContainer<T>.</returns>
        public static string Generate<T>(EntityContainer<T> responseObj)
        {
            // Entities are formatted through the reflection-based Generate<T>. The explicit type
            // argument leaves only the generic overloads as candidates, so the output follows the
            // public properties of each runtime type rather than the hand-written Job or Vendor
            // layouts.
            StringBuilder allPropsSB = new StringBuilder();
            // A null or empty entity array skips straight to the footer, which otherwise matches
            // the job formatter's footer.
            if (responseObj.Entities != null && responseObj.Entities.Length > 0)
            {
                int count = 0;
                string typeName = string.Empty;
                foreach (T entity in responseObj.Entities)
                {
                    // Only the first entity's runtime type name is captured, and every end marker
                    // reuses it; with T = Job the markers read "End of Job 1", "End of Job 2".
                    if (count == 0)
                    {
                        typeName = entity.GetType().Name;
                    }

                    allPropsSB.Append(OutputText.Generate<T>(entity));
                    count++;
                    allPropsSB.Append("End of ").Append(typeName).Append(" ").Append(count.ToString());
                    allPropsSB.AppendLine().AppendLine();
                }
            }

            allPropsSB.AppendLine();
            allPropsSB.Append("Success: ");
            allPropsSB.Append(responseObj.Succeeded).AppendLine();
            if (responseObj.Errors == null || responseObj.Errors.Length == 0)
            {
                allPropsSB.AppendLine("No Errors.");
            }
            else
            {
                allPropsSB.AppendLine();
                allPropsSB.Append(OutputText.Generate("Error: ", responseObj.Errors));
            }

            if (responseObj.Traces == null || responseObj.Traces.Count == 0)
            {
                allPropsSB.AppendLine("No Traces / Warnings.");
            }
            else
            {
                allPropsSB.AppendLine();
                allPropsSB.Append(OutputText.Generate("  Warning/Trace: ", responseObj.Traces));
            }

            if (responseObj.NoChangesDetected)
            {
                allPropsSB.AppendLine();
                allPropsSB.AppendLine("No Changes Detected.");
            }

            allPropsSB.AppendLine();
            allPropsSB.Append("Hash value: ");
            allPropsSB.Append(responseObj.HashedToken);
            return allPropsSB.ToString();
        }
        #endregion Output: EntityContainer<T>

        #region Output: Generic entity
        /// <summary>Generates entity.</summary>
        /// <typeparam name="T">Type of entity</typeparam>
        /// <param name="entity">The Entity to generate.</param>
        /// <returns>A formatted string containing all the values of the entity.</returns>
        public static string Generate<T>(T entity)
        {
            // Top-level entry for reflection output. Indentation starts at zero, so the Type line
            // sits at column 0 and property lines at column 2.
            int spacesToIndent = 0;
            return OutputText.GenerateEntity<T>(entity, spacesToIndent);
        }

        /// <summary>Generates entity.</summary>
        /// <typeparam name="T">Type of entity</typeparam>
        /// <param name="entity">The Entity to generate.</param>
        /// <param name="spacesToIndent">The number of spaces to indent.</param>
        /// <returns>A formatted string containing all the values of the entity.</returns>
        public static string GenerateIndented<T>(T entity, int spacesToIndent)
        {
            // Produces the same output shifted right by spacesToIndent; the posting-response
            // formatter passes 2 to nest entities under its section headers.
            return OutputText.GenerateEntity<T>(entity, spacesToIndent);
        }

        /// <summary>Generates entity.</summary>
        /// <typeparam name="T">Type of entity</typeparam>
        /// <param name="entity">The Entity to generate.</param>
        /// <param name="spacesToIndent">The number of spaces to indent.</param>
        /// <returns>A formatted string containing all the values of the entity.</returns>
        private static string GenerateEntity<T>(T entity, int spacesToIndent)
        {
            // Three indentation levels are used: prefix for the Type line, prefixPropDepth two
            // spaces deeper for property lines, and two more for string-list items. With
            // spacesToIndent 0 these are columns 0, 2 and 4. A negative spacesToIndent makes the
            // string constructor throw ArgumentOutOfRangeException.
            string prefix = new string(' ', spacesToIndent);
            string prefixPropDepth = new string(' ', 2 + spacesToIndent);
            StringBuilder stringBuilder = new StringBuilder();
            // A null entity writes a diagnostic trace message and a placeholder line at property
            // depth instead of throwing, so a null entry in a posting list still produces a block.
            if (entity == null)
            {
                Trace.WriteLine("!!!null object in OutputText.GenerateEntity<T>");
                stringBuilder.Append(prefixPropDepth).AppendLine("Type: null object");
            }
            else
            {
                // Uses the runtime type rather than T, so when T is object or a base type the
                // derived type's properties are listed.
                Type t = entity.GetType();
                stringBuilder.Append(prefix).Append("Type: ").Append(t.ToString()).AppendLine();
                // GetProperties returns the public properties, static ones included, in whatever
                // order reflection supplies, which is not guaranteed to match declaration order.
                PropertyInfo[] pInfo = t.GetProperties();

                foreach (PropertyInfo info in pInfo)
                {
                    // retrieve the property's value now
                    // now see what we have...
                    object propVal = info.GetValue(entity, null);
                    // Values are sorted into three cases, in this order. Collections (ICollection:
                    // arrays and lists, but not plain strings) come first. Objects whose TypeCode
                    // is Object come next. Everything else prints as a one-line scalar. A null
                    // value always lands in the scalar branch and prints with an empty value.
                    if (propVal != null && propVal is ICollection)
                    {
                        // StringList is checked before the general collection path, so its entries
                        // print as bare strings one level deeper instead of being tested one by
                        // one by TypeCode.
                        if (propVal is StringList)
                        {
                            // Entries go two spaces deeper than the property label; for example,
                            // at depth 2 the label "Trades:  [2]" is followed by two lines at
                            // column 4.
                            string prefixPropDepthNext = new string(' ', prefixPropDepth.Length + 2);
                            StringList stringList = propVal as StringList;
                            stringBuilder.Append(prefixPropDepth).Append(info.Name).Append(":  [").Append(stringList.Count.ToString()).Append("]").AppendLine();
                            foreach (string s in stringList)
                            {
                                stringBuilder.Append(prefixPropDepthNext).Append(s).AppendLine();
                            }
                        }
                        else
                        {
                            ICollection propValues = propVal as ICollection;

                            // The header shows the element count in brackets even when it is zero,
                            // and a zero count prints only this header.
                            stringBuilder.Append(prefixPropDepth).Append(info.Name).Append(":  [").Append(propValues.Count.ToString()).Append("]").AppendLine();
                            if (propValues.Count > 0)
                            {
                                int count = 0;
                                foreach (object obj in propValues)
                                {
                                    count++;
                                    // The counter is incremented before the null check, so null
                                    // and scalar elements also use up a number. For {null, obj},
                                    // the object's end marker reads 2.
                                    if (obj == null)
                                    {
                                        stringBuilder.Append(prefixPropDepth).AppendLine("Type: null object");
                                    }
                                    else if (Type.GetTypeCode(obj.GetType()) != TypeCode.Object)
                                    {
                                        stringBuilder.Append(prefixPropDepth).Append("  ").AppendLine(obj.ToString());
                                    }
                                    else
                                    {
                                        // Complex elements recurse with the indent raised by two.
                                        // The nested Type line then lines up with this property's
                                        // label, and its properties sit two deeper. The end marker
                                        // gives the element's runtime type name and its position.
                                        stringBuilder.Append(GenerateEntity<object>(obj, spacesToIndent + 2));
                                        stringBuilder.Append(prefixPropDepth).Append("End of ").Append(obj.GetType().Name).Append(" ").AppendLine(count.ToString());
                                    }
                                }
                            }
                        }
                    }
                    else if (propVal != null && Type.GetTypeCode(propVal.GetType()) == TypeCode.Object)
                    {
                        // A non-collection complex property gets a name line, a nested block two
                        // spaces deeper, and an "End of" line that names the property rather than
                        // its type.
                        stringBuilder.Append(prefixPropDepth).Append(info.Name).Append(":").AppendLine();
                        stringBuilder.Append(GenerateEntity<object>(propVal, spacesToIndent + 2));
                        stringBuilder.Append(prefixPropDepth).Append("End of ").AppendLine(info.Name);
                    }
                    else
                    {
                        // A null value prints as nothing after the label, so "Name: " with no
                        // value means null. Scalars use their own ToString, e.g. a DateTime in the
                        // current culture's format.
                        string propValLiteral = propVal != null ? propVal.ToString() : string.Empty;
                        stringBuilder.Append(prefixPropDepth).Append(info.Name).Append(": ").AppendLine(propValLiteral);
                    }
                }
            }

            return stringBuilder.ToString();
        }
        #endregion

        #region Output: PostEntryResponse<T>
        /// <summary>
        /// Method to output a PostEntryResponse.
        /// </summary>
        /// <typeparam name="T">Type of PostEntryResponse <T></typeparam>
        /// <param name="postEntryResponse">The requested interface version response.</param>
        /// <returns>String version of the PostEntryResponse.</returns>
        public static string Generate<T>(PostEntryResponse<T> postEntryResponse)
        {
            // Output order is: accepted entities, rejected entities with reasons, error and trace
            // lines, Success, then two count lines. Nested entities are indented by 2 so their
            // Type lines sit under the section headers.
            StringBuilder allPropsSB = new StringBuilder();
            // The accepted header is written whenever the collection exists, even with zero items,
            // whereas the rejected section below appears only when it holds at least one item.
            if (postEntryResponse.AcceptedPostings != null)
            {
                // LINQ Count() may enumerate the sequence, so together with the foreach below and
                // the closing summary, the accepted postings can be walked up to three times.
                allPropsSB.Append("Accepted ").Append(typeof(T).Name)
                .Append(" postings: [").Append(postEntryResponse.AcceptedPostings.Count().ToString()).Append("]")
                .AppendLine();
                int count = 0;
                foreach (T item in postEntryResponse.AcceptedPostings)
                {
                    allPropsSB.Append(OutputText.GenerateIndented<T>(item, 2));
                    count++;
                    allPropsSB.Append("  End of accepted ").Append(typeof(T).Name).Append(" ").Append(count.ToString());
                    allPropsSB.AppendLine().AppendLine();
                }
            }

            if (postEntryResponse.RejectedPostings != null && postEntryResponse.RejectedPostings.Any())
            {
                allPropsSB.Append("Rejected ").Append(typeof(T).Name)
                .Append(" postings: [").Append(postEntryResponse.RejectedPostings.Count().ToString()).Append("]")
                .AppendLine();

                int count = 0;
                foreach (EntityErrorInformation<T> eInfo in postEntryResponse.RejectedPostings)
                {
                    // Each rejected entry prints the entity it carried, its numbered end marker,
                    // then only the raw error message; the user-facing message preferred by the
                    // error helper is not read here.
                    allPropsSB.Append(OutputText.GenerateIndented<T>(eInfo.ErrorEntity, 2));
                    count++;
                    allPropsSB.Append("  End of rejected ").Append(typeof(T).Name).Append(" ").AppendLine(count.ToString());
                    allPropsSB.Append("  Reason rejected: ").Append(eInfo.ErrorInfo.RawErrorMessage);
                    allPropsSB.AppendLine().AppendLine();
                }
            }

            // Response-level errors and traces use unindented headers and add nothing when absent,
            // since the helpers return empty strings for null.
            allPropsSB.Append(OutputText.Generate("Error: ", postEntryResponse.Errors));
            allPropsSB.Append(OutputText.Generate("Warning/Trace: ", postEntryResponse.Traces));

            allPropsSB.AppendLine()
            .Append("Success: ").Append(postEntryResponse.Succeeded.ToString())
            .AppendLine()
            .AppendLine();

            // The closing summary recounts both collections and reports 0 for a null one, so it
            // gives counts even when the sections above were skipped. For example, 3 accepted and
            // a null rejected list give "records: 3" and "records: 0".
            int acceptedCount = postEntryResponse.AcceptedPostings != null ? postEntryResponse.AcceptedPostings.Count() : 0;
            allPropsSB.Append("Accepted ").Append(typeof(T).Name).Append(" records: ").AppendLine(acceptedCount.ToString());
            int rejectedCount = postEntryResponse.RejectedPostings != null ? postEntryResponse.RejectedPostings.Count() : 0;
            allPropsSB.Append("Rejected ").Append(typeof(T).Name).Append(" records: ").AppendLine(rejectedCount.ToString());

            return allPropsSB.ToString();
        }
        #endregion Output: PostEntryResponse<T>
    }
}
