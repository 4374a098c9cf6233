// Stand-in for the cloud-connector host's plug-in interfaces (Sage.CRE.CloudConnector.Integration.Interfaces):
// the calls the host makes on the plug-in's façade classes, as those classes implement them.
using System.Collections.Generic;
using System.Security;
using Sage.CRE.CloudConnector.Integration.Interfaces.DataContracts;

namespace Sage.CRE.CloudConnector.Integration.Interfaces
{
    public interface IVerifyCredentials
    {
        ApplicationAdministratorCredentialsRequiredResponse ApplicationAdministratorCredentialsRequired();
        ValidApplicationAdministratorResponse ValidApplicationAdministrator(string userName, SecureString password);
        ValidConnectionsForCredentialsResponse ValidConnectionsForCredentials(string userName, SecureString password);
        ValidCredentialsResponse ValidCredentials(string userName, SecureString password);
        ValidateConnectionResponse ValidateConnection(string userName, SecureString password, string connectionInfo);
    }

    public interface IVersionInfo
    {
        GetInterfaceVersionResponse GetInterfaceVersion();
        GetProductVersionResponse GetProductVersion();
    }

    public interface IEntityRetrieval
    {
        GetJobsResponse GetJobs(string userName, SecureString password, string dataFolderPath, string hashValue);
        EntityContainer<SubJob> GetSubJobs(string userName, SecureString password, string dataFolderPath, string hashValue);
        EntityContainer<CostCode> GetCostCodes(string userName, SecureString password, string dataFolderPath, string hashValue);
        EntityContainer<Category> GetCategories(string userName, SecureString password, string dataFolderPath, string hashValue);
        EntityContainer<Employee> GetEmployees(string userName, SecureString password, string dataFolderPath, string hashValue);
        EntityContainer<PayType> GetPayTypes(string userName, SecureString password, string dataFolderPath, string hashValue);
        EntityContainer<Certification> GetCertifications(string userName, SecureString password, string dataFolderPath, string hashValue);
        EntityContainer<Equipment> GetEquipments(string userName, SecureString password, string dataFolderPath, string hashValue);
        EntityContainer<EquipmentCostCode> GetEquipmentCostCodes(string userName, SecureString password, string dataFolderPath, string hashValue);
        GetVendorsResponse GetVendors(string userName, SecureString password, string dataFolderPath, string hashValue);
    }

    public interface IEntityRetrieval2
    {
        GetContactsResponse GetContacts(string userName, SecureString password, string dataFolderPath, string hashValue);
        EntityContainer<CostCodeProductionUnit> GetCostCodeProductionUnits(string userName, SecureString password, string dataFolderPath, string hashValue);
    }

    public interface IReportRequest
    {
        ReportListResponse ReportList(string userName, SecureString password, string connectionInformation, string hashValue);
        RequestReportResponse RequestReport(string userName, SecureString password, string connectionInformation, string reportUniqueIdentifier,
            string reportResponseFilepath, ReportParamValue[] parameterValues, SystemFilterParamValue[] filterValues);
    }

    public interface IEntityPosting
    {
        PostEntryResponse<TimeEntry> PostTimeEntry(string userName, SecureString password, string connectionInformation, IEnumerable<TimeEntry> timeEntries);
    }

    public interface IEntityPosting2
    {
        PostEntryResponse<ProductionUnit2> PostProductionUnit2Entry(string userName, SecureString password, string connectionInformation, IEnumerable<ProductionUnit2> productionUnits);
    }
}
