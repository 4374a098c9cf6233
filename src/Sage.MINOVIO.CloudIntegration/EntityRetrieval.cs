/*
 * Exposes the cloud connector's read operations for jobs, sub-jobs, cost codes, categories,
 * employees, pay types, certifications, equipment, equipment cost codes, vendors, contacts and
 * cost code production units. Each method except the pay period one follows the same sequence. It
 * creates a TraceHelper, which writes the operation name, user and data folder and starts timing.
 * It passes its four arguments unchanged to one shared EntityRetriever. It then hands the result
 * to Done, which writes the elapsed time and, in verbose mode, the returned data. The retriever's
 * result is returned as it came, so this class adds tracing around the calls and nothing else.
 */
using System;
using Sage.CRE.CloudConnector.Integration.Interfaces;
using Sage.CRE.CloudConnector.Integration.Interfaces.DataContracts;
using Sage.MINOVIO.CloudIntegration.Common;

using Sage.MINOVIO.CloudIntegration.EntityPosting;
using System.Security;
using Sage.MINOVIO.ReportAccessor;

namespace Sage.MINOVIO.CloudIntegration
{
    /// <summary>
    /// Handles standard "get" operations.
    /// </summary>
    public class EntityRetrieval : IEntityRetrieval, IEntityRetrieval2
    {
        #region Private Instance Fields

        /// <summary>
        /// One retriever is created per EntityRetrieval instance and reused by every method below,
        /// so any state it keeps is shared across all of these operations.
        /// </summary>
        private EntityRetriever _entityRetriever = new EntityRetriever();

        #endregion

        #region IEntityRetrieval Members

        public GetJobsResponse GetJobs(string userName, SecureString password, string dataFolderPath, string hashValue)
        {
            // Created before the retriever call so its stopwatch covers the whole retrieval. The
            // context string passed here is the operation name that appears in both the header and
            // the completion trace lines.
            TraceHelper th = new TraceHelper(userName, dataFolderPath, "GetJobs");

            GetJobsResponse jobsResponse = _entityRetriever.GetJobs(userName, password, dataFolderPath, hashValue);

            // Reached only if the retriever returns normally. If it throws, the exception
            // propagates to the caller, and no completion line or data dump is written for this
            // operation.
            th.Done(jobsResponse);

            return jobsResponse;
        }

        public EntityContainer<SubJob> GetSubJobs(string userName, SecureString password, string dataFolderPath, string hashValue)
        {
            TraceHelper th = new TraceHelper(userName, dataFolderPath, "GetSubJobs");

            EntityContainer<SubJob> subJobs = _entityRetriever.GetSubJobs(userName, password, dataFolderPath, hashValue);

            th.Done(subJobs);

            return subJobs;
        }

        public EntityContainer<CostCode> GetCostCodes(string userName, SecureString password, string dataFolderPath, string hashValue)
        {
            TraceHelper th = new TraceHelper(userName, dataFolderPath, "GetCostCodes");

            EntityContainer<CostCode> costCodes = _entityRetriever.GetCostCodes(userName, password, dataFolderPath, hashValue);

            th.Done(costCodes);

            return costCodes;
        }

        public EntityContainer<Category> GetCategories(string userName, SecureString password, string dataFolderPath, string hashValue)
        {
            TraceHelper th = new TraceHelper(userName, dataFolderPath, "GetCategories");

            EntityContainer<Category> categories = _entityRetriever.GetCategories(userName, password, dataFolderPath, hashValue);

            th.Done(categories);

            return categories;
        }

        public EntityContainer<Employee> GetEmployees(string userName, SecureString password, string dataFolderPath, string hashValue)
        {
            TraceHelper th = new TraceHelper(userName, dataFolderPath, "GetEmployees");

            EntityContainer<Employee> employees = _entityRetriever.GetEmployees(userName, password, dataFolderPath, hashValue);

            th.Done(employees);

            return employees;
        }

        public EntityContainer<PayPeriod> GetPayPeriods(string userName, SecureString password, string dataFolderPath, string hashValue)
        {
            // Thrown on every call before any TraceHelper is created, so this operation produces
            // no trace output at all.
            throw new NotSupportedException();
        }

        public EntityContainer<PayType> GetPayTypes(string userName, SecureString password, string dataFolderPath, string hashValue)
        {
            TraceHelper th = new TraceHelper(userName, dataFolderPath, "GetPayTypes");

            EntityContainer<PayType> payTypes = _entityRetriever.GetPayTypes(userName, password, dataFolderPath, hashValue);

            th.Done(payTypes);

            return payTypes;
        }

        public EntityContainer<Certification> GetCertifications(string userName, SecureString password, string dataFolderPath, string hashValue)
        {
            TraceHelper th = new TraceHelper(userName, dataFolderPath, "GetCertifications");

            EntityContainer<Certification> certifications = _entityRetriever.GetCertifications(userName, password, dataFolderPath, hashValue);

            th.Done(certifications);

            return certifications;
        }

        public EntityContainer<Equipment> GetEquipments(string userName, SecureString password, string dataFolderPath, string hashValue)
        {
            TraceHelper th = new TraceHelper(userName, dataFolderPath, "GetEquipments");

            EntityContainer<Equipment> equipment = _entityRetriever.GetEquipments(userName, password, dataFolderPath, hashValue);

            th.Done(equipment);

            return equipment;
        }

        public EntityContainer<EquipmentCostCode> GetEquipmentCostCodes(string userName, SecureString password, string dataFolderPath, string hashValue)
        {
            TraceHelper th = new TraceHelper(userName, dataFolderPath, "GetEquipmentCostCodes");

            EntityContainer<EquipmentCostCode> equipCC = _entityRetriever.GetEquipmentCostCodes(userName, password, dataFolderPath, hashValue);

            th.Done(equipCC);

            return equipCC;
        }

        public GetVendorsResponse GetVendors(string userName, SecureString password, string dataFolderPath, string hashValue)
        {
            TraceHelper th = new TraceHelper(userName, dataFolderPath, "GetVendors");

            GetVendorsResponse postEntryResponse = _entityRetriever.GetVendors(userName, password, dataFolderPath, hashValue);

            // The local name differs from the other methods, but the value is the vendors response
            // returned by the retriever, traced and returned unchanged.
            th.Done(postEntryResponse);

            return postEntryResponse;
        }

        #endregion

        #region IEntityRetrieval2 Members

        /// <summary>
        /// Member of IEntityRetrieval2. It uses the same trace, retrieve, done sequence as the
        /// IEntityRetrieval methods above.
        /// </summary>
        public GetContactsResponse GetContacts(string userName, SecureString password, string dataFolderPath, string hashValue)
        {
            TraceHelper th = new TraceHelper(userName, dataFolderPath, "GetContacts");

            GetContactsResponse getEntryResponse = _entityRetriever.GetContacts(userName, password, dataFolderPath, hashValue);

            th.Done(getEntryResponse);

            return getEntryResponse;
        }

        public EntityContainer<CostCodeProductionUnit> GetCostCodeProductionUnits(string userName, SecureString password, string dataFolderPath, string hashValue)
        {
            // The context string becomes part of both the header line and the "--... completed in"
            // line, so the two can be matched in the trace output.
            TraceHelper th = new TraceHelper(userName, dataFolderPath, "GetCostCodeProductionUnits");

            EntityContainer<CostCodeProductionUnit> getEntryResponse = _entityRetriever.GetCostCodeProductionUnits(userName, password, dataFolderPath, hashValue);

            th.Done(getEntryResponse);

            return getEntryResponse;
        }
        #endregion
    }
}
