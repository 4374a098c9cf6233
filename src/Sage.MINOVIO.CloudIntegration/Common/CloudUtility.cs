using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;
using System.Data;
using Sage.Data.CRE;
using Sage.CRE.CloudConnector.Integration.Interfaces.DataContracts;
using System.Reflection;
using System.IO;
using Sage.GoldInterop;
using Sage.Business.Security;
using Sage.Configuration;

namespace Sage.MINOVIO.CloudIntegration.Common
{
	public static class CloudUtility
	{
		private static bool _cachedSecurityEnabled = tsxCore.IsSecurityEnabled();

		private const string xmlElementUniqueID = "UniqueID";
		private const string xmlAttributeApplicationAbbr = "ApplicationAbbr";
		private const string xmlAttributeReportName = "ReportName";

		public static List<KeyValuePair<string, string>> GetInstalledApplicationsList()
		{
			// Build the list of applications available to registered interfaces
			List<KeyValuePair<string, string>> applicationList = new List<KeyValuePair<string, string>>();

			// Get an instance of the tsxInstalledApps - Loads the installed applications 
			tsxInstalledApps tsxInstalledApps = new tsxInstalledApps();

			// get the installed applications
			tsxInstalledApps.tsInstalledAppInfo[] tsInstalledAppInfo = tsxInstalledApps.GetApplicationInfo();

			// for each installed application
			foreach (tsxInstalledApps.tsInstalledAppInfo tsInstalledApp in tsInstalledAppInfo)
			{
				// Special case for Accounts Payable. We will change the view in the LS1 Integration Adapter.
				if (tsInstalledApp.EIS_Enabled || tsInstalledApp.Abbreviation.Equals("AB", System.StringComparison.CurrentCultureIgnoreCase))
				{
					// add the title, and typedesc to the returned object
					applicationList.Add(new KeyValuePair<string, string>(tsInstalledApp.Abbreviation, tsInstalledApp.DisplayName));
				}
			}
			return applicationList;
		}

		public static string GetAppName(string appAbbr)
		{
			// this method allows us to return the name for the application abbreviation.
			List<KeyValuePair<string, string>> applicationList = GetInstalledApplicationsList();

			foreach (KeyValuePair<string, string> item in applicationList)
			{
				if (item.Key == appAbbr)
				{
					return item.Value;
				}
			}

			return "";
		}

		/// <summary>
		/// Converts a DataTable to an XML string.
		/// </summary>
		/// <param name="dt">Value DataTable.</param>
		/// <returns>An XML representation of the DataTable.</returns>
		public static string ToStringAsXml(DataTable dt)
		{
			StringWriter sw = new StringWriter(CultureInfo.CurrentCulture);
			dt.WriteXml(sw, XmlWriteMode.IgnoreSchema);
			string xmlString = sw.ToString();
			return xmlString;
		}

		/// <summary>
		/// Converts a secure string to an unencrypted string.
		/// </summary>
		/// <param name="secureString">Value secure string.</param>
		/// <returns>A string from a secure string.</returns>
		public static string ToUnencryptedString(this System.Security.SecureString secureString)
		{
			string unencryptedString = string.Empty;

			if (secureString == null)
			{
				return unencryptedString;
			}

			IntPtr bstr = IntPtr.Zero;
			try
			{
				bstr = System.Runtime.InteropServices.Marshal.SecureStringToGlobalAllocUnicode(secureString);
				unencryptedString = System.Runtime.InteropServices.Marshal.PtrToStringUni(bstr);
			}
			finally
			{
				System.Runtime.InteropServices.Marshal.ZeroFreeGlobalAllocUnicode(bstr);
			}

			return unencryptedString;
		}

		/// <summary>
		/// Checks to see if security has been enabled on the system.
		/// </summary>
		/// <returns>True if security has been enabled; otherwise, false.</returns>
		public static bool IsSecurityEnabled()
		{
			return _cachedSecurityEnabled;
		}

		/// <summary>
		/// Initializes the current user.
		/// </summary>
		/// <param name="dataFolder">Value data folder.</param>
		/// <param name="username">Value username.</param>
		/// <param name="password">Value password.</param>
		/// <returns>True if the user is successfully initialized; otherwise, false.</returns>
		public static bool InitializeUser(string dataFolder, string username, System.Security.SecureString password)
		{
			const int ERROR = -1;
			int result = ERROR;
			try
			{
				result = tsxCore.Initialize(dataFolder, username, ToUnencryptedString(password));
			}
			catch
			{
				return false;
			}

			return result == 0;
		}

