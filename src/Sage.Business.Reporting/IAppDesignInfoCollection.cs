using System;
using System.Runtime.InteropServices;

namespace Sage.Business.Reporting
{
	/// <summary>
	/// AppDesignInfoCollection.
	/// </summary>
	/// <remarks>
	/// 	<para><c>Comments:</c></para> 
	/// 	<para>This interface provides access to the logic to externally tell us the custom
	/// 		reports and inquiries for a specific Application.
	/// 	</para> 
	///		<para><c>Created:</c> 11/7/2007 8:11:11 AM</para> 
	/// </remarks>
	[Guid("0C423597-4D1F-4a42-9AA1-AB6AC1236994"), 
	InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IAppDesignInfoCollection
	{
        string AppAbbrev {get;}
		string DisplayName { get; }
		IDesignInfoCollection DesignInfoCollection {get;}
	}
}
