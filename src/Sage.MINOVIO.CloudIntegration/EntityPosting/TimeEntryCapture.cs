using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using Sage.CRE.CloudConnector.Integration.Interfaces;
using Sage.CRE.CloudConnector.Integration.Interfaces.DataContracts;
using Sage.MINOVIO.CloudIntegration.Common;

namespace Sage.MINOVIO.CloudIntegration.EntityPosting
{
    /// <summary>
    /// This class is used to relay calls from Sage CRM Cloud Connector to the labor OBO.
    /// </summary>
    public class TimeEntryCapture : IEntityPosting, IEntityPosting2
    {
        /// <summary>
        /// Posts TimeEntries to Sage 300 CRE Payroll using a PayrollService.
        /// </summary>
        public PostEntryResponse<TimeEntry> PostTimeEntry(string username, SecureString password, string dataFolderPath, IEnumerable<TimeEntry> timeEntries)
        {
            // The OBO is running in an extension assembly used by CRM. This means that none of the Sage 300 assemblies are where they would normally be found.
            // We therefore need to set an AssemblyResolve handler to locate the referenced component assemblies.
            AppDomain current = AppDomain.CurrentDomain;
            current.AssemblyResolve -= CloudUtility.AssemblyResolveHandler;
            current.AssemblyResolve += CloudUtility.AssemblyResolveHandler;

            List<ErrorInformation> entryErrors = new List<ErrorInformation>();
            List<string> traces = new List<string>();

            bool postSucceeded = true;
            DataConnectionProvider dataConnectionProvider = null;
            try
            {
                // Establish the connection we need.
                dataConnectionProvider = new DataConnectionProvider(username, password, dataFolderPath);
                bool connectionEstablished = false;

                using (PayrollService payrollService = new PayrollService(username, password.ToUnencryptedString(), dataFolderPath))
                {
                    payrollService.Errors = entryErrors;
                    payrollService.Traces = traces;

                    // Check the settings.
                    if (String.IsNullOrEmpty(dataFolderPath) || !System.IO.Directory.Exists(dataFolderPath))
                    {
                        var errorText = String.Format(Common.StringResource.PathForCompanyError, dataFolderPath);
                        entryErrors.Add(new ErrorInformation(errorText, errorText));
                        postSucceeded = false;
                        dataConnectionProvider.Dispose(); // Dispose of the data connection
                    }
                    else
                    {
                        try
                        {
                            //Create the DataConnection
                            dataConnectionProvider.EstablishConnection();
                            connectionEstablished = true;

                            // Post to the Payroll business layer.
                            postSucceeded = payrollService.SendTransactionsToPayroll(timeEntries);
                        }
                        catch (Exception ex)
                        {
                            CloudUtility.FormatExceptionText(ex, String.Empty, ref entryErrors, ref traces);
                            postSucceeded = false;
                            if (!connectionEstablished)
                            {
                                dataConnectionProvider.Dispose(); // Dispose of the data connection
                            }
                        }
                        finally
                        {
                            if (connectionEstablished)
                            {
                                dataConnectionProvider.Dispose(); // Dispose of the data connection
                            }
                        }
                    }

                    PostEntryResponse<TimeEntry> response;
                    if (postSucceeded)
                    {
                        response = new PostEntryResponse<TimeEntry>(payrollService.Traces);
                    }
                    else
                    {
                        response = new PostEntryResponse<TimeEntry>(payrollService.Errors, new TimeSpan(0, 5, 0), payrollService.Traces);
                    }
                    response.AcceptedPostings = payrollService.AcceptedTimeEntries;
                    response.RejectedPostings = payrollService.RejectedTimeEntries;
                    return response;
                }
            }
            catch (Exception ex)
            {
                List<ErrorInformation> errors = new List<ErrorInformation>();
                errors.Add(new ErrorInformation("Fatal error initializing Time Entry:"));
                errors.Add(new ErrorInformation(ex.Message));
                if (ex.InnerException != null)
                {
                    errors.Add(new ErrorInformation("***Inner exception:"));
                    errors.Add(new ErrorInformation(ex.InnerException.Message));
                }

                if (dataConnectionProvider != null)
                {
                    dataConnectionProvider.Dispose(); // Dispose of the data connection
                }

                return new PostEntryResponse<TimeEntry>(errors, new TimeSpan(0, 5, 0), new List<string>());
            }
        }

        #region IEntityPosting2 implementation

