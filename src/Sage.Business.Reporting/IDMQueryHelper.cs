using System;
using System.Runtime.InteropServices;

namespace Sage.Business.Reporting
{
	/// <summary>
	/// Summary description for IDMQueryHelper.
	/// </summary>
	/// <remarks>
	/// 	<para><c>Usage:</c> When the interface IReportingUpdated is fired, it can
	/// 		be of assistance to check to see if the reporting db and the app db have the
	/// 		same version.  When TaskUpdateSchemaVersion got called by the broker, the IDMQueryHelper
	/// 		needed to be created and methods call AFTER TaskUpdateSchemaVersion of the broker
	/// 		returned in order to insure that the querydef and table for versioning were in sync.
	/// 		IReportingUpdated has the job of telling you when this was.
	/// 	</para> 
	/// 	<para><c>Comments:</c></para>
	///		<para>In 2007.0 when IDMQueryHelper existed, it was instantiated as soon as a business object
	///			for a given application was created.  Since it then became possible
	///			that querydefs and tables like tabSysDBVersion were out of sync all
	///			usage was replaced by IReportingUpdated, which could sync up on events
	///			instead of just at window create time to avoid out of sync issues shown
	///			with partial error checking in 2007.0
	///		</para>
	///		<para>In 2007.1 this object is instantiated and deployed as a proxy/stub, but no
	///			code has been completed to tell when events have fired.  It will be
	///			completed by 2007.6, so do not use if referencing 2007.1.  Proxy/Stub
	///			was built in case someone built a 2007.1 test if the 2007.6 completion
	///			was ignored by business object services.
	///		</para>  
	/// </remarks>
	[Guid("BFD218A2-FEB2-4EAE-953A-CDA1F9615E1A"),
	ComVisible(true),
	InterfaceType(ComInterfaceType.InterfaceIsDual),
	System.Runtime.InteropServices.AutomationProxy(true)]
	public interface IDMQueryHelper
	{
		bool IsDMAndAcctSameVersion();
	}
}
