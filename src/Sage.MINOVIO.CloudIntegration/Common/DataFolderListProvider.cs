using System;
using System.Collections.Generic;
using System.Security;

using Sage.Data.CRE;
using Sage.CRE.CloudConnector.Integration.Interfaces.DataContracts;
using System.Data;


namespace Sage.MINOVIO.CloudIntegration.Common
{
	public class DataFolderListProvider
	{
		private string _username;
		private bool _validAppAdmin;

		public DataFolderListProvider(string username, SecureString password, bool validAppAdmin)
		{
			this._username = username;
			this._validAppAdmin = validAppAdmin;
		}

		public Connection[] GetDataFolderList()
		{
			// Get the list of companies for the applications (see below)
			CompanyList theCompanyList = CompanyList.GetList();

			// This emulates the current list in LS1
			Dictionary<string, string> companyNames = new Dictionary<string, string>();
			foreach (Company company in theCompanyList.Companies)
			{
				// must be unique on datafolder path, we will grab the first name given for the folder, but spit out all the folders
				foreach (DataFolderHintPath folderPath in company.DataFolders)
				{
					if (!companyNames.ContainsKey(folderPath.DataFolderPath.ToUpper()))
					{
						companyNames.Add(folderPath.DataFolderPath.ToUpper(), company.CompanyName);
					}
				}
			}

			List<Connection> connections = new List<Connection>();

			try
			{
				// Pull the SecurityRoleActivities from the table
				DataTable _dtSecurityRoleActivitiesForCompany = Sage.MINOVIO.CloudIntegration.Common.DataHelpers.GetSecurityRoleActivitiesForCompany();

				// If there are security role activities
				if (_dtSecurityRoleActivitiesForCompany != null && _dtSecurityRoleActivitiesForCompany.Rows != null && _dtSecurityRoleActivitiesForCompany.Rows.Count > 0)
				{
					// Continue if security is enabled and the user has roles, or if security is disabled at a system level
					DataTable SecurityRolesForUser = Sage.MINOVIO.CloudIntegration.Common.DataHelpers.GetRolesForSecurityUser(_username);

					if ((Sage.MINOVIO.CloudIntegration.Common.CloudUtility.IsSecurityEnabled() && SecurityRolesForUser != null && SecurityRolesForUser.Rows != null && SecurityRolesForUser.Rows.Count > 0) ||
						!Sage.MINOVIO.CloudIntegration.Common.CloudUtility.IsSecurityEnabled())
					{
						foreach (DataRow dataRow in _dtSecurityRoleActivitiesForCompany.Rows)
						{
							if (Sage.MINOVIO.CloudIntegration.Common.DataHelpers.IsSecurityRoleActivityAccessible(SecurityRolesForUser, dataRow, _validAppAdmin))
							{
								string company_path = string.Empty;
								string company_name = string.Empty;
								if (Sage.MINOVIO.CloudIntegration.Common.DataHelpers.IsValidDataFolder(dataRow, out company_path, out company_name))
								{
									Connection connection = new Connection(company_path, company_name.ToUpper(), company_name.ToUpper());

									// Update the connection just to be safe
									if (companyNames.ContainsKey(company_name.ToUpper()))
									{
										if (!connections.Contains(connection))
										{
											company_path = string.Empty;
											if (companyNames.TryGetValue(company_name.ToUpper(), out company_path))
											{
												// This will update the Value based on the company_path (datafolderpath) with the company name
												connection.Name = company_path;
											}

											// Add this connection to the connections - we will take the first of these only
											connections.Add(connection);
										}
									}
								}
							}
						}
					}
				}
			}
			catch
			{
				string format_error = String.Format(StringResource.DataFolderListError, _username);
				throw new DataFolderListProviderException(format_error);
			}

			return connections.ToArray();
		}

		private class DataFolderListProviderException : Exception
		{
			public DataFolderListProviderException(string message)
				: base(message)
			{
			}

			public DataFolderListProviderException(string message, Exception innerException)
				: base(message, innerException)
			{
			}
		}
	}
}