        /// <summary>
        /// This class is not a true implementation of the IEntityPosting2 interface.  Rather, it is used to integrate entity posting into the
        /// Generic Labor Collector OBO.  The methods in this class are not used by the Generic Labor Collector.  Instead, the Generic Labor
        /// Collector calls the PostTimeEntry method, which is located in the IEntityPosting implementation for this assembly.
        /// </summary>
        public PostEntryResponse<EquipmentCost> PostEquipmentCostEntry(string userName, SecureString password, string dataFolderPath, IEnumerable<EquipmentCost> equipmentCosts)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// This class is not a true implementation of the IEntityPosting2 interface.  Rather, it is used to integrate entity posting into the
        /// Generic Labor Collector OBO.  The methods in this class are not used by the Generic Labor Collector.  Instead, the Generic Labor
        /// Collector calls the PostTimeEntry method, which is located in the IEntityPosting implementation for this assembly.
        /// </summary>
        public PostEntryResponse<ProductionUnit> PostProductionUnitEntry(string userName, SecureString password, string dataFolderPath, IEnumerable<ProductionUnit> productionUnits)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Posts ProductionUnits to Sage 300 CRE Job Cost using a JobCostService.
        /// </summary>
        public PostEntryResponse<ProductionUnit2> PostProductionUnit2Entry(string userName, SecureString password, string dataFolderPath, IEnumerable<ProductionUnit2> productionUnits)
        {
            // The OBO is running in an extension assembly used by CRM. This means that none of the Sage 300 assemblies are where they would normally be found.
            // We therefore need to set an AssemblyResolve handler to locate the referenced component assemblies.
            AppDomain current = AppDomain.CurrentDomain;
            current.AssemblyResolve -= CloudUtility.AssemblyResolveHandler;
            current.AssemblyResolve += CloudUtility.AssemblyResolveHandler;

            List<ErrorInformation> entryErrors = new List<ErrorInformation>();
            List<string> traces = new List<string>();

            bool postSucceeded = true;
            DataConnectionProvider dataConnectionProvider = null;
            try
            {
                // Establish the connection we need.
                dataConnectionProvider = new DataConnectionProvider(userName, password, dataFolderPath);
                bool connectionEstablished = false;

                using (JobCostService jcSrvc = new JobCostService(userName, password.ToUnencryptedString(), dataFolderPath))
                {
                    jcSrvc.Errors = entryErrors;
                    jcSrvc.Traces = traces;

                    // Check the settings.
                    if (String.IsNullOrEmpty(dataFolderPath) || !System.IO.Directory.Exists(dataFolderPath))
                    {
                        var errorText = String.Format(Common.StringResource.PathForCompanyError, dataFolderPath);
                        entryErrors.Add(new ErrorInformation(errorText, errorText));
                        postSucceeded = false;
                        dataConnectionProvider.Dispose(); // Dispose of the data connection
                    }
                    else
                    {
                        try
                        {
                            //Create the DataConnection
                            dataConnectionProvider.EstablishConnection();
                            connectionEstablished = true;

                            // Post to the JobCost business layer.
                            postSucceeded = jcSrvc.SendTransactionsToJobCost(productionUnits);
                        }
                        catch (Exception ex)
                        {
                            CloudUtility.FormatExceptionText(ex, String.Empty, ref entryErrors, ref traces);
                            postSucceeded = false;
                            if (!connectionEstablished)
                            {
                                dataConnectionProvider.Dispose(); // Dispose of the data connection
                            }
                        }
                        finally
                        {
                            if (connectionEstablished)
                            {
                                dataConnectionProvider.Dispose(); // Dispose of the data connection
                            }
                        }
                    }

                    PostEntryResponse<ProductionUnit2> response;
                    if (postSucceeded)
                    {
                        response = new PostEntryResponse<ProductionUnit2>(jcSrvc.Traces);
                    }
                    else
                    {
                        response = new PostEntryResponse<ProductionUnit2>(jcSrvc.Errors, new TimeSpan(0, 5, 0), jcSrvc.Traces);
                    }
                    response.AcceptedPostings = jcSrvc.AcceptedProductionUnits;
                    response.RejectedPostings = jcSrvc.RejectedProductionUnits;
                    return response;
                }
            }
            catch (Exception ex)
            {
                List<ErrorInformation> errors = new List<ErrorInformation>();
                errors.Add(new ErrorInformation("Fatal error initializing Time Entry:"));
                errors.Add(new ErrorInformation(ex.Message));
                if (ex.InnerException != null)
                {
                    errors.Add(new ErrorInformation("***Inner exception:"));
                    errors.Add(new ErrorInformation(ex.InnerException.Message));
                }

                if (dataConnectionProvider != null)
                {
                    dataConnectionProvider.Dispose(); // Dispose of the data connection
                }

                return new PostEntryResponse<ProductionUnit2>(errors, new TimeSpan(0, 5, 0), new List<string>());
            }
        }

        #endregion
    }
}
