/*
 * Answers the credential and connection checks of IVerifyCredentials by forwarding each call
 * unchanged to the DataConnectionVerifier that the instance creates.
 */
using System.Security;
using Sage.CRE.CloudConnector.Integration.Interfaces;
using Sage.CRE.CloudConnector.Integration.Interfaces.DataContracts;
using Sage.MINOVIO.CloudIntegration.Common;

namespace Sage.MINOVIO.CloudIntegration
{
	public class VerifyCredentials : IVerifyCredentials
	{
		/// <summary>
		/// Created with the instance and shared by all five methods, so any state it holds lasts as
		/// long as this object. None of the methods adds tracing or catches exceptions.
		/// </summary>
		private DataConnectionVerifier dcv = new DataConnectionVerifier();

		public ApplicationAdministratorCredentialsRequiredResponse ApplicationAdministratorCredentialsRequired()
		{
			return dcv.ApplicationAdministratorCredentialsRequired();
		}

		public ValidApplicationAdministratorResponse ValidApplicationAdministrator(string userName, SecureString password)
		{
			return dcv.ValidApplicationAdministrator(userName, password);
		}

		public ValidConnectionsForCredentialsResponse ValidConnectionsForCredentials(string userName, SecureString password)
		{
			return dcv.ValidConnectionsForCredentials(userName, password);
		}

		public ValidCredentialsResponse ValidCredentials(string userName, SecureString password)
		{
			return dcv.ValidCredentials(userName, password);
		}

		public ValidateConnectionResponse ValidateConnection(string userName, SecureString password, string connectionInfo)
		{
			return dcv.ValidateConnection(userName, password, connectionInfo);
		}
	}
}
