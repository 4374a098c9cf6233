/*
 * Reports the interface and product versions by forwarding both calls to a DataConnectionVerifier,
 * the same type that serves the credential checks.
 */
using Sage.CRE.CloudConnector.Integration.Interfaces;
using Sage.CRE.CloudConnector.Integration.Interfaces.DataContracts;
using Sage.MINOVIO.CloudIntegration.Common;

namespace Sage.MINOVIO.CloudIntegration
{
	public class VersionInfo : IVersionInfo
	{
		private DataConnectionVerifier dcv = new DataConnectionVerifier();

		public GetInterfaceVersionResponse GetInterfaceVersion()
		{
			return dcv.GetInterfaceVersion();
		}

		public GetProductVersionResponse GetProductVersion()
		{
			return dcv.GetProductVersion();
		}
	}
}
