/*
 * Exposes one static method per list the connector reads: equipment cost codes, equipment, jobs,
 * sub-jobs, cost codes, cost code production units, categories, employees, pay types and
 * certifications. Each method creates a new provider object and returns the array from that
 * provider's GetEntities call. Nothing is kept between calls, so every call reads the data again
 * and returns a separate array. No exceptions are caught here, so any error a provider raises
 * reaches the caller unchanged.
 */
using Sage.CRE.CloudConnector.Integration.Interfaces.DataContracts;

namespace Sage.MINOVIO.CloudIntegration.Common
{
    #region ListProvider

    /// <summary>
    /// Provides a list of entities
    /// </summary>
    public static class ListProvider
    {
        /// <summary>
        /// Gets the equipment cost code list.
        /// </summary>
        /// <returns></returns>
        public static EquipmentCostCode[] GetEquipmentCostCodes()
        {
            // The provider is a local that is dropped once its array is returned, so no result is
            // cached in this class.
            EQEquipmentCostCodeListProvider provider = new EQEquipmentCostCodeListProvider();
            return provider.GetEntities();
        }

        /// <summary>
        /// Gets the equipment list
        /// </summary>
        /// <returns></returns>
        public static Equipment[] GetEquipments()
        {
            EQEquipmentListProvider provider = new EQEquipmentListProvider();
            return provider.GetEntities();
        }

        #region JC

        /// <summary>
        /// Gets the job list.
        /// </summary>
        /// <returns></returns>
        public static Job[] GetJobs()
        {
            // The job, sub-job, cost code, production unit and category lists follow the same
            // pattern, each with its own provider type.
            JCJobListProvider provider = new JCJobListProvider();
            return provider.GetEntities();
        }

        /// <summary>
        /// Gets the sub job list.
        /// </summary>
        /// <returns></returns>
        public static SubJob[] GetSubJobs()
        {
            JCSubJobListProvider provider = new JCSubJobListProvider();
            return provider.GetEntities();
        }

        /// <summary>
        /// Gets the cost code list.
        /// </summary>
        /// <returns></returns>
        public static CostCode[] GetCostCodes()
        {
            JCCostCodeListProvider provider = new JCCostCodeListProvider();
            return provider.GetEntities();
        }

        /// <summary>
        /// Gets the cost code production unit list.
        /// </summary>
        /// <returns></returns>
        public static CostCodeProductionUnit[] GetCostCodeProductionUnits()
        {
            JCCostCodeCodeProductionUnitListProvider provider = new JCCostCodeCodeProductionUnitListProvider();
            return provider.GetEntities();
        }

        /// <summary>
        /// Gets the category list.
        /// </summary>
        /// <returns></returns>
        public static Category[] GetCategories()
        {
            JCCategoryListProvider provider = new JCCategoryListProvider();
            return provider.GetEntities();
        }

        #endregion

        #region PR
        /// <summary>
        /// Gets the employees.
        /// </summary>
        /// <returns></returns>
        public static Employee[] GetEmployees()
        {
            // The employee, pay type and certification lists follow the same pattern.
            PREmployeeListProvider provider = new PREmployeeListProvider();
            return provider.GetEntities();
        }

        /// <summary>
        /// Gets the pay types.
        /// </summary>
        /// <returns></returns>
        public static PayType[] GetPayTypes()
        {
            // Pay types come from the provider named for pay IDs; its GetEntities result is typed
            // as PayType.
            PRPayIDListProvider provider = new PRPayIDListProvider();
            return provider.GetEntities();
        }

        /// <summary>
        /// Gets the certifications.
        /// </summary>
        /// <returns></returns>
        public static Certification[] GetCertifications()
        {
            PRCertificationListProvider provider = new PRCertificationListProvider();
            return provider.GetEntities();
        }
        #endregion
    }
    #endregion
}
