/*
 * Answers the cloud connector's credential, administrator-role, company-list and version queries
 * by opening a data connection with the caller's credentials and asking SecurityServices about
 * role membership. Each credential or connection method first re-attaches the private assembly
 * resolver to the current AppDomain. Failures pass through CloudUtility.FormatExceptionText into
 * local error and trace lists, and the method then returns either a success response or an error
 * response carrying a five-minute TimeSpan. A DataConnectionProvider is disposed only when
 * EstablishConnection succeeded. The two version methods never touch the data; they read the
 * product manifest or the interface assembly's file version.
 */
using System;
using System.Collections.Generic;
using System.Security;
using Sage.CRE.CloudConnector.Integration.Interfaces;
using Sage.GoldInterop;

using Sage.CRE.CloudConnector.Integration.Interfaces.DataContracts;
// This has the DataFolders Array, that can be accessed during debugging, as the Company(ies) that the user can log through
using Sage.Data.CRE;
using Sage.Business.Security;
using System.Reflection;
using System.Diagnostics;
using Sage.Services;
using Sage.Configuration;

namespace Sage.MINOVIO.CloudIntegration.Common
{
	public class DataConnectionVerifier : IVerifyCredentials, IVersionInfo
	{
        /// <summary>
        /// Resolved once, when the class is first used; the resolver below appends a backslash and
        /// a file name to it.
        /// </summary>
        private static string sharedPath = PathRegistrar.ResolveUrl(@"tspath://shared");

		public ValidApplicationAdministratorResponse ValidApplicationAdministrator(string username)
		{
			AppDomain currentDomain = AppDomain.CurrentDomain;
			// Removing before adding leaves the handler registered at most once, however many
			// times these methods run; removing a handler that was never added does nothing.
			currentDomain.AssemblyResolve -= new ResolveEventHandler (AssemblyResolveHandler);
			currentDomain.AssemblyResolve += new ResolveEventHandler (AssemblyResolveHandler);

			List<string> traces = new List<string>();
			List<ErrorInformation> errors = new List<ErrorInformation>();

			bool valid = false;
			try
			{
				// Role membership is queried only when security is enabled; with security off the
				// user is never reported as an administrator. The flag is the value CloudUtility
				// cached when its type was initialised.
				if (CloudUtility.IsSecurityEnabled())
				{
					valid = SecurityServices.UserIsRoleMember(username, "Application Administrator");
				}
				else
				{
					valid = false;
				}
			}
			catch (Exception ex)
			{
                CloudUtility.FormatExceptionText(ex, "", ref errors, ref traces);
				valid = false;
				// Only an exception leads to the error response; a normal check, whether true or
				// false, returns the trace array and the flag.
				return new ValidApplicationAdministratorResponse(errors, new TimeSpan(0, 5, 0), traces);
			}

			return new ValidApplicationAdministratorResponse(traces.ToArray(), valid);
		}

		/// <summary>
		/// Unlike the one-argument overload, this one first proves the password by opening a
		/// connection with an empty connection string, so a failed login yields the error response
		/// rather than a plain false.
		/// </summary>
		public ValidApplicationAdministratorResponse ValidApplicationAdministrator(string username, SecureString password)
		{
			AppDomain currentDomain = AppDomain.CurrentDomain;
			currentDomain.AssemblyResolve -= new ResolveEventHandler (AssemblyResolveHandler);
			currentDomain.AssemblyResolve += new ResolveEventHandler (AssemblyResolveHandler);
			
			List<string> traces = new List<string>();
			List<ErrorInformation> errors = new List<ErrorInformation>();
			bool valid = false;
			DataConnectionProvider connectionHelper = new DataConnectionProvider(username, password, string.Empty);
			bool bConnectionEstablished = false;

			try
			{
				connectionHelper.EstablishConnection();
				bConnectionEstablished = true;

				if (CloudUtility.IsSecurityEnabled())
				{
					valid = SecurityServices.UserIsRoleMember(username, "Application Administrator");
				}
				else
				{
					valid = false;
				}
			}
			catch (Exception ex)
			{
                CloudUtility.FormatExceptionText(ex, "", ref errors, ref traces);
				valid = false;
			}
			finally
			{
				// Nothing needs releasing when EstablishConnection threw, so Dispose runs only
				// after a successful open.
				if (bConnectionEstablished)
				{
					connectionHelper.Dispose();
				}
			}

			// The response shape depends on the connection, not on the role result: once
			// connected, a user without the role, a system with security off, or an exception in
			// the role check all return the success response with valid false.
			if (bConnectionEstablished)
			{
				return new ValidApplicationAdministratorResponse(traces.ToArray(), valid);
			}
			else
			{
				return new ValidApplicationAdministratorResponse(errors, new TimeSpan(0, 5, 0), traces);
			}
		}

