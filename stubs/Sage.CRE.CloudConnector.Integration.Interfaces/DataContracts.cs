// Stand-in for the cloud-connector host's data contracts (Sage.CRE.CloudConnector.Integration.Interfaces.DataContracts):
// the responses and entities the plug-in builds and the host reads, with the constructors and members the plug-in uses.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Sage.CRE.CloudConnector.Integration.Interfaces.DataContracts
{
    public class StringList : List<string>
    {
        public StringList() { }
        public StringList(IEnumerable<string> items) : base(items ?? new string[0]) { }
    }

    public class ErrorInformation
    {
        public ErrorInformation(string rawErrorMessage) : this(rawErrorMessage, null) { }
        public ErrorInformation(string rawErrorMessage, string userFacingErrorMessage)
        {
            RawErrorMessage = rawErrorMessage;
            UserFacingErrorMessage = userFacingErrorMessage;
        }
        public string RawErrorMessage { get; private set; }
        public string UserFacingErrorMessage { get; private set; }
    }

    /// <summary>What every response carries: success, the errors with a time to retry after, the traces.</summary>
    public abstract class Response
    {
        protected Response(IEnumerable<string> traces)
        {
            Succeeded = true;
            Errors = new ErrorInformation[0];
            Traces = new StringList(traces);
        }
        protected Response(IEnumerable<ErrorInformation> errors, TimeSpan? retryAfter, IEnumerable<string> traces)
        {
            Errors = (errors ?? new ErrorInformation[0]).ToArray();
            RetryAfter = retryAfter;
            Traces = new StringList(traces);
        }
        public bool Succeeded { get; private set; }
        public ErrorInformation[] Errors { get; private set; }
        public TimeSpan? RetryAfter { get; private set; }
        public StringList Traces { get; private set; }
    }

    /// <summary>A list response with the hash of the list sent, so that an unchanged list is not sent again.</summary>
    public abstract class HashedResponse : Response
    {
        protected HashedResponse(IEnumerable<string> traces, string hashedToken, bool noChangesDetected) : base(traces)
        {
            HashedToken = hashedToken;
            NoChangesDetected = noChangesDetected;
        }
        protected HashedResponse(IEnumerable<ErrorInformation> errors, TimeSpan? retryAfter, IEnumerable<string> traces) : base(errors, retryAfter, traces) { }
        public string HashedToken { get; private set; }
        public bool NoChangesDetected { get; private set; }
    }

    public class EntityContainer<T> : HashedResponse
    {
        public EntityContainer(IEnumerable<string> traces, string hashedToken, bool noChangesDetected, T[] entities) : base(traces, hashedToken, noChangesDetected) { Entities = entities; }
        public EntityContainer(IEnumerable<ErrorInformation> errors, TimeSpan? retryAfter, IEnumerable<string> traces) : base(errors, retryAfter, traces) { }
        public T[] Entities { get; private set; }
    }

    public class GetJobsResponse : HashedResponse
    {
        public GetJobsResponse(IEnumerable<string> traces, string hashedToken, bool noChangesDetected, Job[] jobs) : base(traces, hashedToken, noChangesDetected) { Jobs = jobs; }
        public GetJobsResponse(IEnumerable<ErrorInformation> errors, TimeSpan? retryAfter, IEnumerable<string> traces) : base(errors, retryAfter, traces) { }
        public Job[] Jobs { get; private set; }
    }

    public class GetVendorsResponse : HashedResponse
    {
        public GetVendorsResponse(IEnumerable<string> traces, string hashedToken, bool noChangesDetected, Vendor[] vendors) : base(traces, hashedToken, noChangesDetected) { Vendors = vendors; }
        public GetVendorsResponse(IEnumerable<ErrorInformation> errors, TimeSpan? retryAfter, IEnumerable<string> traces) : base(errors, retryAfter, traces) { }
        public Vendor[] Vendors { get; private set; }
    }

    public class GetContactsResponse : HashedResponse
    {
        public GetContactsResponse(IEnumerable<string> traces, string hashedToken, bool noChangesDetected, CompanyContact[] companyContacts, PersonContact[] personContacts)
            : base(traces, hashedToken, noChangesDetected)
        {
            CompanyContacts = companyContacts;
            PersonContacts = personContacts;
        }
        public GetContactsResponse(IEnumerable<ErrorInformation> errors, TimeSpan? retryAfter, IEnumerable<string> traces) : base(errors, retryAfter, traces) { }
        public CompanyContact[] CompanyContacts { get; private set; }
        public PersonContact[] PersonContacts { get; private set; }
    }

    public class ValidApplicationAdministratorResponse : Response
    {
        public ValidApplicationAdministratorResponse(IEnumerable<string> traces, bool isValid) : base(traces) { IsValid = isValid; }
        public ValidApplicationAdministratorResponse(IEnumerable<ErrorInformation> errors, TimeSpan? retryAfter, IEnumerable<string> traces) : base(errors, retryAfter, traces) { }
        public bool IsValid { get; private set; }
    }

    public class ValidCredentialsResponse : Response
    {
        public ValidCredentialsResponse(IEnumerable<string> traces, bool isValid) : base(traces) { IsValid = isValid; }
        public ValidCredentialsResponse(IEnumerable<ErrorInformation> errors, TimeSpan? retryAfter, IEnumerable<string> traces) : base(errors, retryAfter, traces) { }
        public bool IsValid { get; private set; }
    }

    public class ValidConnectionsForCredentialsResponse : Response
    {
        public ValidConnectionsForCredentialsResponse(IEnumerable<string> traces, Connection[] connections) : base(traces) { Connections = connections; }
        public ValidConnectionsForCredentialsResponse(IEnumerable<ErrorInformation> errors, TimeSpan? retryAfter, IEnumerable<string> traces) : base(errors, retryAfter, traces) { }
        public Connection[] Connections { get; private set; }
    }

    public class ApplicationAdministratorCredentialsRequiredResponse : Response
    {
        public ApplicationAdministratorCredentialsRequiredResponse(IEnumerable<string> traces, bool isRequired) : base(traces) { IsRequired = isRequired; }
        public bool IsRequired { get; private set; }
    }

    public class ValidateConnectionResponse : Response
    {
        public ValidateConnectionResponse(IEnumerable<string> traces, bool isValidConnection, Connection connection) : base(traces)
        {
            IsValidConnection = isValidConnection;
            Connection = connection;
        }
        public ValidateConnectionResponse(IEnumerable<ErrorInformation> errors, TimeSpan? retryAfter, IEnumerable<string> traces) : base(errors, retryAfter, traces) { }
        public bool IsValidConnection { get; private set; }
        public Connection Connection { get; private set; }
    }

    public class GetInterfaceVersionResponse : Response
    {
        public GetInterfaceVersionResponse(IEnumerable<string> traces, string interfaceVersion) : base(traces) { InterfaceVersion = interfaceVersion; }
        public GetInterfaceVersionResponse(IEnumerable<ErrorInformation> errors, TimeSpan? retryAfter, IEnumerable<string> traces) : base(errors, retryAfter, traces) { }
        public string InterfaceVersion { get; private set; }
    }

    public class GetProductVersionResponse : Response
    {
        public GetProductVersionResponse(IEnumerable<string> traces, string productVersion) : base(traces) { ProductVersion = productVersion; }
        public GetProductVersionResponse(IEnumerable<ErrorInformation> errors, TimeSpan? retryAfter, IEnumerable<string> traces) : base(errors, retryAfter, traces) { }
        public string ProductVersion { get; private set; }
    }

    public class EntityErrorInformation<T>
    {
        public EntityErrorInformation(ErrorInformation errorInfo, T errorEntity)
        {
            ErrorInfo = errorInfo;
            ErrorEntity = errorEntity;
        }
        public ErrorInformation ErrorInfo { get; private set; }
        public T ErrorEntity { get; private set; }
    }

    public class PostEntryResponse<T> : Response
    {
        public PostEntryResponse(IEnumerable<string> traces) : base(traces) { }
        public PostEntryResponse(IEnumerable<ErrorInformation> errors, TimeSpan? retryAfter, IEnumerable<string> traces) : base(errors, retryAfter, traces) { }
        public List<T> AcceptedPostings { get; set; }
        public List<EntityErrorInformation<T>> RejectedPostings { get; set; }
    }

    public class RequestReportResponse : Response
    {
        public RequestReportResponse(IEnumerable<string> traces) : base(traces) { }
        public RequestReportResponse(IEnumerable<ErrorInformation> errors, TimeSpan? retryAfter, IEnumerable<string> traces) : base(errors, retryAfter, traces) { }
    }

    /// <summary>A data folder the user may use: the company name and the folder path; two are equal where their connection
    /// information is.</summary>
    public class Connection
    {
        public Connection(string name, string connectionInformation, string displayableConnectionInformation)
        {
            Name = name;
            ConnectionInformation = connectionInformation;
            DisplayableConnectionInformation = displayableConnectionInformation;
        }
        public string Name { get; set; }
        public string ConnectionInformation { get; private set; }
        public string DisplayableConnectionInformation { get; private set; }
        public override bool Equals(object obj)
        {
            Connection other = obj as Connection;
            return other != null && other.ConnectionInformation == ConnectionInformation;
        }
        public override int GetHashCode()
        {
            return (ConnectionInformation ?? "").GetHashCode();
        }
    }

    public abstract class Entity : IExtensibleDataObject
    {
        public ExtensionDataObject ExtensionData { get; set; }
    }

    public class Job : Entity
    {
        public Job(string uniqueIdentifier, string name, string description, string address1, string address2, string city, string state,
            string country, string zip, string phone, string fax, string mobile, string status)
        {
            UniqueIdentifier = uniqueIdentifier; Name = name; Description = description; Address1 = address1; Address2 = address2;
            City = city; State = state; Country = country; Zip = zip; Phone = phone; Fax = fax; Mobile = mobile; Status = status;
        }
        public string UniqueIdentifier { get; private set; }
        public string Name { get; private set; }
        public string Description { get; private set; }
        public string Address1 { get; private set; }
        public string Address2 { get; private set; }
        public string City { get; private set; }
        public string State { get; private set; }
        public string Country { get; private set; }
        public string Zip { get; private set; }
        public string Phone { get; private set; }
        public string Fax { get; private set; }
        public string Mobile { get; private set; }
        public string Status { get; private set; }
    }

    public class Vendor : Entity
    {
        public Vendor(string uniqueIdentifier, string companyContactIdentifier, string name, string description, string vendorType, string address1,
            string address2, string city, string state, string country, string zip, string phone, string fax, string mobile, string status)
        {
            UniqueIdentifier = uniqueIdentifier; CompanyContactIdentifier = companyContactIdentifier; Name = name; Description = description;
            VendorType = vendorType; Address1 = address1; Address2 = address2; City = city; State = state; Country = country; Zip = zip;
            Phone = phone; Fax = fax; Mobile = mobile; Status = status;
        }
        public string UniqueIdentifier { get; private set; }
        public string CompanyContactIdentifier { get; private set; }
        public string Name { get; private set; }
        public string Description { get; private set; }
        public string VendorType { get; private set; }
        public string Address1 { get; private set; }
        public string Address2 { get; private set; }
        public string City { get; private set; }
        public string State { get; private set; }
        public string Country { get; private set; }
        public string Zip { get; private set; }
        public string Phone { get; private set; }
        public string Fax { get; private set; }
        public string Mobile { get; private set; }
        public string Status { get; private set; }
    }

    public class CompanyContact : Entity
    {
        public CompanyContact(string uniqueIdentifier, string name, string[] trades, string[] businessEnterpriseTypes, string region, string location,
            string address1, string address2, string address3, string address4, string city, string state, string country, string zip,
            string phone, string fax, string email, string webAddress, string status)
        {
            UniqueIdentifier = uniqueIdentifier; Name = name; Trades = new StringList(trades); BusinessEnterpriseTypes = new StringList(businessEnterpriseTypes); Region = region;
            Location = location; Address1 = address1; Address2 = address2; Address3 = address3; Address4 = address4; City = city; State = state;
            Country = country; Zip = zip; Phone = phone; Fax = fax; Email = email; WebAddress = webAddress; Status = status;
        }
        public string UniqueIdentifier { get; private set; }
        public string Name { get; private set; }
        public IEnumerable<string> Trades { get; private set; }
        public IEnumerable<string> BusinessEnterpriseTypes { get; private set; }
        public string Region { get; private set; }
        public string Location { get; private set; }
        public string Address1 { get; private set; }
        public string Address2 { get; private set; }
        public string Address3 { get; private set; }
        public string Address4 { get; private set; }
        public string City { get; private set; }
        public string State { get; private set; }
        public string Country { get; private set; }
        public string Zip { get; private set; }
        public string Phone { get; private set; }
        public string Fax { get; private set; }
        public string Email { get; private set; }
        public string WebAddress { get; private set; }
        public string Status { get; private set; }
    }

    public class PersonContact : Entity
    {
        public PersonContact(string uniqueIdentifier, string companyUniqueIdentifier, string name, string description, string phone, string extension,
            string fax, string mobile, string pager, string email, string webAddress, string status)
        {
            UniqueIdentifier = uniqueIdentifier; CompanyUniqueIdentifier = companyUniqueIdentifier; Name = name; Description = description;
            Phone = phone; Extension = extension; Fax = fax; Mobile = mobile; Pager = pager; Email = email; WebAddress = webAddress; Status = status;
        }
        public string UniqueIdentifier { get; private set; }
        public string CompanyUniqueIdentifier { get; private set; }
        public string Name { get; private set; }
        public string Description { get; private set; }
        public string Phone { get; private set; }
        public string Extension { get; private set; }
        public string Fax { get; private set; }
        public string Mobile { get; private set; }
        public string Pager { get; private set; }
        public string Email { get; private set; }
        public string WebAddress { get; private set; }
        public string Status { get; private set; }
    }

    public class SubJob : Entity
    {
        public SubJob(string jobUniqueIdentifier, string uniqueIdentifier, string name, string description, string status)
        {
            JobUniqueIdentifier = jobUniqueIdentifier; UniqueIdentifier = uniqueIdentifier; Name = name; Description = description; Status = status;
        }
        public string JobUniqueIdentifier { get; private set; }
        public string UniqueIdentifier { get; private set; }
        public string Name { get; private set; }
        public string Description { get; private set; }
        public string Status { get; private set; }
    }

    public class CostCode : Entity
    {
        public CostCode(string jobUniqueIdentifier, string subJobUniqueIdentifier, string uniqueIdentifier, string name, string description, string status,
            bool isGroupCostCode, bool labor, bool material, bool subcontract, bool equipment, bool overhead, bool other)
        {
            JobUniqueIdentifier = jobUniqueIdentifier; SubJobUniqueIdentifier = subJobUniqueIdentifier; UniqueIdentifier = uniqueIdentifier;
            Name = name; Description = description; Status = status; IsGroupCostCode = isGroupCostCode; Labor = labor; Material = material;
            Subcontract = subcontract; Equipment = equipment; Overhead = overhead; Other = other;
        }
        public string JobUniqueIdentifier { get; private set; }
        public string SubJobUniqueIdentifier { get; private set; }
        public string UniqueIdentifier { get; private set; }
        public string Name { get; private set; }
        public string Description { get; private set; }
        public string Status { get; private set; }
        public bool IsGroupCostCode { get; private set; }
        public bool Labor { get; private set; }
        public bool Material { get; private set; }
        public bool Subcontract { get; private set; }
        public bool Equipment { get; private set; }
        public bool Overhead { get; private set; }
        public bool Other { get; private set; }
    }

    public class CostCodeProductionUnit : Entity
    {
        public CostCodeProductionUnit(string jobUniqueIdentifier, string subJobUniqueIdentifier, string costCodeUniqueIdentifier, string productionUnitDescription)
        {
            JobUniqueIdentifier = jobUniqueIdentifier; SubJobUniqueIdentifier = subJobUniqueIdentifier;
            CostCodeUniqueIdentifier = costCodeUniqueIdentifier; ProductionUnitDescription = productionUnitDescription;
        }
        public string JobUniqueIdentifier { get; private set; }
        public string SubJobUniqueIdentifier { get; private set; }
        public string CostCodeUniqueIdentifier { get; private set; }
        public string ProductionUnitDescription { get; private set; }
    }

    public class Category : Entity
    {
        public Category(string jobUniqueIdentifier, string subJobUniqueIdentifier, string costCodeUniqueIdentifier, string uniqueIdentifier, string name,
            string description, string costType, string status)
        {
            JobUniqueIdentifier = jobUniqueIdentifier; SubJobUniqueIdentifier = subJobUniqueIdentifier; CostCodeUniqueIdentifier = costCodeUniqueIdentifier;
            UniqueIdentifier = uniqueIdentifier; Name = name; Description = description; CostType = costType; Status = status;
        }
        public string JobUniqueIdentifier { get; private set; }
        public string SubJobUniqueIdentifier { get; private set; }
        public string CostCodeUniqueIdentifier { get; private set; }
        public string UniqueIdentifier { get; private set; }
        public string Name { get; private set; }
        public string Description { get; private set; }
        public string CostType { get; private set; }
        public string Status { get; private set; }
    }

    public class Employee : Entity
    {
        public Employee(string uniqueIdentifier, string fullName, string suffix, string firstName, string middleName, string lastName, string title,
            string email, string phone, string mobile, string occupation, string department, string payGroup, bool active)
        {
            UniqueIdentifier = uniqueIdentifier; FullName = fullName; Suffix = suffix; FirstName = firstName; MiddleName = middleName;
            LastName = lastName; Title = title; Email = email; Phone = phone; Mobile = mobile; Occupation = occupation;
            Department = department; PayGroup = payGroup; Active = active;
        }
        public string UniqueIdentifier { get; private set; }
        public string FullName { get; private set; }
        public string Suffix { get; private set; }
        public string FirstName { get; private set; }
        public string MiddleName { get; private set; }
        public string LastName { get; private set; }
        public string Title { get; private set; }
        public string Email { get; private set; }
        public string Phone { get; private set; }
        public string Mobile { get; private set; }
        public string Occupation { get; private set; }
        public string Department { get; private set; }
        public string PayGroup { get; private set; }
        public bool Active { get; private set; }
    }

    public class PayType : Entity
    {
        public PayType(string uniqueIdentifier, string payType, string description, string category)
        {
            UniqueIdentifier = uniqueIdentifier; Type = payType; Description = description; Category = category;
        }
        public string UniqueIdentifier { get; private set; }
        public string Type { get; private set; }
        public string Description { get; private set; }
        public string Category { get; private set; }
    }

    /// <summary>The base of the three entities that have an identifier, a name and a description.</summary>
    public abstract class NamedEntity : Entity
    {
        protected NamedEntity(string uniqueIdentifier, string name, string description)
        {
            UniqueIdentifier = uniqueIdentifier; Name = name; Description = description;
        }
        public string UniqueIdentifier { get; private set; }
        public string Name { get; private set; }
        public string Description { get; private set; }
    }

    public class Certification : NamedEntity
    {
        public Certification(string uniqueIdentifier, string name, string description) : base(uniqueIdentifier, name, description) { }
    }

    public class Equipment : NamedEntity
    {
        public Equipment(string uniqueIdentifier, string name, string description) : base(uniqueIdentifier, name, description) { }
    }

    public class EquipmentCostCode : NamedEntity
    {
        public EquipmentCostCode(string uniqueIdentifier, string name, string description) : base(uniqueIdentifier, name, description) { }
    }

    /// <summary>Named by the retrieval interface only; the plug-in refuses the pay-period list.</summary>
    public class PayPeriod : Entity
    {
    }

    /// <summary>A note the field user wrote on an entry.</summary>
    public class Note
    {
        public DateTime NoteDate { get; set; }
        public string User { get; set; }
        public string Content { get; set; }
    }

    /// <summary>Hours (or units) an employee worked, as the host sends them to payroll.</summary>
    public class TimeEntry : Entity
    {
        public string EmployeeUniqueIdentifier { get; set; }
        public string JobUniqueIdentifier { get; set; }
        public string SubJobUniqueIdentifier { get; set; }
        public string CostCodeUniqueIdentifier { get; set; }
        public string CategoryUniqueIdentifier { get; set; }
        public string PayTypeUniqueIdentifier { get; set; }
        public string CertificationUniqueIdentifier { get; set; }
        public DateTime PeriodEndDate { get; set; }
        public DateTime WorkDate { get; set; }
        public DateTime? WorkStart { get; set; }
        public DateTime? WorkEnd { get; set; }
        public decimal? Hours { get; set; }
        public decimal? Units { get; set; }
        public decimal? UnitCost { get; set; }
        public decimal? Amount { get; set; }
        public bool Certified { get; set; }
        /// <summary>Empty, not null, when the entry has no notes: the plug-in joins them for every entry.</summary>
        public IEnumerable<Note> Notes { get; set; } = new Note[0];
    }

    /// <summary>Units in place or percent complete of a cost code, as the host sends them to job cost.</summary>
    public class ProductionUnit2 : Entity
    {
        public string JobUniqueIdentifier { get; set; }
        public string SubJobUniqueIdentifier { get; set; }
        public string CostCodeUniqueIdentifier { get; set; }
        public DateTime ReportDate { get; set; }
        public bool IsPercentageComplete { get; set; }
        public decimal ReportUnit { get; set; }
        public IEnumerable<Note> Notes { get; set; }
    }

    /// <summary>Named by the posting worker's refused methods only.</summary>
    public class ProductionUnit : Entity
    {
    }

    /// <summary>Named by the posting worker's refused methods only.</summary>
    public class EquipmentCost : Entity
    {
    }
}
