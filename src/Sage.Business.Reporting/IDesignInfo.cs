using System;
using System.Runtime.InteropServices;

namespace Sage.Business.Reporting
{
	/// <summary>
	/// DesignInfo.
	/// </summary>
	/// <remarks>
	/// 	<para><c>Comments:</c></para> 
	/// 	<para>This structure provides information regarding a custom report or inquiry.
	/// 	</para> 
	///		<para><c>Created:</c> 1/20/2004 5:43:49 PM</para> 
	/// </remarks>
	[Guid("78F2A218-C23F-486d-8A28-83F731CB26BB"),
	InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IDesignInfo
	{
		string Title {get;}
		int TitleAcceleratorPosition {get;}
		string SubMenu {get;}
		int SubMenuAcceleratorPosition {get;}
		string BitmapText {get;}
		int ReportType {get;}
		string ReportPath {get;}
	}
}