		public ApplicationAdministratorCredentialsRequiredResponse ApplicationAdministratorCredentialsRequired()
		{
			// Always reports that administrator credentials are required, with no error list.
			return new ApplicationAdministratorCredentialsRequiredResponse(null, true);
		}

		public ValidCredentialsResponse ValidCredentials(string username, SecureString password)
		{
			AppDomain currentDomain = AppDomain.CurrentDomain;
			currentDomain.AssemblyResolve -= new ResolveEventHandler (AssemblyResolveHandler);
			currentDomain.AssemblyResolve += new ResolveEventHandler (AssemblyResolveHandler);
			
            List<string> traces = new List<string>();
			List<ErrorInformation> errors = new List<ErrorInformation>();
			bool valid = false;
			DataConnectionProvider connectionHelper = new DataConnectionProvider(username, password, string.Empty);
			bool bConnectionEstablished = false;

            try
            {
				connectionHelper.EstablishConnection();
				bConnectionEstablished = true;
				// Credentials count as valid exactly when a connection can be opened with them.
				valid = true;
            }
			catch (Exception ex)
			{
                CloudUtility.FormatExceptionText(ex, "", ref errors, ref traces);
				valid = false;
			}
			finally
			{
				if (bConnectionEstablished)
				{
					connectionHelper.Dispose();
				}
			}

			if (bConnectionEstablished)
			{
				return new ValidCredentialsResponse(traces.ToArray(), valid);
			}
			else
			{
				return new ValidCredentialsResponse(errors, new TimeSpan(0, 5, 0), traces);
			}
        }

		public ValidConnectionsForCredentialsResponse ValidConnectionsForCredentials(string username, SecureString password)
        {
			AppDomain currentDomain = AppDomain.CurrentDomain;
			currentDomain.AssemblyResolve -= new ResolveEventHandler (AssemblyResolveHandler);
			currentDomain.AssemblyResolve += new ResolveEventHandler (AssemblyResolveHandler);
			
			List<string> traces = new List<string>();
			List<ErrorInformation> errors = new List<ErrorInformation>();
			Connection[] validConnections = null;
			DataConnectionProvider connectionHelper = new DataConnectionProvider(username, password, string.Empty);
			bool bConnectionEstablished = false;

            try
            {
                connectionHelper.EstablishConnection();
				bConnectionEstablished = true;
				// The administrator flag is handed to DataFolderListProvider, which uses it to
				// decide which company data folders this user may see.
				bool validAppAdmin = SecurityServices.UserIsRoleMember(username, "Application Administrator");
				DataFolderListProvider dataFolderListProvider = new DataFolderListProvider(username, password, validAppAdmin);
				validConnections = dataFolderListProvider.GetDataFolderList();
			}
			catch (Exception ex)
			{
                CloudUtility.FormatExceptionText(ex, "", ref errors, ref traces);
				// Disposing here and then clearing the flag makes the finally block skip a second
				// Dispose and routes the result to the error response, so a failure in the role
				// check or folder listing is reported as an error even though the connection
				// opened.
				if (bConnectionEstablished)
				{
					connectionHelper.Dispose();
				}
				bConnectionEstablished = false;
			}
			finally
			{
				if (bConnectionEstablished)
				{
					connectionHelper.Dispose();
				}
			}

			if (bConnectionEstablished)
			{
				// An empty array, when no folder is accessible, still counts as success.
				return new ValidConnectionsForCredentialsResponse(traces.ToArray(), validConnections);
			}
			else
			{
				return new ValidConnectionsForCredentialsResponse(errors, new TimeSpan(0, 5, 0), traces);
			}
        }

		public ValidateConnectionResponse ValidateConnection(string username, SecureString password, string connectionString)
        {
			AppDomain currentDomain = AppDomain.CurrentDomain;
			currentDomain.AssemblyResolve -= new ResolveEventHandler (AssemblyResolveHandler);
			currentDomain.AssemblyResolve += new ResolveEventHandler (AssemblyResolveHandler);
			
			List<string> traces = new List<string>();
			List<ErrorInformation> errors = new List<ErrorInformation>();
			// Only this method passes a caller-supplied connection string to the provider; the
			// others pass an empty one.
			DataConnectionProvider connectionHelper = new DataConnectionProvider(username, password, connectionString);
			bool bConnectionEstablished = false;

            try
            {
                connectionHelper.EstablishConnection();
                bConnectionEstablished = true;
            }
            catch (Exception ex)
            {
                CloudUtility.FormatExceptionText(ex, "", ref errors, ref traces);
            }
			finally
			{
				if (bConnectionEstablished)
				{
					connectionHelper.Dispose();
				}
			}

			if (bConnectionEstablished)
            {
				// Here the trace list itself is passed rather than an array.
				return new ValidateConnectionResponse(traces, bConnectionEstablished, null);
			}
			else
			{
				return new ValidateConnectionResponse(errors, new TimeSpan(0, 5, 0), traces);
			}
        }

