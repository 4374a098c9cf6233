/*
 * Holds an application's name and abbreviation, each empty by default, and renders them as an
 * Application XML element with two attributes carrying those values; ToString returns that
 * element's XML text.
 */
using System.Xml.Linq;

namespace Sage.MINOVIO.ReportAccessor
{
	public class ApplicationElement
	{
		#region Private Members
		private string _appName = string.Empty;
		private string _appAbbr = string.Empty;
		#endregion
	
		#region Properties
		/// <summary>
		/// Application Name
		/// </summary>
		public string ApplicationName
		{
			get { return _appName;}
			set { _appName = value;}
		}
	
		public string ApplicationAbbreviation
		{
			get { return _appAbbr;}
			set { _appAbbr = value;}
		}
		#endregion
	
		#region Constructors and Init functions
		public ApplicationElement(string appName, string appAbbr)
		{
			ApplicationName = appName;
			ApplicationAbbreviation = appAbbr;
		}
	
		/// <summary>
		/// Copies both values from another instance into a new one, so a later property change on
		/// either instance does not affect the other.
		/// </summary>
		public ApplicationElement(ApplicationElement appElement) : this(appElement.ApplicationName, appElement.ApplicationAbbreviation) { }
		public ApplicationElement() : this(string.Empty, string.Empty) { }
		#endregion
	
		#region Class Methods
		public XElement ToXML()
		{
			// XAttribute rejects a null value, so both properties must be non-null when this runs.
			var returnXML = new XElement ("Application",
				new XAttribute("ApplicationName", ApplicationName),
				new XAttribute("ApplicationAbbreviation", ApplicationAbbreviation)
			);
			return returnXML;
		}
		public override string ToString()
		{ 
			return ToXML().ToString();
		}	
		#endregion
	}
}
