using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace Sage.Business.Reporting
{
	/// <summary>
	/// Summary description for IDesignInfoCollection.
	/// </summary>
	/// <remarks>
	/// 	<para><c>Comments:</c></para> 
	/// 	<para>This interface provides access to the logic to externally tell us the custom
	/// 		reports and inquiries for a specific Application.
	/// 	</para> 
	///		<para><c>Created:</c> 1/20/2004 5:41:28 PM</para> 
	/// </remarks>
	[Guid("364987A1-F4C7-42ac-B203-61106F81B20A"), 
	InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IDesignInfoCollection
	{
		int Count {get;}
		IDesignInfo DesignInfo(int index);
        int TaskBaseId {get;}
		string FileNameAndPath{get;}
        string Version { get; }
		bool ReadOnly{get;}
		bool Processed{get;}
		IDesignInfo this[int index] { get; }
		bool Find(string submenu, string title, out IDesignInfo info);
		IEnumerator GetEnumerator();
	}
}
