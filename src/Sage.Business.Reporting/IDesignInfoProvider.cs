using System;
using System.Runtime.InteropServices;

namespace Sage.Business.Reporting
{
	/// <summary>
	/// DesignInfoProvider.
	/// </summary>
	/// <remarks>
	/// 	<para><c>Comments:</c></para> 
	/// 	<para>This interface provides access to the logic to externally tell us the custom
	/// 		reports and inquiries for a specific Application.
	/// 	</para> 
	///		<para><c>Created:</c> 1/20/2004 5:45:01 PM</para> 
	/// </remarks>
	[Guid("91325B6E-590B-4e7c-A9CB-10FBF545E21D"), 
	InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IDesignInfoProvider
	{
		int TaskOffset{get;set;}
		bool UserFileExists(string appAbbrev);
		IDesignInfoCollection DesignsFromAppAbbreviation(string appAbbrev);
        IDesignInfoCollection DesignsFromFileAndPath(string fullPathAndFile);
        IAppDesignInfoCollection[] InstalledDesigns();
	}
}
