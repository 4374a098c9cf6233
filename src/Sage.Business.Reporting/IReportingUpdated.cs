using System;
using System.Runtime.InteropServices;

namespace Sage.Business.Reporting
{
	/// <summary>
	/// Summary description for IReportingUpdate.
	/// </summary>
	/// <remarks>
	/// 	<para><c>Usage:</c> When the interface IReportingUpdated is fired, it can
	/// 		be of assistance to check to see if the reporting db and the app db have the
	/// 		same version. When TaskUpdateSchemaVersion got called by the broker, the IDMQueryHelper
	/// 		needed to be created and methods call AFTER TaskUpdateSchemaVersion of the broker
	/// 		returned in order to insure that the querydef and table for versioning were in sync.
	/// 		IReportingUpdated has the job of telling you when this was.
	/// 	</para> 
	///		<para><c>Created:</c> 10/19/2006 10:36:28 AM</para> 
	/// </remarks>
	[Guid("4B27162D-F1F6-430c-AF43-971853A1CB7B"),
	ComVisible(true),
	InterfaceType(ComInterfaceType.InterfaceIsDual),
	System.Runtime.InteropServices.AutomationProxy(true)]
	public interface IReportingUpdated
	{
		void InquiriesUpdated(string sAppAbbr);
		void ReportsUpdated(string sAppAbbr);
	}
}
