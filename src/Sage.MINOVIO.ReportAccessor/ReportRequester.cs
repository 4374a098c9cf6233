/*
 * The report calls of the cloud plug-in. ReportList opens the user's session on the data folder, builds the
 * reports the user may run and hashes them like the entity lists: an unchanged list is sent back empty with
 * NoChangesDetected. RequestReport finds the report by its unique identifier, applies the parameter values and
 * the job and vendor filters to the design, and has the report written to the path the host gives.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security;

using Sage.Business.Reporting;
using Sage.CRE.CloudConnector.Integration.Interfaces.DataContracts;
using Sage.MINOVIO.CloudIntegration.Common;

namespace Sage.MINOVIO.ReportAccessor
{
    /// <summary>
    /// Each call builds its own lists, connection and builder, and reports failures as
    /// ErrorInformation in the response instead of throwing.
    /// </summary>
    public class ReportRequester
    {
        /// <summary>
        /// Returns either an error response or the report list with a hash; hashValue is the
        /// caller's previous hash and decides whether descriptors are sent.
        /// </summary>
        public ReportListResponse ReportList(string userName, SecureString password, string dataFolderPath, string hashValue)
        {
            List<ErrorInformation> errors = new List<ErrorInformation>();
            List<string> traces = new List<string>();
            ReportDescriptor[] reports = null;

            DataConnectionProvider connection = new DataConnectionProvider(userName, password, dataFolderPath);
            // Set only after EstablishConnection succeeds, so the finally block disposes the
            // connection only when it was established; the finally also runs after the catch
            // returns.
            bool established = false;
            try
            {
                connection.EstablishConnection();
                established = true;
                using (ReportListBuilder builder = new ReportListBuilder(userName, password, dataFolderPath))
                    reports = builder.BuildReportList(ref errors, ref traces);
            }
            catch (Exception ex)
            {
                CloudUtility.FormatExceptionText(ex, "", ref errors, ref traces);
                // On any failure the response carries the errors and traces with a five-minute
                // TimeSpan and no report list.
                return new ReportListResponse(errors, new TimeSpan(0, 5, 0), traces);
            }
            finally
            {
                if (established)
                    connection.Dispose();
            }

            // reports left out of the list (unsupported types) are told in the traces
            foreach (ErrorInformation error in errors)
                traces.Add(error.RawErrorMessage);
            string hash = ReportListBuilder.GenerateHashCode(reports).ToString();
            bool hasChanges = hash != hashValue;
            // For example, if the caller sends hash 42 and the list still hashes to 42, an empty
            // array goes back with the same hash and !hasChanges passed as true.
            if (!hasChanges)
                reports = new ReportDescriptor[0];
            return new ReportListResponse(traces, hash, !hasChanges, reports);
        }

        /// <summary>
        /// Returns a response with only traces when the file was written; every failure path
        /// returns the errors with no report data.
        /// </summary>
        public RequestReportResponse RequestReport(string userName, SecureString password, string dataFolderPath, string reportUniqueIdentifier,
            string reportResponseFilepath, ReportParamValue[] parameterValues, SystemFilterParamValue[] filterValues)
        {
            List<ErrorInformation> errors = new List<ErrorInformation>();
            List<string> traces = new List<string>();

            string applicationAbbr;
            string reportName;
            // The two parts are used both to find the report and to check its type.
            ReportUtility.ParseReportIdentifier(reportUniqueIdentifier, out applicationAbbr, out reportName);

            try
            {
                ReportDescriptor[] found;
                using (ReportListBuilder builder = new ReportListBuilder(userName, password, dataFolderPath))
                    found = builder.BuildSingleReport(applicationAbbr, reportName, ref errors);
                if (found == null || found[0] == null)
                    return new RequestReportResponse(errors, null, traces);
                ReportDescriptor descriptor = found[0];
                if (descriptor.ErrorInformation != null)
                {
                    errors.Add(descriptor.ErrorInformation);
                    return new RequestReportResponse(errors, null, traces);
                }
                // Only Crystal reports can be run; other types are rejected with the report name.
                if (ReportUtility.GetReportType(applicationAbbr, reportName) != ReportTypeEnum.Crystal)
                {
                    errors.Add(new ErrorInformation(StringResource.UnsupportedReportTypeError + " " + reportName, StringResource.UnsupportedReportTypeError));
                    return new RequestReportResponse(errors, null, traces);
                }

                using (Report report = new Report())
                using (ReportClassifierForCrystal classifier = new ReportClassifierForCrystal(descriptor.ReportPath))
                {
                    report.Load(descriptor.ReportPath);
                    // Null parameter or filter arrays are treated as empty; each parameter sets
                    // the current value under its name.
                    foreach (ReportParamValue value in parameterValues ?? new ReportParamValue[0])
                        report.Parameters.SetCurrentValue(value.Name, value.Value);

                    List<string> selection = new List<string>();
                    foreach (SystemFilterParamValue filter in filterValues ?? new SystemFilterParamValue[0])
                    {
                        // Filters with a null or empty value are skipped and add nothing to the
                        // selection.
                        if (string.IsNullOrEmpty(filter.Value))
                            continue;
                        // Text comes only from JC_Job when the report supports job filtering, or
                        // AP_Vendor when it supports vendor filtering; anything else yields an
                        // empty string.
                        string text = filter.Name == "JC_Job" && classifier.SupportsJobFilter() ? classifier.GetJobFilterText(filter.Value)
                            : filter.Name == "AP_Vendor" && classifier.SupportsVendorFilter() ? classifier.GetVendorFilterText(filter.Value) : "";
                        // One unusable filter aborts the whole request before anything is
                        // exported.
                        if (text == "")
                        {
                            errors.Add(new ErrorInformation(StringResource.UnsupportedFilter + " " + filter.Name, StringResource.UnsupportedFilter));
                            return new RequestReportResponse(errors, null, traces);
                        }
                        selection.Add(text);
                    }
                    // For example, a job text J and vendor text V become "J And V"; with no usable
                    // filters the formula is set to an empty string.
                    report.RecordSelectionFormula = string.Join(" And ", selection);
                    traces.Add("Record selection: " + report.RecordSelectionFormula);

                    report.Export(dataFolderPath, reportResponseFilepath);
                }
                // Export is checked by looking for the file afterwards; if it is missing, an error
                // is returned even though Export did not throw.
                if (!File.Exists(reportResponseFilepath))
                {
                    errors.Add(new ErrorInformation(StringResource.NoOutputCrystalError, StringResource.NoOutputCrystalError));
                    return new RequestReportResponse(errors, null, traces);
                }
            }
            catch (Exception ex)
            {
                CloudUtility.FormatExceptionText(ex, "", ref errors, ref traces);
                return new RequestReportResponse(errors, null, traces);
            }
            return new RequestReportResponse(traces);
        }
    }
}