        /// <summary>
        /// Verify the version of the application and get the versions as an object which 
        /// includes the back ERPLinkage version and the Full Product Version for the product as a whole
        /// </summary>
        /// <returns></returns>
        public GetProductVersionResponse GetProductVersion()
        {
            bool success = false;
            string fullProductVersion = "";
            List<string> traces = new List<string>();
            List<ErrorInformation> errors = new List<ErrorInformation>();
            try
            {
                // Takes the first suite whose name starts with "Solvinor Office" and has
                // SIMManagedProducts, and within it the first product named "Accounting". For
                // example, if the first matching suite has no Accounting product, its inner loop
                // ends with the version still empty and the outer loop moves on to the next
                // matching suite.
                ProductManifest manifest = new ProductManifest(true);
                //loop through all included suites
                foreach (Suite suite in manifest.Suites)
                {
                    //We are only interested in "Solvinor Office" components, and they must have SIMManagedProducts
                    if (suite.Name.StartsWith("Solvinor Office") && (suite.SIMManagedProducts != null))
                    {
                        //here we have SIMManagedProducts, so pick the right one
                        foreach (SIMManagedProduct simManagedProduct in suite.SIMManagedProducts)
                        {
                            if (!string.IsNullOrEmpty(simManagedProduct.Name) && (simManagedProduct.Name == "Accounting"))
                            {
                                //Found it. Set the version and get out.
                                fullProductVersion = simManagedProduct.Version;
                                // Leaves only the inner loop; the check after it stops the outer
                                // loop.
                                break;
                            }
                        }
                        // A matching Accounting product whose Version is empty leaves
                        // fullProductVersion empty, so the search carries on and may end in the
                        // not-found error.
                        if (!string.IsNullOrEmpty(fullProductVersion))
                        {
                            break;
                        }
                    }
                }
                if (!string.IsNullOrEmpty(fullProductVersion))
                {
                    //found it
                    success = true;
                }
                else
                {
                    // Not finding the version is not an exception: the error is added directly and
                    // the trace list stays empty.
                    errors.Add(new ErrorInformation("Version information not found in ProductManifest.", "Version information not found."));
                }
            }
            catch (Exception ex)
            {
                // The prefix is placed before ex.ToString() in the error's detailed text.
                CloudUtility.FormatExceptionText(ex, "GetProductVersion exception: ", ref errors, ref traces);
                success = false;
            }

            if (success)
            {
                return new GetProductVersionResponse(traces, fullProductVersion);
            }
            else
            {
                return new GetProductVersionResponse(errors, null, traces);
            }
        }


        /// <summary>
        /// Verify the version of the application and get the versions as an object which 
        /// includes back the version for the interface assembly Sage.CRE.CloudConnector.Integration.Interfaces
        /// </summary>
        /// <returns></returns>
		public GetInterfaceVersionResponse GetInterfaceVersion()
		{
			bool success = false;
			string fileVersion = "";
			List<string> traces = new List<string>();
			List<ErrorInformation> errors = new List<ErrorInformation>();
			try
			{
				// Uses the assembly that defines IVersionInfo and reads the file version from its
				// file on disk, not its assembly version.
				Assembly asmb = typeof(IVersionInfo).Assembly;
				fileVersion = FileVersionInfo.GetVersionInfo(asmb.Location).FileVersion;
				if (!string.IsNullOrEmpty(fileVersion))
				{
					//found it
					success = true;
				}
				else
				{
					errors.Add(new ErrorInformation("Version information not found for Sage.CRE.CloudConnector.Integration.Interfaces.", "Version information not found."));
				}
			}
			catch (Exception ex)
			{
                CloudUtility.FormatExceptionText(ex, "GetInterfaceVersion exception: ", ref errors, ref traces);
				success = false;
			}

			if (success)
			{
				return new GetInterfaceVersionResponse(traces, fileVersion);
			}
			else
			{
				return new GetInterfaceVersionResponse(errors, null, traces);
			}
		}

		/// <summary>
		/// Takes the simple name before the first comma, skips names ending in "resources" so
		/// satellite resource lookups fall through, and loads that name plus ".dll" from
		/// sharedPath. For example, "Foo.Bar, Culture=neutral" loads sharedPath\Foo.Bar.dll. Any
		/// load failure is swallowed and null is returned, so the runtime's own resolution failure
		/// stands.
		/// </summary>
		private static Assembly AssemblyResolveHandler (object sender, ResolveEventArgs e)
		{
			Assembly asm = null;
			try
			{
				string[] name = e.Name.Split(',');
				if (!name[0].EndsWith("resources"))
					asm = Assembly.LoadFrom(sharedPath + "\\" + name[0] + ".dll");
			}
			catch
			{
			}

			return asm;
		}

		private class DataConnectionVerifierException : Exception
		{
			public DataConnectionVerifierException(string message)
				: base(message)
			{
			}

			public DataConnectionVerifierException(string message, Exception innerException)
				: base(message, innerException)
			{
			}
		}
	}
}
