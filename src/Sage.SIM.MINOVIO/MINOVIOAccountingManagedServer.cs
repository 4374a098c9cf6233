using System;
using Sage.Sim.Shared.ManagedServerProducts;
using Sage.Services;
using System.Diagnostics;
namespace Sage.SIM.MINOVIO
{
    /// <summary>
    /// Used by the Sim Launcher to obtain version and installation information about the Accounting MINOVIO manager
    /// </summary>
    public class MINOVIOAccountingManagedServer : IManagedServerProduct
    {
        #region Private members
        private const string SOLVINOR_SUBKEY = @"Software\Solvinor\General";
		// The SIM ManagedProduct name for Accounting
		private const string SIM_MANAGEDPRODUCT_NAME = "Accounting";       
		private const string PRODUCTMANIFEST_SUITE_NAME = "Solvinor Office"; 
        #endregion

        #region IProduct implementation
        public string ProductId
        {
            get { return "MINOVIOAccounting"; }
        }

        public string FriendlyName
        {
            get { return "Fabrikam Solvinor Office Accounting"; }
        }
        #endregion

        #region IManagedServerProduct implementation
        public string SupportedClientVersion
        {
            get
            {
                string versionString = "";
                try
                {
                    // Get what version of the Server is compatible with this version of the Client
                    ProductManifestLite productManifest = new ProductManifestLite();
                    Version clientVersion = productManifest.GetType().Assembly.GetName().Version;
                    string baseVersion = clientVersion.Major.ToString() + "." + clientVersion.Minor.ToString();
                    versionString = productManifest.GetSIMManagedProductVersion(PRODUCTMANIFEST_SUITE_NAME, baseVersion, "SIMManagedProducts." + SIM_MANAGEDPRODUCT_NAME);
                }
                catch (Exception exception)
                {
                    // If this didn't work, then we can't determine what version of the Server is compatible with this Client. 
                    // If the Client and the Server are not compatible we do not want to launch.
                    // Don't let the user know because an exception will probably just confuse them. Log it instead.
                    string info = "There was a problem obtaining Server version from ProductManifest.xml: " + exception.Message;
                    System.Diagnostics.Trace.WriteLine(info);
                }
                return versionString;
            }
        }

        public string CustomerId
        {
            get
            {
                return ""; // MINOVIO Accounting does not have Customer Codes, so no need for customer id.
            }
        }

        public string RegistrationNumber
        {
            get
            {
                return ""; // MINOVIO Accounting does not have an RS#, so no need for a registration number.
            }
        }

		public string BaseVersion
        {
			get
            {
				string[] strparts = this.SupportedClientVersion.Split('.');
				if (strparts.Length < 2)
					return strparts[0];
				return  strparts[0] + '.' + strparts[1];
			}
		}

        /// <summary>
        /// The currently running version of the MINOVIO Server, taken to be the supported client version
        /// </summary>
        public string InstalledVersion
        {
            get
            {
                return SupportedClientVersion;
            }
        }

        #endregion

    }
}
