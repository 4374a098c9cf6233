/*
 * Serves report listing and report generation requests. It logs the request details through a
 * TraceHelper and passes the arguments unchanged to a new ReportRequester, then traces and returns
 * that response. Each call builds its own trace and requester, so calls share no state.
 */
using System.Security;
using Sage.CRE.CloudConnector.Integration.Interfaces;
using Sage.CRE.CloudConnector.Integration.Interfaces.DataContracts;
using Sage.MINOVIO.ReportAccessor;

namespace Sage.MINOVIO.CloudIntegration
{
    public class ReportRequest : IReportRequest
    {
        public ReportListResponse ReportList(string userName, SecureString password, string connectionInformation, string hashValue)
        {
            var trace = new TraceHelper(userName, connectionInformation, "ReportList");

            var requester = new ReportRequester();
            // hashValue is passed through without being checked or traced here.
            var response = requester.ReportList(userName, password, connectionInformation, hashValue);

            trace.Done(response);
            return response;
        }

        public RequestReportResponse RequestReport(string userName, SecureString password, string connectionInformation, string reportUniqueIdentifier, string reportResponseFilepath, ReportParamValue[] parameterValues, SystemFilterParamValue[] filterValues)
        {
            var trace = new TraceHelper(userName, connectionInformation, "RequestReport");
            // The identifier and file path are written as single lines before the parameter and
            // filter arrays are printed. This way the trace records the whole request before the
            // report is run.
            trace.WriteLine("ReportUniqueIdentifier = " + reportUniqueIdentifier);
            trace.WriteLine("ReportResponseFilePath = " + reportResponseFilepath);
            trace.Print(parameterValues, "ParameterValues:");
            trace.Print(filterValues, "FilterValues:");

            var requester = new ReportRequester();
            var response = requester.RequestReport(userName, password, connectionInformation, reportUniqueIdentifier, reportResponseFilepath, parameterValues, filterValues);

            trace.Done(response);
            return response;
        }
    }
}
