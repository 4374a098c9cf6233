/*
 * Maps a provider name to a new connection object of the matching type, comparing names
 * case-insensitively under the current culture. It also exposes the accepted names. The static
 * constructor fills and sorts the shared name list once, before first use. Providers hands out an
 * array built from that list, so callers never change it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Sage.Data.CRE.Transactional
{
    public sealed class ConnectionFactory
    {
        /// <summary>
        /// The names are sorted alphabetically by the default string comparer, so Providers lists
        /// them in a different order from the constants below.
        /// </summary>
        static ConnectionFactory()
        {
            m_providers = new List<string>();
            m_providers.AddRange(new string[] { m_accountingDataProvider, m_coreProvider, m_estimatingDatabaseProvider, m_estimatingEstimateProvider, m_systemProvider});
            m_providers.Sort();
        }

        public static string[] Providers
        {
            get
            {
                // ToArray builds a new array on every call, so editing the result does not affect
                // m_providers.
                return m_providers.ToArray();
            }
        }

        #region Methods
        /// <summary>
        /// Each call returns a new instance. For example, "core" and "CORE" both yield a
        /// CoreConnection, because the third argument of Compare makes it ignore case.
        /// </summary>
        public static IDataConnection CreateConnection(string provider)
        {
            IDataConnection cnn = null;

            if (String.Compare(provider, m_accountingDataProvider, true, CultureInfo.CurrentCulture) == 0)
            {
                cnn = new AccountingDataConnection();
            }
            else if (String.Compare(provider, m_coreProvider, true, CultureInfo.CurrentCulture) == 0)
            {
                cnn = new CoreConnection();
            }
            else if (String.Compare(provider, m_estimatingDatabaseProvider, true, CultureInfo.CurrentCulture) == 0)
            {
                cnn = new EstimatingDatabaseConnection();
            }
            else if (String.Compare(provider, m_estimatingEstimateProvider, true, CultureInfo.CurrentCulture) == 0)
            {
                cnn = new EstimatingDataConnection();
            }
            else if (String.Compare(provider, m_systemProvider, true, CultureInfo.CurrentCulture) == 0)
            {
                cnn = new SystemConnection();
            }
            else
            {
                // A null or unrecognized name ends here. A null name compares unequal to every
                // constant, so it also produces this ArgumentException.
                string msg = String.Format("Invalid provider argument for ConnectionFactory: {0}", provider);
                throw new ArgumentException(msg, "provider");
            }

            return cnn;
        }
        #endregion

        private const string m_accountingDataProvider = "Accounting Data";
        private const string m_coreProvider = "Core";
        private const string m_estimatingDatabaseProvider = "Estimating Database";
        private const string m_estimatingEstimateProvider = "Estimating Estimate";
        private const string m_systemProvider = "System";
        /// <summary>
        /// Shared by all callers and written only by the static constructor.
        /// </summary>
        private static List<string> m_providers;
    }
}
