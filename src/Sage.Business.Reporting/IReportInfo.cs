using System;
using System.Runtime.InteropServices;

namespace Sage.Business.Reporting
{
	/// <summary>
	/// ReportInfo.
	/// </summary>
	/// <remarks>
	/// 	<para><c>Comments:</c></para> 
	/// 	<para>This interface provides access to a custome report.
	/// 	</para> 
	///		<para><c>Created:</c> 1/20/2004 5:46:35 PM</para> 
	/// </remarks>
	[Guid("5F4E6070-7552-4e21-A652-AAAD42BB23D5"),
	InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IReportInfo
	{
		string PathName{get;}
	}
}