		/// <summary>
		/// Builds a unique identifier from the application abbreviation and the name of the report, call to action letter, or inquiry.
		/// </summary>
		/// <param name="applicationAbbr">Value application abbreviation.</param>
		/// <param name="name">Value report, inquiry, or call to action letter name.</param>
		/// <returns></returns>
		public static string BuildUniqueIdentifier(string applicationAbbr, string name)
		{
			var xml = new XElement(xmlElementUniqueID,
				new XAttribute(xmlAttributeApplicationAbbr, applicationAbbr),
				new XAttribute(xmlAttributeReportName, name));

			return xml.ToString();
		}

		/// <summary>
		/// audit the errors
		/// </summary>
		/// <param name="ex">Value exception being audited</param>
		/// <param name="_extraDescription">Value extra description</param>
		/// <param name="errors">Returns the error list to be updated by the call.</param>
		public static void FormatExceptionText(Exception ex, string _extraDescription, ref List<ErrorInformation> errors)
		{
			List<string> traces = null;
			FormatExceptionText(ex, _extraDescription, ref errors, ref traces);
		}

		/// <summary>
		/// tracing the errors
		/// </summary>
		/// <param name="ex">Value exception being traced</param>
		/// <param name="_extraDescription">Value extra extraDescription.</param>
		/// <param name="traces">Returns the trace list to be updated by the call.</param>
		public static void FormatExceptionText(Exception ex, string _extraDescription, ref List<string> traces)
		{
			List<ErrorInformation> errors = null;
			FormatExceptionText(ex, _extraDescription, ref errors, ref traces);
		}

		/// <summary>
		/// vest the errors and tracing
		/// </summary>
		/// <param name="ex">Value exception being audited and traced</param>
		/// <param name="_extraDescription">Value extra description</param>
		/// <param name="errors">Returns the error list to be updated by the call.</param>
		/// <param name="traces">Returns the trace list to be updated by the call.</param>
		public static void FormatExceptionText(Exception ex, string _extraDescription, ref List<ErrorInformation> errors, ref List<string> traces)
		{
			string extraDescription = "";
			if (_extraDescription != null) { extraDescription = _extraDescription; }

			if (errors != null)
			{
				string errorMessage = ex.Message;

				if (errorMessage.Contains(StringResource.FailedToRetrieveDataError))
				{
					errorMessage = StringResource.FailedToRetrieveDataError + " " + StringResource.FailedToRetrieveData_AdditionalVerbiage;
				}

				if (errorMessage.Contains(StringResource.FailedToOpenTheConnection))
				{
					errorMessage = StringResource.FailedToOpenTheConnection;
				}

				errors.Add(new ErrorInformation(extraDescription + ex.ToString(), errorMessage));

			}
			else if (traces != null)
			{
				traces.Add(extraDescription + ex.ToString());
			}

			if (traces != null)
			{
				traces.Add(ex.Message);

				if (ex.InnerException != null)
				{
					traces.Add(ex.InnerException.Message);
				}

				traces.Add(ex.Source);
				traces.Add(ex.StackTrace);
			}
		}

		/// <summary>
		/// Returns the shared binaries location, optionally combined with a file name.
		/// </summary>
		public static string SharedPath(string fileName = "")
		{
			string path = PathRegistrar.ResolveUrl(@"tspath://shared");

			if (string.IsNullOrEmpty(fileName))
			{
				return path;
			}

			return Path.Combine(path, fileName);
		}

		public static Assembly AssemblyResolveHandler(object sender, ResolveEventArgs e)
		{
			Assembly asm = null;
			try
			{
				string[] name = e.Name.Split(',');
				if (!name[0].EndsWith("resources"))
					asm = Assembly.LoadFrom(SharedPath(name[0] + ".dll"));
			}
			catch
			{
			}
			return asm;
		}

		public static short XK_ENTIRE = 0;                               //  Entire Company 
		public static short JC_JOB = 16;      //  Job data Object.
		public static string JobString = "Job";
		public static short AP_VENDOR = 6;                               //  Vendor Data Object
		public static string VendorString = "Vendor";
		public static string NotSpecifiedString = "na";

		/// <summary>
		/// Class to send a more detailed description of the report.
		/// </summary>
		public class ReportBasicInfo
		{
			private string _title;
			/// <summary>
			/// Returns the title.
			/// </summary>
			public string Title { get { return _title; } }

			private string _typeDesc;
			/// <summary>
			/// Returns the type description.
			/// </summary>
			public string TypeDesc { get { return _typeDesc; } }

			/// <summary>
			/// Basic report information.
			/// </summary>
			/// <param name="title">Value title.</param>
			/// <param name="typeDesc">Value type description.</param>
			public ReportBasicInfo(string title, string typeDesc)
			{
				_title = title;
				_typeDesc = typeDesc;
			}
		}
	}
}
